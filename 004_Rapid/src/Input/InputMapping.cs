using System;
using System.Collections.Generic;
using Rapid.Xml;
using UnityEngine;

namespace Rapid.Input
{
	/// <summary>
	/// The inputs bound to one action of an InputMap. Value is the input reading farthest from
	/// zero, State the most pressed of their states.
	/// </summary>
	public sealed class InputMapping
	{
		private readonly List<IInput> _inputs = new List<IInput>(2);

		public List<IInput> Inputs { get { return _inputs; } }
		public bool Used { get; set; }

		public float Value
		{
			get
			{
				float value = 0f;
				for (int i = 0; i < _inputs.Count; i++)
				{
					float v = _inputs[i].GetValue();
					if (Mathr.Abs(v) > Mathr.Abs(value)) value = v;
				}
				return value;
			}
		}

		public ButtonState State
		{
			get
			{
				ButtonState state = ButtonState.Released;
				for (int i = 0; i < _inputs.Count; i++)
				{
					ButtonState s = _inputs[i].State;
					if (s < state) state = s;
				}
				return state;
			}
		}

		public double LastTimePressed
		{
			get
			{
				double time = Double.MinValue;
				for (int i = 0; i < _inputs.Count; i++)
					time = Math.Max(time, _inputs[i].LastTimePressed);
				return time;
			}
		}

		public double TimeSincePressed
		{
			get { return InputManager.TimeSinceStartup - LastTimePressed; }
		}

		public InputMapping()
		{
		}

		public InputMapping(XmlNode node, InputManager manager, InputDevice device)
		{
			FromXml(node, manager, device);
		}

		public void Add(IInput input)
		{
			_inputs.Add(input);
		}

		public void Clear()
		{
			_inputs.Clear();
		}

		/// <summary>
		/// Moves gamepad buttons and axes to the same button and axis index of another device;
		/// inputs the device lacks are dropped.
		/// </summary>
		public void RemapToDevice(InputDevice device, InputManager manager)
		{
			for (int i = _inputs.Count - 1; i >= 0; i--)
			{
				IInput input = _inputs[i];
				IInput mapped = input;
				InputKey key = input as InputKey;
				InputAxis axis = input as InputAxis;
				if (key != null && key.JoyIndex >= 0)
					mapped = device.TryFindKeyByJoyIndex(key.JoyIndex);
				else if (axis != null && axis.ControllerId != ControllerId.KeyboardMouse)
					mapped = device.TryFindAxisByIndex(axis.AxisIndex);
				if (mapped == null) _inputs.RemoveAt(i);
				else _inputs[i] = mapped;
			}
		}

		/// <summary>
		/// Children Key and Axis name an input (looked up on the device first, then through the
		/// manager); ButtonAxis gives a positive and a negative key.
		/// </summary>
		public void FromXml(XmlNode node, InputManager manager, InputDevice device)
		{
			_inputs.Clear();
			for (int i = 0; i < node.Count; i++)
			{
				XmlNode child = node[i];
				XmlAttribute inputs = child.GetAttribute("Inputs");
				if (child.Name == "ButtonAxis")
				{
					_inputs.Add(new InputButtonAxis(node.TryGetAttributeString("Id", ""),
						Enum<KeyCode>.Parse(inputs.TryGetValue(0)), Enum<KeyCode>.Parse(inputs.TryGetValue(1))));
					continue;
				}
				string name = inputs.Value;
				IInput input = device != null ? device.TryFind(name) : null;
				_inputs.Add(input ?? manager.GetInput(name));
			}
		}

		public XmlNode ToXml()
		{
			XmlNode node = new XmlNode("Input");
			for (int i = 0; i < _inputs.Count; i++)
				node.Add(_inputs[i].ToXml());
			return node;
		}
	}
}
