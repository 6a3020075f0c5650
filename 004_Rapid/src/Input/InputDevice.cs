/*
 * Models one input source, either the keyboard and mouse or a numbered gamepad, as a list of
 * InputKey buttons and a list of InputAxis axes that the constructor builds from the ControllerId.
 * For gamepads, UpdateDeviceName checks the gamepad index against Unity's joystick name array to
 * decide whether the pad is connected and what it is called. SetInfo pushes an InputDeviceInfo
 * mapping onto both lists and ClearInfo removes it again. The remaining methods scan the two lists
 * in order to enumerate inputs, report the ones currently receiving, or look one up by key code,
 * name, id or index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rapid.Input
{
    public sealed class InputDevice
    {
        /// <summary>
        /// Upper bound passed to Mathr.Clamp for the gamepad number in the name helpers below.
        /// </summary>
        public static int SupportedGamepads = 11;
        public static int KeycodebindableGamepads = 4;
        /// <summary>
        /// These counts set how many axes and buttons each gamepad gets, and they also bound the
        /// index in the name helpers.
        /// </summary>
        public static int MaxGamepadAxes = 10;
        public static int MaxGamepadButtons = 20;
        public static string MouseXAxis = "MouseX";
        public static string MouseYAxis = "MouseY";
        public static string MouseZAxis = "MouseZ";

        /// <summary>
        /// Builds names of the form Gamepad2Axis3, with the gamepad number bounded to
        /// 1..SupportedGamepads and the axis number to 0..MaxGamepadAxes through Mathr.Clamp.
        /// </summary>
        public static string GetAxisName(int gamepadIndex, int axisIndex)
        {
            gamepadIndex = Mathr.Clamp(gamepadIndex, 1, SupportedGamepads);
            axisIndex = Mathr.Clamp(axisIndex, 0, MaxGamepadAxes);
            return "Gamepad" + gamepadIndex + "Axis" + axisIndex;
        }

        public static string GetButtonName(int gamepadIndex, int buttonIndex)
        {
            gamepadIndex = Mathr.Clamp(gamepadIndex, 1, SupportedGamepads);
            buttonIndex = Mathr.Clamp(buttonIndex, 0, MaxGamepadButtons);
            return "Gamepad" + gamepadIndex + "Button" + buttonIndex;
        }

        /// <summary>
        /// The device-free form gives names such as Axis3. SetupGamepadAxes uses it as the second
        /// name of each axis.
        /// </summary>
        public static string GetAxisName(int axisIndex)
        {
            axisIndex = Mathr.Clamp(axisIndex, 0, MaxGamepadAxes);
            return "Axis" + axisIndex;
        }

        public static string GetButtonName(int buttonIndex)
        {
            buttonIndex = Mathr.Clamp(buttonIndex, 0, MaxGamepadButtons);
            return "Button" + buttonIndex;
        }

        private InputDeviceInfo _info;

        private ControllerId _controller = ControllerId.None;
        private int _gamepadIndex = 0;
        private string _deviceName = "";
        private bool _connected = false;

        /// <summary>
        /// The gamepad setup methods replace these lists rather than clearing them, so a list
        /// obtained earlier through Axes or Keys keeps pointing at the old contents.
        /// </summary>
        private List<InputAxis> _axes = new List<InputAxis>(16);
        private List<InputKey> _keys = new List<InputKey>(16);

        public InputDeviceInfo Info
        {
            get { return _info; }
            private set { _info = value; }
        }

        public ControllerId Controller
        {
            get { return _controller; }
        }

        public int GamepadIndex
        {
            get { return _gamepadIndex; }
        }

        public string DeviceName
        {
            get { return _deviceName; }
        }

        public bool Connected
        {
            get { return _connected; }
        }

        public List<InputAxis> Axes
        {
            get { return _axes; }
        }

        public List<InputKey> Keys
        {
            get { return _keys; }
        }

        /// <summary>
        /// _gamepadIndex is the numeric value of the ControllerId as a byte. None leaves the device
        /// disconnected with no inputs. Controllers after Gamepad4 have no setup and throw.
        /// </summary>
        public InputDevice(ControllerId controller)
        {
            _controller = controller;
            // Relies on the enum's numeric values: the same number later indexes Unity's joystick
            // name array and picks the gamepad in key and axis names.
            _gamepadIndex = (byte)_controller;
            if (controller == ControllerId.None)
            {
                return;
            }
            if (controller == ControllerId.KeyboardMouse)
            {
                _connected = true;
                _deviceName = "Keyboard Mouse";
                SetupKeyboardMouseInputs();
                return;
            }
            // Only controllers up to Gamepad4 get their own axes and keycodes; the ordering of the
            // ControllerId enum decides which ones.
            if (controller <= ControllerId.Gamepad4)
            {
                UpdateDeviceName();
                SetupGamepadAxes();
                SetupGamepadKeycodes();
                return;
            }
            UpdateDeviceName();
            throw new NotImplementedException();
        }

        public void UpdateDeviceName()
        {
            // The keyboard and mouse have no entry in the joystick list, so the name and connected
            // flag set in the constructor are kept.
            if (_controller == ControllerId.KeyboardMouse)
            {
                return;
            }
            var names = UnityEngine.Input.GetJoystickNames();
            UpdateDeviceName(names);
        }

        public void UpdateDeviceName(string[] names)
        {
            // An index outside the array marks the device disconnected instead of failing. For
            // example, with two joysticks reported, index 2 gets Unknown device.
            if (_gamepadIndex >= 0 && _gamepadIndex < names.Length)
            {
                _connected = true;
                _deviceName = names[_gamepadIndex];
                return;
            }
            _connected = false;
            _deviceName = "Unknown device";
        }

        /// <summary>
        /// Info is assigned before the null check. A null argument goes through ClearInfo, so every
        /// key and axis also loses its previous mapping.
        /// </summary>
        public void SetInfo(InputDeviceInfo info)
        {
            Info = info;
            if (info == null)
            {
                ClearInfo();
                return;
            }
            info.MapTo(_keys);
            info.MapTo(_axes);
        }

        public void ClearInfo()
        {
            Info = null;
            for (int i = 0; i < _axes.Count; i++)
            {
                var axis = _axes[i];
                axis.Info = null;
            }
            for (int i = 0; i < _keys.Count; i++)
            {
                var key = _keys[i];
                if (key != null)
                {
                    key.Info = null;
                }
            }
        }

        /// <summary>
        /// Adds keys first and then axes, and returns how many this device added. That lets callers
        /// fill one shared collection from several devices and still count each one.
        /// </summary>
        public int AllInputs(ICollection<IInput> inputs)
        {
            int num = 0;
            for (int i = 0; i < _keys.Count; i++)
            {
                inputs.Add(_keys[i]);
                num++;
            }
            if (_axes == null)
            {
                return num;
            }
            for (int i = 0; i < _axes.Count; i++)
            {
                var axis = _axes[i];
                inputs.Add(axis);
                num++;
            }
            return num;
        }

        public void AllReceivingAxes(ICollection<InputAxis> receiving)
        {
            if (_axes == null)
            {
                return;
            }
            for (int i = 0; i < _axes.Count; i++)
            {
                var axis = _axes[i];
                if (!axis.Receiving)
                {
                    continue;
                }
                receiving.Add(axis);
            }
        }

        public void AllReceivingKeys(ICollection<InputKey> receiving)
        {
            if (_keys == null)
            {
                return;
            }
            for (int i = 0; i < _keys.Count; i++)
            {
                if (!_keys[i].Receiving)
                {
                    continue;
                }
                receiving.Add(_keys[i]);
            }
        }

        /// <summary>
        /// Unlike AllInputs, axes come before keys here. Only inputs whose Receiving is true are
        /// added, and the return value counts just those.
        /// </summary>
        public int AllReceivingInputs(ICollection<IInput> receiving)
        {
            int num = 0;
            for (int i = 0; i < _axes.Count; i++)
            {
                var axis = _axes[i];
                if (!axis.Receiving)
                {
                    continue;
                }
                receiving.Add(axis);
                num++;
            }
            for (int i = 0; i < _keys.Count; i++)
            {
                var key = _keys[i];
                if (!key.Receiving)
                {
                    continue;
                }
                receiving.Add(key);
                num++;
            }
            return num;
        }

        /// <summary>
        /// Uses the same order as AllReceivingInputs, so any receiving axis wins over a receiving
        /// key. Null means nothing on this device is active.
        /// </summary>
        public IInput FirstReceivingInput()
        {
            for (int i = 0; i < _axes.Count; i++)
            {
                var axis = _axes[i];
                if (!axis.Receiving)
                {
                    continue;
                }
                return axis;
            }
            for (int i = 0; i < _keys.Count; i++)
            {
                var key = _keys[i];
                if (!key.Receiving)
                {
                    continue;
                }
                return key;
            }
            return null;
        }

        /// <summary>
        /// An existing key with the code is returned first. If none exists, a code that
        /// InputKey.GetControllerButtonIndex recognizes as a joystick button throws. Any other code
        /// creates and keeps a new key, but only on the keyboard-mouse device, so its list grows on
        /// demand; gamepads return null.
        /// </summary>
        public InputKey GetKey(KeyCode code)
        {
            for (int i = 0; i < _keys.Count; i++)
            {
                var key = _keys[i];
                if (key != null && code == key.Code)
                {
                    return key;
                }
            }
            int deviceIndex = -1;
            int joyIndex = -1;
            if (InputKey.GetControllerButtonIndex(code, out deviceIndex, out joyIndex))
            {
                throw new Exception("Looking for key " + code + " in controller " + _controller + "!?");
            }
            if (_controller != ControllerId.KeyboardMouse)
            {
                return null;
            }
            var newKey = new InputKey(code, "");
            _keys.Add(newKey);
            return newKey;
        }

        /// <summary>
        /// Unlike GetKey, this never adds a key and never throws. It returns null when no key has
        /// the code.
        /// </summary>
        public IInput TryFind(KeyCode code)
        {
            for (int i = 0; i < _keys.Count; i++)
            {
                var key = _keys[i];
                if (key != null && code == key.Code)
                {
                    return key;
                }
            }
            return null;
        }

        /// <summary>
        /// Keys are searched before axes, so a key and an axis that share a name resolve to the
        /// key.
        /// </summary>
        public IInput TryFind(string name)
        {
            for (int i = 0; i < _keys.Count; i++)
            {
                if (name == _keys[i].Name)
                {
                    return _keys[i];
                }
            }
            for (int i = 0; i < _axes.Count; i++)
            {
                var axis = _axes[i];
                if (name == axis.Name)
                {
                    return axis;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares Id rather than Name, and, as in TryFind, keys take precedence over axes.
        /// </summary>
        public IInput TryFindById(string id)
        {
            for (int i = 0; i < _keys.Count; i++)
            {
                if (id == _keys[i].Id)
                {
                    return _keys[i];
                }
            }
            for (int i = 0; i < _axes.Count; i++)
            {
                var axis = _axes[i];
                if (id == axis.Id)
                {
                    return axis;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches the AxisIndex each axis was created with, which is 0-based: SetupGamepadAxes
        /// passes i, while the axis names use i + 1.
        /// </summary>
        public InputAxis TryFindAxisByIndex(int index)
        {
            for (int i = 0; i < _axes.Count; i++)
            {
                var axis = _axes[i];
                if (axis.AxisIndex == index)
                {
                    return axis;
                }
            }
            return null;
        }

        public InputKey TryFindKeyByJoyIndex(int index)
        {
            for (int i = 0; i < _keys.Count; i++)
            {
                var key = _keys[i];
                if (key.JoyIndex == index)
                {
                    return key;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a fixed keyboard and mouse set of 22 keys and three mouse axes indexed 0 to 2,
        /// where each axis uses the same string for both of its names. Keys beyond these are added
        /// later by GetKey.
        /// </summary>
        private void SetupKeyboardMouseInputs()
        {
            _keys = _keys ?? new List<InputKey>(16);
            _keys.Clear();
            _keys.Add(new InputKey(KeyCode.W, ""));
            _keys.Add(new InputKey(KeyCode.A, ""));
            _keys.Add(new InputKey(KeyCode.S, ""));
            _keys.Add(new InputKey(KeyCode.D, ""));
            _keys.Add(new InputKey(KeyCode.Q, ""));
            _keys.Add(new InputKey(KeyCode.E, ""));
            _keys.Add(new InputKey(KeyCode.F, ""));
            _keys.Add(new InputKey(KeyCode.R, ""));
            _keys.Add(new InputKey(KeyCode.UpArrow, ""));
            _keys.Add(new InputKey(KeyCode.DownArrow, ""));
            _keys.Add(new InputKey(KeyCode.LeftArrow, ""));
            _keys.Add(new InputKey(KeyCode.RightArrow, ""));
            _keys.Add(new InputKey(KeyCode.Space, ""));
            _keys.Add(new InputKey(KeyCode.Return, ""));
            _keys.Add(new InputKey(KeyCode.LeftShift, ""));
            _keys.Add(new InputKey(KeyCode.LeftControl, ""));
            _keys.Add(new InputKey(KeyCode.Tab, ""));
            _keys.Add(new InputKey(KeyCode.Escape, ""));
            _keys.Add(new InputKey(KeyCode.Mouse0, ""));
            _keys.Add(new InputKey(KeyCode.Mouse1, ""));
            _keys.Add(new InputKey(KeyCode.Mouse2, ""));
            _keys.Add(new InputKey(KeyCode.Mouse3, ""));
            _axes = _axes ?? new List<InputAxis>(4);
            _axes.Clear();
            _axes.Add(new InputAxis(ControllerId.KeyboardMouse, 0, MouseXAxis, MouseXAxis));
            _axes.Add(new InputAxis(ControllerId.KeyboardMouse, 1, MouseYAxis, MouseYAxis));
            _axes.Add(new InputAxis(ControllerId.KeyboardMouse, 2, MouseZAxis, MouseZAxis));
        }

        /// <summary>
        /// Creates MaxGamepadAxes axes whose first name shifts the gamepad number by one. For
        /// example, gamepad index 1 gives num 2, so the axes are named Gamepad2Axis1 through
        /// Gamepad2Axis10, with second names Axis1 through Axis10 and AxisIndex 0 through 9.
        /// </summary>
        public void SetupGamepadAxes()
        {
            _axes = new List<InputAxis>(MaxGamepadAxes);
            int num = _gamepadIndex + 1;
            // Rebuilds the ControllerId from the stored index, reversing the byte cast done in the
            // constructor.
            ControllerId controller = (ControllerId)(byte)_gamepadIndex;
            for (int i = 0; i < MaxGamepadAxes; i++)
            {
                _axes.Add(new InputAxis(controller, i, GetAxisName(num, i + 1), GetAxisName(i + 1)));
            }
        }

        /// <summary>
        /// Unlike the axes, the gamepad index goes to InputKey.GetJoystickKey without a shift, and
        /// the button number passed is 0-based while the names run from Button1 to Button20.
        /// </summary>
        public void SetupGamepadKeycodes()
        {
            _keys = new List<InputKey>(MaxGamepadButtons);
            int num = _gamepadIndex;
            for (int i = 0; i < MaxGamepadButtons; i++)
            {
                _keys.Add(new InputKey(InputKey.GetJoystickKey(num, i), GetButtonName(i + 1)));
            }
        }
    }
}
