/*
 * Turns Unity's mouse, touch and device state into pooled pointers and device lookups, and exposes
 * a static frame clock. The constructor publishes the instance in Current and allocates device
 * slots. Each frame, Update refreshes the clock and, unless input is locked, maps the mouse or
 * each touch onto a reused InputPointer. A pointer in the Start state is offered to registered
 * IPointerHandlers in registration order until one accepts, and releasing a pointer resets it and
 * notifies every handler. Inputs can be looked up by KeyCode, by id across devices and custom
 * inputs, or by parsing a string id.
 */
using Rapid;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rapid.Input
{
    public class InputManager
    {
        /// <summary>
        /// Holds the most recently constructed instance, because the constructor overwrites it;
        /// Dispose only clears this reference and leaves the instance itself untouched.
        /// </summary>
        public static InputManager Current = null;
        /// <summary>
        /// These three statics are written only by UpdateTime, so they stay at zero until Update or
        /// LateUpdate has run once.
        /// </summary>
        public static int          FrameCount = 0;
        public static double       TimeSinceStartup = 0.0;
        public static float        DeltaTime = 0.0f;
        public static void Dispose() { Current = null; }

        /// <summary>
        /// Captured when the instance is built, so TimeSinceStartup is wall-clock UTC time since
        /// construction rather than Unity's own game time.
        /// </summary>
        private readonly           DateTime _startupTime = DateTime.UtcNow;
        /// <summary>
        /// Overwritten in the constructor by the platform check, and read only when touch is
        /// enabled and a frame has no touches.
        /// </summary>
        private                    bool     _platformHasKeyboardMouse = true;
        private                    bool     _inputLocked = false;
        /// <summary>
        /// Pool of pointers that are reset and reused rather than removed; with mouse input, slot 0
        /// is always the mouse pointer.
        /// </summary>
        private List<InputPointer> _pointers = new List<InputPointer>(8);
        /// <summary>
        /// Stays null until AllocateDeviceList runs; after that it holds one slot per device,
        /// indexed by the ControllerId value cast to int.
        /// </summary>
        private List<InputDevice>  _devices = null;
        private List<IInput>       _customInputs = null;
        private List<IPointerHandler> _pointerHandlers = new List<IPointerHandler>(4);

        private bool _enableTouch;

        /// <summary>
        /// Current is assigned first, and touch is enabled before the device lists are built. A
        /// gamepad count of zero or less skips gamepad setup instead of reaching the exception in
        /// InitializeGamePads.
        /// </summary>
        public InputManager(bool keyboardMouse, int gamepads, bool touch)
        {

            InputManager.Current    = this;
            EnableTouch = touch;
            _platformHasKeyboardMouse = PlatformHasKeybardMouse();
            if(keyboardMouse)                   InitializeKeyboardMouse();
            if(gamepads > 0)                    InitializeGamePads(gamepads);

        }
        /// <summary>
        /// While locked, Update skips UpdatePointers. Setting the lock back to false releases every
        /// pooled pointer. RemovePointer resets a pointer and notifies handlers but never takes it
        /// out of _pointers, so the index loop visits each entry exactly once.
        /// </summary>
        public bool LockedUserInput
        {
            get { return _inputLocked;  }
            set
            {
                if (value == _inputLocked)      return;
                _inputLocked = value;
                if(_inputLocked == false)
                {
                    for(int c = 0; c < _pointers.Count; c++)
                    {
                        RemovePointer(_pointers[c]);
                    }
                }
            }
        }

        /// <summary>
        /// Reports Unity's multiTouchEnabled flag and has no link to EnableTouch, which alone
        /// decides whether touches are read.
        /// </summary>
        public bool IsTouch
        {
            get { return UnityEngine.Input.multiTouchEnabled; }
        }

        public bool EnableTouch { get => _enableTouch; set => _enableTouch = value; }

        public List<InputDevice> Devices
        {
            get { return _devices;  }
        }

        public List<IInput> CustomInputs => _customInputs;
        public List<InputPointer> Pointers => _pointers;

        /// <summary>
        /// Counts pooled pointers whose IsReleased is false; idle pool entries stay in the list and
        /// are skipped.
        /// </summary>
        public int PointersActiveCount
        {
            get
            {
                int W = 0;
                for (int c = 0; c < _pointers.Count; c++)
                {
                    if (_pointers[c].IsReleased == false) W++;
                }
                return W;
            }
        }

        /// <summary>
        /// Bounds are inclusive, measured in pixels. On a 1920x1080 screen, (1920, 1080) counts as
        /// on screen, while (-1, 5) does not.
        /// </summary>
        public bool IsMouseOnScreen
        {
            get
            {
                Vector3 p = UnityEngine.Input.mousePosition;
                return    p.x >= 0 && p.y >= 0 && p.x <= Screen.width && p.y <= Screen.height;
            }
        }
        public virtual void Update()
        {
            // The clock advances even while input is locked, so DeltaTime keeps moving while
            // pointers are frozen.
            UpdateTime();           if (_inputLocked) return;
            UpdatePointers();
        }
        public virtual void LateUpdate()
        {
            // Because UpdateTime measures from its previous call, calling it here as well as in
            // Update splits each frame: after LateUpdate, DeltaTime covers the gap since Update,
            // and after Update it covers the gap since the last LateUpdate.
            UpdateTime();
        }

        /// <summary>
        /// DeltaTime is the difference between this call's TimeSinceStartup and the previous value.
        /// For example, a previous value of 1.500 s and a new value of 1.516 s give a DeltaTime of
        /// 0.016.
        /// </summary>
        protected virtual void UpdateTime()
        {
            InputManager.FrameCount = Time.frameCount;
            DateTime now = DateTime.UtcNow;
            double   lastTimeSinceStartup = TimeSinceStartup;

            InputManager.TimeSinceStartup = (now - _startupTime).TotalSeconds;
            InputManager.DeltaTime = (float) (TimeSinceStartup - lastTimeSinceStartup);
        }
        /// <summary> Returns true if platform supports keyboard and mouse </summary>
        public static bool PlatformHasKeybardMouse()
        {
            // The listed desktop, Windows Store and web targets return true; every other platform,
            // such as mobile and consoles, returns false.
            switch(Application.platform)
            {
                // Desktop
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.OSXDashboardPlayer:
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.WSAPlayerX86:
                case RuntimePlatform.WSAPlayerX64:
                case RuntimePlatform.WSAPlayerARM:
                // Web
                case RuntimePlatform.OSXWebPlayer:
                case RuntimePlatform.WindowsWebPlayer:
                case RuntimePlatform.NaCl:
                case RuntimePlatform.FlashPlayer:    return true;
                default:                             return false;
            }
        }

        /// <summary> Registers a pointer handler </summary>
        public void Register(IPointerHandler handler)
        {
            // Duplicates are ignored, so a handler is offered each pointer at most once per
            // dispatch. Registration order is also the priority order used by AssignPointer.
            if (_pointerHandlers.Contains(handler))
            {
                Debug.Log("Handler already registered");
                return;
            }
            _pointerHandlers.Add(handler);
        }

        /// <summary> Unregisters a pointer handler </summary>
        public void Unregister(IPointerHandler handler)
        {
            // An unknown handler only logs a message, so unregistering twice does no harm.
            int anIndex = _pointerHandlers.IndexOf(handler);
            if (anIndex < 0)
            {
                Debug.Log("Handler not found");
                return;
            }
            _pointerHandlers.RemoveAt(anIndex);
        }
        /// <summary>
        /// Resets each pooled pointer in place. Unlike RemovePointer, it does not notify handlers.
        /// </summary>
        public void ResetPointers()
        {
            for(int c = 0; c < _pointers.Count; c++)
            {
                _pointers[c].Reset();
            }
        }
        public void RemovePointer(InputPointer pointer)
        {
            ReleasePointerInternal(pointer);
        }
        /// <summary>
        /// Returns the first pooled pointer whose FingerIndex equals the touch's fingerId, or null
        /// if none matches. That null is passed on safely by RemoveTouch and replaced with a new
        /// pointer by UpdateTouch.
        /// </summary>
        public InputPointer GetPointer(ref Touch touch)
        {
            InputPointer anEffect;
            for (int c = 0; c < _pointers.Count; c++)
            {
                anEffect = _pointers[c];
                if (anEffect.FingerIndex == touch.fingerId) return anEffect;
            }
            return null;
        }
        /// <summary>
        /// Reuses the first pooled pointer reporting IsFree. If there is none, it grows the pool by
        /// one, so it never returns null.
        /// </summary>
        internal InputPointer GetFreePointer()
        {
            InputPointer anEffect;
            for(int c = 0; c < _pointers.Count; c++)
            {
                anEffect = _pointers[c];
                if(anEffect.IsFree == true) return anEffect;
            }
            anEffect = new InputPointer();
            _pointers.Add(anEffect);
            return anEffect;
        }
        internal void UpdatePointers()
        {
            // With touch enabled, the mouse is polled only on frames with no touches, and only on
            // a keyboard/mouse platform. Touches then map by phase: Ended and Canceled release the
            // finger's pointer, while the other phases create or update it.
            if (EnableTouch == true)
            {
                int touches = UnityEngine.Input.touchCount;
                if (touches == 0)
                {
                    if (_platformHasKeyboardMouse == true)
                        UpdateInputComputer();
                }

                Touch aTouch;
                for (int c = 0; c < touches; c++)
                {
                    aTouch = UnityEngine.Input.GetTouch(c);
                    switch(aTouch.phase)
                    {
                        case TouchPhase.Ended:
                        case TouchPhase.Canceled:             RemoveTouch(ref aTouch); break;
                        case TouchPhase.Began:
                        case TouchPhase.Moved:
                        case TouchPhase.Stationary:           { UpdateTouch(ref aTouch); break; }
                    }
                }

            }
            else
            {
                UpdateInputComputer();
            }

        }
        /// <summary>
        /// Tracks only the left button (index 0) and always uses pointer slot 0. The down frame
        /// puts the pointer in Start at the mouse position and dispatches it. While held, only the
        /// position changes; if the pool was empty, for example because the button was pressed
        /// before polling began, a Start pointer is created first.
        /// </summary>
        internal void UpdateInputComputer()
        {
            InputPointer anEffect;
            if (UnityEngine.Input.GetMouseButtonDown(0) == true)
            {
                if (_pointers.Count <= 0) _pointers.Add(new InputPointer());
                anEffect       = _pointers[0];
                anEffect.State = ActionState.Start;
                anEffect.Assign((Vector2)UnityEngine.Input.mousePosition);
                // The State check is needed because AssignPointerInternal returns early outside
                // play mode, which leaves the pointer in Start.
                if (anEffect.State == ActionState.Start) AssignPointerInternal(anEffect);
            }
            else if (UnityEngine.Input.GetMouseButton(0) == true)
            {
                if (_pointers.Count <= 0)
                {
                    _pointers.Add(new InputPointer());
                    _pointers[0].State = ActionState.Start;
                    _pointers[0].Assign((Vector2)UnityEngine.Input.mousePosition);
                }
                anEffect = _pointers[0];
                anEffect.ScreenPosition = (Vector2)UnityEngine.Input.mousePosition;
                // This dispatches again only while the pointer is still in Start, meaning the
                // previous dispatch was skipped outside play mode, or the pointer has just been
                // created or released.
                if (anEffect.State == ActionState.Start) AssignPointerInternal(anEffect);
            }
            else if (UnityEngine.Input.GetMouseButtonUp(0) == true && _pointers.Count > 0)
            {
                // A pointer still in Start was either never dispatched or already released
                // (ReleasePointer leaves it in Start), so only other states lead to a release.
                if(_pointers[0].State != ActionState.Start)
                {
                    RemovePointer(_pointers[0]);
                }
            }
        }

        internal void AssignPointerInternal(InputPointer pointer)
        {
            // Outside play mode, pointers are neither offered to handlers nor advanced, so they
            // stay in Start.
            if (Application.isPlaying == false) return;
            // AssignPointer sets the state to Transform before offering the pointer. If no handler
            // accepts, the state becomes Holding, which stops callers from offering it again on
            // later frames. If a handler accepts after putting it back to Start, it is advanced to
            // Holding.
            if (AssignPointer(pointer))
            {
                if (pointer.State == ActionState.Start) pointer.State = ActionState.Holding;
            }
            else pointer.State = ActionState.Holding;
        }
        /// <summary>
        /// A null pointer is ignored. The pointer is reset before handlers are notified, so
        /// ReleasePointer hands them the already reset pointer.
        /// </summary>
        internal void ReleasePointerInternal(InputPointer pointer)
        {
            if (pointer == null) return;
            pointer.Reset();
            ReleasePointer(pointer);
        }


        /// <summary>
        /// First reuses any pooled pointer not bound to a finger (FingerIndex below zero), marking
        /// it Start before binding the touch. At five or more pooled pointers it only logs a
        /// warning; it still takes a pointer from GetFreePointer, so the pool has no hard limit.
        /// </summary>
        internal InputPointer AddTouch(ref Touch touch)
        {
            InputPointer anEffect;
            for (int c = 0; c < _pointers.Count; c++)
            {
                anEffect = _pointers[c];
                if (anEffect.FingerIndex < 0)
                {
                    anEffect.State = ActionState.Start;
                    anEffect.AssignTouch(ref touch);
                    return anEffect;
                }
            }
            if (_pointers.Count >= 5)
            {
                Debug.LogWarning("Max pointers reached");
            }
            anEffect = GetFreePointer();
            anEffect.AssignTouch(ref touch);
            return anEffect;
        }
        /// <summary>
        /// When no pointer is bound to this finger, GetPointer returns null and the release becomes
        /// a no-op.
        /// </summary>
        internal void RemoveTouch(ref Touch touch)
        {
            RemovePointer(GetPointer(ref touch));
        }

        /// <summary>
        /// Finds the finger's pointer or binds a new one, then copies the latest touch and position
        /// into it. On the Began phase it resets the pointer and its delta, so a reused pointer
        /// carries nothing over from an earlier touch.
        /// </summary>
        internal void UpdateTouch(ref Touch touch)
        {
            InputPointer anEffect = GetPointer(ref touch);
            if (anEffect == null) anEffect = AddTouch(ref touch);
            if (anEffect == null) return;
            anEffect.Touch          = touch;
            anEffect.ScreenPosition = touch.position;
            if (touch.phase == TouchPhase.Began)
            {
                anEffect.Reset();
                anEffect.ResetDelta();
            }
            if (anEffect.State == ActionState.Start) AssignPointerInternal(anEffect);
        }

        /// <summary>
        /// Skips handlers whose CanReceivePointers is false and stops at the first handler that
        /// accepts. Later handlers never see a pointer an earlier one accepted.
        /// </summary>
        protected virtual bool AssignPointer(InputPointer pointer)
        {
            if (pointer == null)
            {
                if(Application.isEditor) Debug.LogWarning("Null pointer");
                return false;
            }

            pointer.State = ActionState.Transform;
            IPointerHandler anIt;
            for(int c = 0; c < _pointerHandlers.Count; c++)
            {
                anIt = _pointerHandlers[c];
                if (anIt.CanReceivePointers == false) continue;
                if (anIt.AssignPointer(pointer)) return true;
            }
            return false;
        }
        /// <summary>
        /// Every registered handler is told about the release, whether or not it accepted the
        /// pointer or currently receives pointers. The state then returns to Start, so the pointer
        /// can be offered again.
        /// </summary>
        protected virtual void ReleasePointer(InputPointer pointer)
        {
            if (pointer == null)
            {
                if(Application.isEditor) Debug.LogWarning("Null pointer");
                return;
            }
            for (int c = 0; c < _pointerHandlers.Count; c++)
            {
                _pointerHandlers[c].ReleasePointer(pointer);
            }
            pointer.State = ActionState.Start;
        }
        void AllocateDeviceList()
        {
            // Runs only once; later calls keep the existing slots. It creates one slot fewer than
            // ControllerId has values and fills every slot with null, so indexing by a
            // ControllerId value works before any device exists.
            if (_devices != null) return;
            int aLength = Enum.GetValues(typeof(ControllerId)).Length - 1;
            _devices    = _devices ?? new List<InputDevice>(Mathr.ClosestNextPowerOfTwo(aLength));
            for (int c = 0; c < aLength; c++)             _devices.Add(null);
        }
        public void InitializeKeyboardMouse()
        {
            AllocateDeviceList();
            int aKeyboardIG = (int) ControllerId.KeyboardMouse;
            InputDevice aDevice = _devices[aKeyboardIG];
            // An existing keyboard/mouse device with at least one key is kept; otherwise the slot
            // gets a fresh device.
            if (aDevice != null && aDevice.Controller == ControllerId.KeyboardMouse && aDevice.Keys != null && aDevice.Keys.Count > 0) return;
            _devices[aKeyboardIG] = new InputDevice(ControllerId.KeyboardMouse);
        }
        public void InitializeGamePads(int count)
        {
            // Throws when count is zero or less, or greater than InputDevice.SupportedGamepads.
            if (count <= 0) throw new Exception("Number of gamepads must be > 0");
            AllocateDeviceList();
            if (count > InputDevice.SupportedGamepads) throw new Exception("Max supported gamepads are " + InputDevice.SupportedGamepads + ".");
            ControllerId aDeviceID;
            InputDevice aDevice;
            // Slot c gets ControllerId c, and a device already in a slot with the matching id is
            // kept. Every slot from count upward is then cleared except the keyboard/mouse slot.
            // For example, count 2 keeps gamepad slots 0 and 1 and leaves the keyboard device in
            // place.
            for(int c = 0; c < count; c++)
            {
                aDeviceID = (ControllerId)(byte) c;
                aDevice   = _devices[c];

                if (aDevice == null || aDevice.Controller != aDeviceID)
                    _devices[c]    = new InputDevice(aDeviceID);
            }

            int anID = (int) ControllerId.KeyboardMouse;
            for (int c = count; c < _devices.Count; c++)
            {
                if (c == anID) continue;
                _devices[c] = null;
            }
        }
        public void InitializeCustomInputs(IEnumerable<IInput> inputs)
        {
            // Later calls keep the same list object but replace its contents.
            if (_customInputs == null) _customInputs = new List<IInput>(inputs);
            else
            {
                _customInputs.Clear();
                _customInputs.AddRange(inputs);
            }
        }
        public void CalibrateAllAxes()
        {
            if (_devices == null || _devices.Count <= 0) { Debug.Log("No devices to calibrate."); return; }
            InputDevice  aDevice;
            List<InputAxis> aAxes;
            for (int c = 0; c < _devices.Count; c++)
            {
                aDevice = _devices[c];
                // Skips empty slots, the keyboard/mouse device and devices without axes; every
                // other axis is recalibrated with 0.2.
                if (aDevice == null || aDevice.Controller == ControllerId.KeyboardMouse || aDevice.Axes == null) continue;
                aAxes = aDevice.Axes;
                for (int a = 0; a < aAxes.Count; a++)
                {
                    InputAxis aAxe = aAxes[a];
                    aAxe.Recalibrate(0.2f);
                }
            }
        }

        public void UpdateDeviceNames()
        {
            if (_devices == null) return;
            // The whole joystick name array from Unity is given to each non-keyboard device, and
            // each device updates its own name from it.
            string[] anArray = UnityEngine.Input.GetJoystickNames();
            for (int c = 0; c < _devices.Count; c++)
            {
                InputDevice aDevice = _devices[c];
                if (aDevice == null || aDevice.Controller == ControllerId.KeyboardMouse) continue;
                aDevice.UpdateDeviceName(anArray);
            }
        }

        public bool IsConnected(ControllerId controller)
        {
            InputDevice aDevice = GetDevice((byte)controller); return aDevice != null && aDevice.Connected;
        }
        public InputDevice GetDevice(int controller)
        {
            // Returns null while device slots are unallocated. Otherwise the id is used directly
            // as a list index.
            return (_devices != null && controller < 255) ? _devices[controller] : null;
        }
        public InputDevice GetDevice(ControllerId controller)
        {
            return GetDevice((byte)controller);
        }

        /// <summary>
        /// Steps by direction without checking whether the slot holds a device. Going below index 0
        /// wraps to the last index; going past the last index returns Gamepad1, and landing on None
        /// is also turned into Gamepad1.
        /// </summary>
        public ControllerId GetNextDevice(ControllerId current, int direction)
        {
            if (_devices == null) return current;
            int aValue      = (byte)current + direction;
            int aCount      = _devices.Count - 1;
            if (aValue < 0) return (ControllerId)((byte)aCount);
            if (aValue > aCount) return ControllerId.Gamepad1;
            current = (ControllerId)((byte)aValue);
            if (current == ControllerId.None) current = ControllerId.Gamepad1;
            return current;
        }
        /// <summary>
        /// Direction is reduced to its sign, and the walk starts from the slot GetNextDevice picks.
        /// It wraps between 0 and the last index until it finds a connected device. If the walk
        /// comes back to the starting slot first, the starting id is returned unchanged.
        /// </summary>
        public ControllerId GetNextConnectedDevice(ControllerId current, int direction)
        {
            if (_devices == null) return current;
            direction     = Mathr.Sign(direction);
            int aStartIG  = (byte)current;
            int anEnd     = (byte)GetNextDevice(current, direction);
            int aCount    = _devices.Count - 1;
            for (int c = anEnd; ; c += direction)
            {
                if (c < 0)     c = aCount;
                if (c > aCount) c = 0;
                if (c == aStartIG)      { current = (ControllerId)((byte)aStartIG);                              break; }
                if (_devices[c] != null && _devices[c].Connected) { current = (ControllerId)((byte)c); break; }
            }
            return current;
        }
        public InputKey GetInput(KeyCode code)
        { 
            // Joystick buttons are searched across every device slot in order, and the first
            // device owning the code wins. The result is cast with as, so it is null if the found
            // input is not an InputKey.
            if (InputKey.IsJoystickButton(code) == true)
            {
                int anEnd = _devices != null ? _devices.Count : 0;
                for (int c = 0; c < anEnd; c++)
                {
                    InputDevice aDevice = _devices[c];
                    if (aDevice == null) continue;
                    IInput      aKey    = aDevice.TryFind(code);
                    if (aKey != null)    return aKey as InputKey;
                }
                return null;
            }
            // All other key codes are read from the keyboard/mouse device only.
            InputDevice aRig = GetDevice(ControllerId.KeyboardMouse);
            InputKey    K    = aRig.GetKey(code); 
            if (K != null)   return K;
            return null;
        }
        public IInput GetInput(string id)
        {
            {
                InputDevice aDevice;
                IInput      aKey;
                // An exact id match on a device or custom input wins before any prefix parsing.
                // Device slots are checked first, so a device input hides a custom input with the
                // same id.
                for (int c = 0; _devices != null && c < _devices.Count; c++)
                {
                    aDevice = _devices[c];
                    if (aDevice == null) continue;
                    aKey    = aDevice.TryFindById(id);
                    if (aKey != null) return aKey;
                }
                if (_customInputs != null)
                {
                    for (int c = 0; c < _customInputs.Count; c++)
                    {
                        aKey = _customInputs[c];
                        if (aKey.Id == id)   return aKey;
                    }
                }
            }
            // Ids starting with joystick, gamepad or axis always throw; a mouse prefix is parsed
            // further.
            if (id.StartsWithAnyCase("joystick"))
            {
                throw new NotSupportedException("Joystick input id \"" + id + "\" is not supported.");
            }
            else if (id.StartsWithAnyCase("gamepad"))
            {
                throw new NotSupportedException("Gamepad input id \"" + id + "\" is not supported.");
            }
            else if (id.StartsWithAnyCase("axis"))
            {
                throw new Exception("Axis on which device? id \"" + id + "\".");
            }
            else if (id.StartsWithAnyCase("mouse"))
            {
                InputDevice aDevice = GetDevice(ControllerId.KeyboardMouse);
                if (aDevice == null) throw new Exception("Keyboard Mouse is not setup. Can't read input id \"" + id + "\".");
                // A six-character id is "mouse" plus one character. For example, "mouse1" gives
                // digit 1, which InputKey maps to a mouse button code that is resolved through
                // GetInput(KeyCode). A letter x, y or z instead picks device axis 0, 1 or 2.
                if (id.Length == 6)
                {
                    char aLetter = id[5];
                    if (char.IsDigit(aLetter))
                    {
                        int      aDigit     = aLetter.ToDigit();
                        KeyCode  aMouseCode = InputKey.GetMouseButton(aDigit);
                        if (aMouseCode == KeyCode.None) throw new Exception("Mouse button " + aDigit + " is not supported (from 0-6)");
                        else return                     GetInput(aMouseCode);
                    }
                    else
                    {
                        switch (char.ToLower(aLetter))
                        {
                            case 'x': return aDevice.Axes[0];
                            case 'y': return aDevice.Axes[1];
                            case 'z': return aDevice.Axes[2];
                        }
                    }
                }
                else
                {
                    // Longer ids are matched from index 6, skipping "mouse" and one separator
                    // character, as in "mouse_left". The index is reset before each try because
                    // MatchAnyCase takes it by ref.
                    int anIT = 6;
                    if (id.MatchAnyCase(ref anIT, "left"))   return GetInput(KeyCode.Mouse0);
                    anIT     = 6;
                    if (id.MatchAnyCase(ref anIT, "right"))  return GetInput(KeyCode.Mouse1);
                    anIT     = 6;
                    if (id.MatchAnyCase(ref anIT, "middle")) return GetInput(KeyCode.Mouse2);
                    anIT     = 6;
                    if (id.MatchAnyCase(ref anIT, "scroll")) return aDevice.Axes[2];
                }
            }
            else
            {
                KeyCode aCode;
                try
                {
                    // Any parse failure is turned into None, so an unknown name reaches the final
                    // exception rather than surfacing a parse error.
                    aCode = Enum<KeyCode>.Parse(id);
                }
                catch
                {
                    aCode = KeyCode.None;
                }
                if (aCode != KeyCode.None)
                {
                    return GetInput(aCode);
                }
            }
            // Every id not handled above ends here, such as "mousew" or a mouse suffix that
            // matches no name.
            throw new Exception("Input id \"" + id + "\" is invalid!");
        }
        public InputKey FindInput(KeyCode code)
        {
            // Unlike GetInput(KeyCode), this searches every device slot for any code, the
            // keyboard/mouse device included.
            for (int c = 0; _devices != null && c < _devices.Count; c++)
            {
                InputDevice aDevice = _devices[c];
                if(  aDevice == null) continue;
                IInput      aKey    = aDevice.TryFind(code);
                if (aKey != null)    return aKey as InputKey;
            }
            return null;
        }
        public IInput FindInput(string id)
        {
            // Throwing wrapper over TryFindInput, for callers that treat a missing id as an error.
            IInput K = TryFindInput(id);
            if (K == null)   throw new Exception("Couldn't find input \"" + id + "\"!");
            return K;
        }
        public IInput TryFindInput(string id)
        {
            InputDevice aDevice;
            IInput      aKey;
            for (int c = 0; _devices != null && c < _devices.Count; c++)
            {
                aDevice = _devices[c];
                if (aDevice == null) continue;
                aKey    = aDevice.TryFindById(id);
                if (aKey != null) return aKey;
            }
            if (_customInputs != null)
            {
                for (int c = 0; c < _customInputs.Count; c++)
                {
                    aKey = _customInputs[c];
                    if (aKey.Id == id)   return aKey;
                }
            }
            return null;
        }
        /// <summary>
        /// Appends to the caller's collection without clearing it, custom inputs first and then
        /// each device's axes.
        /// </summary>
        public void AllReceivingAxes(ICollection<InputAxis> receiving)
        {
            if (_customInputs != null)
            {
                for(int c = 0; c < _customInputs.Count; c++)
                {
                    IInput A = _customInputs[c];
                    if(A.Type == Rapid.Input.InputType.Axis && A.Receiving == true)
                        receiving.Add(A as InputAxis);
                }
            }
            if (_devices != null)
            {
                for (int c = 0; c < _devices.Count; c++)
                {
                    InputDevice rig = _devices[c];
                    if (rig == null) continue;
                    rig.AllReceivingAxes(receiving);
                }
            }
        }
        public void AllReceivingKeys(ICollection<InputKey> receiving)
        {
            if (_customInputs != null)
            {
                for (int c = 0; c < _customInputs.Count; c++)
                {
                    IInput K = _customInputs[c];
                    if (K.Type == Rapid.Input.InputType.Key && K.Receiving == true) receiving.Add(K as InputKey);
                }
            }
            if (_devices != null)
            {
                for (int c = 0; c < _devices.Count; c++)
                {
                    InputDevice rig = _devices[c];
                    if (rig == null) continue;
                    rig.AllReceivingKeys(receiving);
                }
            }
        }
        /// <summary>
        /// The returned count covers only the custom inputs added here; inputs the devices add to
        /// the collection are not counted.
        /// </summary>
        public int AllReceivingInputs(ICollection<IInput> receiving)
        {
            int aCounter = 0;
            if(_customInputs != null)
            {
                for (int c = 0; c < _customInputs.Count; c++)
                {
                    IInput K = _customInputs[c];
                    if (K.Receiving == false) continue;
                    receiving.Add(K);
                    aCounter++;
                }
            }
            if (_devices != null)
            {
                for (int c = 0; c < _devices.Count; c++)
                {
                    InputDevice rig = _devices[c];
                    if (rig == null) continue;
                    rig.AllReceivingInputs(receiving);
                }
            }
            return aCounter;
        }
        /// <summary>
        /// These static helpers query Unity directly, bypassing the device lists and the input
        /// lock.
        /// </summary>
        public static bool GetKey(KeyCode code)
        {
            return UnityEngine.Input.GetKey(code);
        }
        public static bool GetKeyDown(KeyCode code)
        {

            return UnityEngine.Input.GetKeyDown(code);
        }
        public static bool GetKeyUp(KeyCode code)
        {
            return UnityEngine.Input.GetKeyUp(code);
        }
        public static ButtonState GetKeyState(KeyCode code)
        {
            // Gives Pressed on the frame the key goes down, Down while it is held after that, and
            // Released otherwise, including the frame it comes up.
            return UnityEngine.Input.GetKeyDown(code) ? ButtonState.Pressed : UnityEngine.Input.GetKey(code) ? ButtonState.Down : ButtonState.Released;
        }
        public static bool GetMouseButton(int index)
        {
            return UnityEngine.Input.GetMouseButton(index);
        }
        public static bool GetMouseButtonDown(int index)
        {
            return UnityEngine.Input.GetMouseButtonDown(index);
        }
        public static bool GetMouseButtonUp(int index)
        {
            return UnityEngine.Input.GetMouseButtonUp(index);
        }
        public static ButtonState GetMouseState(int index)
        {
            // Uses the same three-way mapping as GetKeyState, applied to mouse button index.
            return UnityEngine.Input.GetMouseButtonDown(index) ? ButtonState.Pressed : UnityEngine.Input.GetMouseButton(index) ? ButtonState.Down : ButtonState.Released;
        }
    }
}
