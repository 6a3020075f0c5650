/*
 * Turns two keyboard keys into one axis value of 1, -1 or 0, read through Unity's GetKey. GetValue
 * samples at most once per InputManager.FrameCount and caches the result, SampleState reports a
 * button state from the positive key alone, and ToXml writes both keys into a ButtonAxis node's
 * Inputs attribute.
 */
using Rapid.Xml;
using UnityEngine;

namespace Rapid.Input
{
    public sealed class InputButtonAxis : InputBase
    {
        private float _value = 0;
        // Separate from the state's frame stamp, as in InputAxis.
        private int _valueSampledFrame = -1;

        private KeyCode _positive;
        private KeyCode _negative;

        public KeyCode PositiveButton
        {
            get { return _positive; }
            set { _positive = value; }
        }

        public KeyCode NegativeButton
        {
            get { return _negative; }
            set { _negative = value; }
        }

        public override string TypeName
        {
            get { return "axis"; }
        }

        public override string Id
        {
            get { return Name; }
        }

        public override InputType Type
        {
            get { return InputType.DualKey; }
        }

        public override bool Receiving
        {
            // True while either key is held, which is broader than SampleState, since that looks
            // only at the positive key.
            get { return UnityEngine.Input.GetKey(PositiveButton) || UnityEngine.Input.GetKey(NegativeButton); }
        }

        public InputButtonAxis(string name)
            : base(name)
        {
            PositiveButton = KeyCode.None;
            NegativeButton = KeyCode.None;
        }

        public InputButtonAxis(string name, KeyCode positiveButton, KeyCode negativeButton)
            : base(name)
        {
            PositiveButton = positiveButton;
            NegativeButton = negativeButton;
        }

        public override float GetValue()
        {
            int sampleFrame = InputManager.FrameCount;

            // A repeat call in the same frame returns the cached value without querying Unity
            // again.
            if (sampleFrame == _valueSampledFrame)
            {
                return _value;
            }
            // The positive key is checked first, so holding both keys gives 1, not 0.
            _value = UnityEngine.Input.GetKey(PositiveButton) ? 1 : (UnityEngine.Input.GetKey(NegativeButton) ? -1 : 0);
            _valueSampledFrame = sampleFrame;
            return _value;
        }

        /// <summary>
        /// Only the positive key is passed, so pressing the negative key alone never shows up in
        /// this state.
        /// </summary>
        public override ButtonState SampleState()
        {
            return InputKey.GetButtonState(PositiveButton);
        }

        public override XmlNode ToXml()
        {
            return new XmlNode("ButtonAxis", new XmlAttribute("Inputs", PositiveButton, NegativeButton));
        }
    }
}
