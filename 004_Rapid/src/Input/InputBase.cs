/*
 * Base for inputs that produce a ButtonState each frame. State, LastTimePressed and
 * TimeSincePressed all go through CheckButtonState, which calls the subclass's SampleState at most
 * once per InputManager frame, caches the result in _state and records the time of each Pressed
 * sample. GetValue defaults to 0 or 1 from that state, and subclasses supply the type, id,
 * sampling and XML output.
 */
using System;
using UnityEngine;
using Rapid.Collections;
using Rapid.Xml;

namespace Rapid.Input
{
	public abstract class InputBase:
	IInput
	{
    protected int _sampledFrame = -1;
		/// <summary>
		/// Double.MinValue marks "never pressed", so TimeSincePressed stays enormous until the
		/// first press.
		/// </summary>
		protected double _lastTimePressed = Double.MinValue;
    protected ControllerId _controller = ControllerId.None;
		protected ButtonState _state;

    private string _name;
    public string Name { get { return _name; } set { _name = value; } }
    public abstract string TypeName { get; }
    public abstract string Id{ get; }
    public abstract InputType Type{ get; }

		private InputInfo _info;
		public InputInfo Info {
			get { return _info; }
			set { _info = value; }
		}

    private object _tag;
    public object Tag { get { return _tag; } set { _tag = value; } }

    public ControllerId ControllerId { get { return _controller; } }
    /// <summary>
    /// The setter throws unless a subclass overrides this property, as InputAxis does.
    /// </summary>
    public virtual bool Inverted { get { return false; } set { throw new NotSupportedException(); } }
    public virtual bool Receiving 
    {
			get { return State != ButtonState.Released; }
    }

    public ButtonState State {
			get { return CheckButtonState () ? _state : _state; }
    }

		protected bool CheckButtonState()
		{
	    int frame = InputManager.FrameCount;
	    // Returns false when the state was already sampled this frame. Callers read _state either
	    // way.
	    if (frame == _sampledFrame)
				return false;
			else
			{
		    _sampledFrame = frame;
		    _state = SampleState();
	    	// The press time is stored only on the Pressed frame, not while the input is held
	    	// Down.
	    	if (_state == ButtonState.Pressed)
	    	{
		    	_lastTimePressed = InputManager.TimeSinceStartup;
	    	}
	    	return true;
			}
		}

    public double LastTimePressed
    {
			get 
			{ 
				CheckButtonState ();
				return _lastTimePressed; 
			}
    }
    public double TimeSincePressed
    {
			get 
			{
				CheckButtonState ();
		    return InputManager.TimeSinceStartup - _lastTimePressed; 
			}
    }

    public abstract ButtonState SampleState();
    public abstract XmlNode ToXml();

    protected InputBase(string name)
    {
      Name = name;
			_sampledFrame = -1;
    }
    public virtual float GetValue()
    {
      return State == ButtonState.Released? 0.0f: 1.0f;
    }
	}
}
