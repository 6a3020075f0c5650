/*
 * Wraps one Unity input axis, read by its id through UnityEngine.Input, as an input that can also
 * act as a button. GetValue reads the filtered axis at most once per InputManager frame, adds
 * Offset, applies inversion and caches the result, keeping the previous frame's sample in
 * _lastValue. SampleState, which the base class calls once per frame, turns the current and
 * previous values into a ButtonState using the static thresholds. Recalibrate sets Offset from a
 * raw reading so that a resting axis reads near zero. The static curve helpers reshape mouse
 * deltas.
 */
using System;
using UnityEngine;

namespace Rapid.Input
{
  public sealed class InputAxis:
  InputBase
  {
    // min delta to say the axis is outside the center.
    public static float MinimumRecievingDelta = 0.2f;
    // The axis needs to go past this to be considered a button press
    public static float MinimumButtonDelta = 0.5f;
    /// <summary>
    /// Only the size of the value counts, so either direction presses. For example, 0.7 after 0.3
    /// gives Pressed, 0.7 after 0.7 gives Down, and exactly 0.5 gives Released because the bound is
    /// inclusive.
    /// </summary>
    public static ButtonState GetButtonState(float input, float lastinput)
    {
      if (Mathr.Abs(input) <= MinimumButtonDelta)
        return ButtonState.Released;
      else if (Mathr.Abs(lastinput) <= MinimumButtonDelta)
        return ButtonState.Pressed;
      else
        return ButtonState.Down;
    }
    public static ButtonState GetButtonState(float input, float lastinput, bool asNegative)
    {
      // Only one sign can press. With asNegative set, -0.6 passes -0.5, while any positive input
      // is Released. The check on lastinput still uses the size of the value.
      if (asNegative)
      {
        if (input > -MinimumButtonDelta)
          return ButtonState.Released;
        else if (Mathr.Abs(lastinput) <= MinimumButtonDelta)
          return ButtonState.Pressed;
        else
          return ButtonState.Down;
      }
      else
      {
        if (input < MinimumButtonDelta)
        return ButtonState.Released;
      else if (Mathr.Abs(lastinput) <= MinimumButtonDelta)
        return ButtonState.Pressed;
      else
        return ButtonState.Down;
      }
    }

    public static float MouseAxisCurve(float axis, float accelleration, float sensitivity)
    {
	    // Multiplying axis by its own size keeps the sign and squares the magnitude, so 0.5
	    // becomes 0.25. Acceleration blends from linear at 0 to squared at 1. With axis 0.5,
	    // acceleration 0.5 and sensitivity 2, the result is (0.5 - 0.25*0.5)*2 = 0.75.
	    float curve = axis * Mathr.Abs(axis);
    	return (axis + (curve - axis) * accelleration) * sensitivity;
    }
    public static float MouseAxisCurve(float axis, float sensitivity)
    {
    	float curve = axis * Mathr.Abs(axis);
    	// In this overload the second argument is the blend weight, not a final multiplier.
    	return (axis + (curve - axis) * sensitivity);
    }

    public override InputType Type { get { return InputType.Axis; } }
    public override string TypeName { get { return "axis";} }
    private bool _inverted = false;
    public override bool Inverted { get { return _inverted; } set { _inverted = value; } }

    private string _id = "";
    public override string Id { get { return _id;} }
    private int _axisIndex = 0;
    public int AxisIndex { get { return _axisIndex;} }

    private int _valueSampledFrame = -1;
    private float _value = 0f;
    private float _lastValue = 0f;
    public float LastValue { get { return _lastValue;} }
    public float DeltaValue { get { return GetValue() - _lastValue;} }

    private float _offset = 0f;
		public float Offset { get { return _offset; } set { _offset = value; } }
    public override bool Receiving { get { return Mathr.Abs(GetValue()) > MinimumRecievingDelta; } }

    public InputAxis(ControllerId controllerId, int axisIndex, string axisId, string name)
      :base(name)
    {
      _id = axisId;
      _controller = controllerId;
      _axisIndex = axisIndex;
			Offset = 0f;
    }

    public float GetRawValue()
    {
      return UnityEngine.Input.GetAxisRaw(_id);
    }
    public float GetRawValueFiltered()
    {
      return UnityEngine.Input.GetAxis(_id);
    }
    public override float GetValue()
    {
	    int frame = InputManager.FrameCount;
	    // Repeat calls within one frame return the cached value, so _lastValue moves forward only
	    // once per frame and DeltaValue measures change between frames.
	    if (frame == _valueSampledFrame)
				return _value;
	    _valueSampledFrame = frame;
      _lastValue = _value;
      _value = GetRawValueFiltered() + Offset;
      if (Inverted)
        _value = -_value;
      return _value;
    }

    public override ButtonState SampleState()
    {
      return GetButtonState(GetValue() - Offset, _lastValue - Offset);
    }

    public void Recalibrate(float minimumRecievingDelta = 0.2f)
    {
      // Unlike GetValue, this uses the unsmoothed reading.
      float rawValue = GetRawValue();
      if (Mathr.InRange(rawValue, -minimumRecievingDelta, minimumRecievingDelta))
      {
        Offset = 0f;
      }
      else
      {
        // Readings within the margin of either end snap to a full offset. With a margin of 0.2, a
        // raw reading of 0.9 gives -1, while 0.5 gives -0.5.
        if (rawValue > 1f - minimumRecievingDelta)
          Offset = -1f;
        else if (rawValue < -1f + minimumRecievingDelta)
          Offset = 1f;
        else
          Offset = -rawValue;
      }
    }
	  public override Xml.XmlNode ToXml()
	  {
		  return new Xml.XmlNode("Axis",
			  new Xml.XmlAttribute("Inputs", Id));
	  }
  }
}
