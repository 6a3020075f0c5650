/*
 * Holds one InputMapping per action in a fixed-size array, paired by index with an array of action
 * names, so each action can be looked up by index or by name and queried for its value, button
 * state and press timing. Changes to the main controller id or device are reported to the
 * IInputMapCollector handler, which also supplies the InputManager used when mappings are remapped
 * or loaded. ToXml writes one child node per mapping, tagged with its action name, and FromXml
 * matches children back by that name; the PlayerPrefs methods store that XML as a string under the
 * map's Id.
 */
using System;
using UnityEngine;
using Rapid.Xml;

namespace Rapid.Input
{
	public sealed class InputMap
	{
        private IInputMapCollector _handler;
        public IInputMapCollector Handler { get { return _handler; } set { _handler = value; } }

        private int _index = -1;
        public int Index { get { return _index; } set { _index = value; } }

        private string _id = string.Empty;
        public string Id { get { return _id; } set { _id = value; } }

        private string _group = string.Empty;
        public string Group { get { return _group; } set { _group = value; } }

        /// <summary>
        /// Parallel to _inputs: the name at position i labels the mapping at position i, and
        /// Initialize keeps both arrays the same length.
        /// </summary>
        private string[] _actionNames = null;

        private InputMapping[] _inputs = null;


        private bool _enabled = true;
        public bool Enabled { get { return _enabled; } set { _enabled = value; } }

        private ControllerId _mainControllerId = ControllerId.None;

        public ControllerId MainControllerId
        {
            get { return _mainControllerId; }
            set
            {
                // Returning early means the handler is told only about real changes. The handler
                // must be set before this setter runs with a new value, because it is dereferenced
                // without a check.
                if (value == _mainControllerId)
                    return;

                ControllerId oldController = _mainControllerId;
                _mainControllerId = value;
                _handler.OnControllerIdChanged(this, oldController);
            }
        }


        private InputDevice _mainDevice = null;

        public InputDevice MainDevice
        {
            get { return _mainDevice; }
            set
            {
                // Setting null reports OnDeviceRemoved; any other new device reports
                // OnDeviceChanged with the previous device, which may itself be null.
                if (_mainDevice == value)
                    return;

                InputDevice oldDevice = _mainDevice;

                _mainDevice = value;

                if (_mainDevice == null)
                {
                    _handler.OnDeviceRemoved(this);
                    return;
                }
                else
                {
                    _handler.OnDeviceChanged(this, oldDevice);
                    return;
                }
            }
        }

        public InputMapping[] Inputs { get { return _inputs; } }
        /// <summary>
        /// Throws while _inputs is still null, as after the parameterless constructor, until
        /// Initialize or FromXml has run.
        /// </summary>
        public int Count { get { return _inputs.Length; } }
        public InputMapping this[int index] { get { return _inputs[index]; } set { _inputs[index] = value; } }
        /// <summary>
        /// Yields null when no action has this name.
        /// </summary>
        public InputMapping this[string actionName] { get { return GetMapping(actionName); } }


		#region ctor
		public InputMap()
		{
		}

		public InputMap(IInputMapCollector handler, int index, string id, string group, int inputs)
		{
			_handler = handler;
			_index = index;
			_id = id;
			_group = group;
			_inputs = null;
			Initialize(inputs);
		}

		public InputMap(IInputMapCollector handler, int index, string id, string group, string[] actionNames)
		{
			_handler = handler;
			_index = index;
			_id = id;
			_group = group;
			_actionNames = actionNames;
			_inputs = null;

			// The slot count is taken from the number of names, so every name gets a mapping.
			Initialize(actionNames.Length);
		}

		public InputMap(IInputMapCollector handler, int index, string id, string group, int inputs, string[] actionNames)
		{
			_handler = handler;
			_index = index;
			_id = id;
			_group = group;
			_actionNames = actionNames;
			_inputs = null;

			// The count may differ from the number of names; Initialize then resizes the names
			// array to match the count.
			Initialize(inputs);
		}

		public InputMap(IInputMapCollector handler, int index, string id, string group, int inputs, string[] actionNames, InputDevice device, XmlNode node)
			: this(handler, index, id, group, inputs, actionNames)
		{
			// Going through the property notifies the handler, and because it runs before FromXml,
			// each loaded mapping receives this device.
			MainDevice = device;
            FromXml(node);
		}
		#endregion

        
        /// <summary>
        /// A size change allocates a fresh array and drops every existing mapping; calling again
        /// with the current size keeps them. Empty slots get a new InputMapping and null names
        /// become "Undefined".
        /// </summary>
        public void Initialize(int inputs)
        {
            if ((_inputs == null) || (_inputs.Length != inputs))
                _inputs = new InputMapping[inputs];
            if (_actionNames == null)
                _actionNames = new string[inputs];
            else if (_actionNames.Length != inputs)
                _actionNames = _actionNames.GetResizedCopy(inputs, inputs);
            for (int i = 0; i < inputs; i++)
            {
                _inputs[i] = _inputs[i] ?? new InputMapping();
                _actionNames[i] = _actionNames[i] ?? "Undefined";
            }
        }

        public void SetActionName(int index, string action)
        {
            _actionNames[index] = action;
        }

        public string GetActionName(int index)
        {
            return _actionNames[index];
        }

        public int GetActionIndex(string action)
        {
            for (int i = 0; i < _actionNames.Length; i++)
            {
                // The first matching name wins if names repeat; -1 means no action has this name.
                if (_actionNames[i] == action)
                    return i;
            }
            return -1;
        }

        public InputMapping GetMapping(int index)
        {
            return _inputs[index];
        }

        public InputMapping GetMapping(string action)
        {
            // The loop is bounded by _inputs but also indexes _actionNames, which relies on
            // Initialize having given both arrays the same length.
            for (int i = 0; i < _inputs.Length; i++)
            {
                if (_actionNames[i] == action)
                    return _inputs[i];
            }
            return null;
        }

        public void RemapToDevice(InputDevice toDevice)
        {
            // Assigning the field directly skips the MainDevice setter, so the handler gets no
            // removed or changed call here.
            _mainDevice = toDevice;
            if (toDevice == null)
            {
                // With no device, the mappings are cleared and no handler callback is made.
                ClearMappings();
                return;
            }

            _mainControllerId = _mainDevice.Controller;
            for (int i = 0; i < _inputs.Length; i++)
            {
                InputMapping mapping = _inputs[i];
                if (mapping == null)
                    continue;
                mapping.RemapToDevice(toDevice, Handler.InputManager);
            }
            // The handler is notified once, after every mapping has been remapped.
            Handler.OnDeviceRemapped(this);
        }

        public void ClearMappings()
        {
            for (int i = 0; i < _inputs.Length; i++)
            {
                InputMapping mapping = _inputs[i];
                if (mapping == null)
                    continue;
                mapping.Clear();
            }
        }

        public float GetValue(int index)
        {
            return _inputs[index].Value;
        }

        public ButtonState GetState(int index)
        {
            return _inputs[index].State;
        }

        public bool GetBoolState(int index)
        {
            return _inputs[index].State.ToBool();
        }

        public double GetLastTimePressed(int index)
        {
            return _inputs[index].LastTimePressed;
        }

        public double GetTimeSincePressed(int index)
        {
            return _inputs[index].TimeSincePressed;
        }

        public void SetUsed(int index, bool used)
        {
            _inputs[index].Used = used;
        }

        public bool GetUsed(int index)
        {
            return _inputs[index].Used;
        }

        public void SavePlayerPrefs()
        {
            // Maps sharing an Id overwrite each other's saved XML.
            PlayerPrefs.SetString("InputMap."+ Id, ToXml().ToString());
        }

        public void LoadPlayerPrefs()
        {
            XmlCollection collection = new XmlCollection(PlayerPrefs.GetString("InputMap." + Id));
            FromXml(collection.Root);
        }

        public void FromXml(XmlNode node)
        {
            // The array only grows here, never shrinks. For example, with 3 slots and 5 child
            // nodes, Initialize(5) allocates a new array, so all 3 old mappings are replaced by
            // new empty ones before loading.
            if (_inputs == null || _inputs.Length < node.Count)
                this.Initialize(node.Count);

            // Without a handler, the current global InputManager is used.
            InputManager manager = Handler != null ? Handler.InputManager : InputManager.Current;
            for (int i = 0; i < node.Count; i++)
            {
                XmlNode mappingNode = node[i];
                XmlAttribute idAttribute = mappingNode.TryGetAttribute("Id");
                if (idAttribute == null)
                    throw new Exception("Unable to find \"Id\" attribute in node: " + mappingNode + " from: " + node);
                int index = GetActionIndex(idAttribute.Value);
                if (index < 0)
                    throw new Exception("Unable to identify action with Id \"" + idAttribute.Value + "\" in node: " + mappingNode + " from: " + node + "\nAvailable actions: " + _actionNames.ToString(' '));
                // The null branch covers slots emptied through the indexer; normally Initialize
                // has already filled each slot, so the existing mapping is updated in place.
                if (_inputs[index] == null)
                    _inputs[index] = new InputMapping(mappingNode, manager, MainDevice);
                else _inputs[index].FromXml(mappingNode, manager, MainDevice);
            }

            // Any slot still null after loading stops the load with an exception naming its
            // action.
            for (int i = 0; i < _inputs.Length; i++)
                if (_inputs[i] == null)
                    throw new Exception("No input specified for action "+GetActionName(i)+"!");

            // The handler hears about the preset only after every slot has passed the check above.
            if (Handler != null)
                Handler.OnLoadedPreset(this);
        }

        public XmlNode ToXml()
        {
            XmlNode mapNode = new XmlNode("InputMap");
            for (int i = 0; i < _inputs.Length; i++)
            {
                // Empty slots are skipped, so the output can have fewer children than Count.
                if (_inputs[i] == null)
                    continue;

                // FromXml finds the action by this Id.
                XmlNode inputNode = _inputs[i].ToXml();
                inputNode.CreateAttribute("Id", GetActionName(i));
                mapNode.Add(inputNode);
            }
            return mapNode;
        }
    }
}
