/*
 * Exercises the shared runtime clock and the input layer frame by frame. The constructor and
 * Dispose both reset the engine and dispose the runtime, so the static clock and camera manager
 * never carry over between tests. Input tests wrap an InputManager in a Driver behaviour through
 * Drive, so each Engine.Step runs its Update and LateUpdate. Before each step they feed touches,
 * mouse buttons or keys through Input. ReadInFrame samples values from inside Update, because edge
 * states such as Pressed and Released are only visible during that frame.
 */
using System;
using System.Collections.Generic;
using Rapid;
using Rapid.Input;
using Rapid.Unity;
using Rapid.Xml;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Runtime and clock, input (004_Rapid), run on the engine stand-in's frames.
    public class Rapid004RuntimeTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so this runs before every test and leaves an empty
        /// scene with no clock, whatever ran earlier.
        /// </summary>
        public Rapid004RuntimeTests()
        {
            Engine.Reset();
            RapidRuntime.Dispose();
        }

        public void Dispose()
        {
            Engine.Reset();
            RapidRuntime.Dispose();
        }

        /// <summary>
        /// Records every pointer offered (by screen position) and every pointer released. When
        /// Accept is true it claims the pointer by setting Captured and returning true; tests flip
        /// CanReceivePointers and Accept to steer which handler owns a pointer.
        /// </summary>
        class Handler : IPointerHandler
        {
            public string Name { get { return "handler"; } }
            public bool CanReceivePointers { get; set; }
            public bool Accept = true;
            public readonly List<Vector2> Assigned = new List<Vector2>();
            public readonly List<InputPointer> Released = new List<InputPointer>();

            public Handler() { CanReceivePointers = true; }

            public bool AssignPointer(InputPointer pointer)
            {
                Assigned.Add(pointer.ScreenPosition);
                // A refusing handler leaves the state as the manager set it, which is Holding in
                // the mouse test.
                if (Accept) pointer.State = ActionState.Captured;
                return Accept;
            }

            public void ReleasePointer(InputPointer pointer) { Released.Add(pointer); }
        }

        // Runs the manager inside the frame, as the app's input hub does.
        class Driver : MonoBehaviour
        {
            public InputManager Manager;
            public Action DuringFrame;
            /// <summary>
            /// DuringFrame runs after Manager.Update, so a read sees the states the manager has
            /// just computed for this frame.
            /// </summary>
            void Update() { Manager.Update(); if (DuringFrame != null) DuringFrame(); }
            void LateUpdate() { Manager.LateUpdate(); }
        }

        /// <summary>
        /// The manager is only pumped while this Driver's object lives in the scene. ReadInFrame
        /// finds a Driver by type, so each test creates just one.
        /// </summary>
        static InputManager Drive(InputManager manager)
        {
            new GameObject("Input").AddComponent<Driver>().Manager = manager;
            return manager;
        }

        // One frame, reading a value while the frame runs (key edges last only the frame).
        static T ReadInFrame<T>(Func<T> read)
        {
            T value = default(T);
            // If no Driver was created, this yields null and the next line throws a
            // NullReferenceException.
            var driver = UnityEngine.Object.FindObjectOfType<Driver>();
            driver.DuringFrame = () => value = read();
            Engine.Step();
            // Clearing the callback stops read from running again on later steps.
            driver.DuringFrame = null;
            return value;
        }

        /// <summary>
        /// The manager argument is unused; the Driver attached by Drive already pumps the manager
        /// on each step.
        /// </summary>
        static void Frame(InputManager manager)
        {
            Engine.Step();
        }

        [Fact]
        public void RapidRuntime_TicksTheSharedClockEachFrame()
        {
            // Adding the component sets up the clock and the camera manager at once, before any
            // frame has run.
            var runtime = new GameObject("[Runtime]").AddComponent<RapidRuntime>();
            Assert.NotNull(RTime.Clock);
            Assert.NotNull(CameraManager.Current);

            Engine.Run(5);
            Assert.Equal(5, RTime.FrameCount);
            Assert.Equal(5, RTime.Clock.FrameCount);
            // 5 frames of 1/60 s make 4 fixed steps of 0.02 s.
            Assert.Equal(4, RTime.FixedFrameCount);

            // A paused game (time scale 0) still counts frames but moves no game time.
            Time.timeScale = 0f;
            // With time scale 0, the frame count still advances while Delta and TimeSinceStartup
            // stay unchanged.
            double before = RTime.TimeSinceStartup;
            Engine.Step();
            Assert.Equal(6, RTime.FrameCount);
            Assert.Equal(0f, RTime.Delta);
            Assert.Equal(before, RTime.TimeSinceStartup);
        }

        [Fact]
        public void RapidRuntime_RecreatesAClearedClockAndTearsDownOnDestroy()
        {
            var go = new GameObject("[Runtime]");
            go.AddComponent<RapidRuntime>();
            Engine.Run(2);

            // Disposing clears only the static clock. The live component rebuilds it on the next
            // step, so the frame count restarts at 1 instead of reaching 3.
            RapidRuntime.Dispose();
            Assert.Null(RTime.Clock);
            Engine.Step();
            Assert.NotNull(RTime.Clock);
            Assert.Equal(1, RTime.FrameCount);

            // Destroy takes effect during the following step, and only then are the clock and
            // camera manager cleared.
            UnityEngine.Object.Destroy(go);
            Engine.Step();
            Assert.Null(RTime.Clock);
            Assert.Null(CameraManager.Current);
        }

        [Fact]
        public void InputManager_HandsATouchToTheRegisteredHandler()
        {
            var manager = Drive(new InputManager(false, 0, true));
            var handler = new Handler();
            manager.Register(handler);

            Input.SetTouches(new Touch(3, new Vector2(10, 20), TouchPhase.Began));
            Frame(manager);
            Assert.Equal(new[] { new Vector2(10, 20) }, handler.Assigned);
            // The same pointer instance is updated in place on later frames, so the asserts below
            // read it after each step.
            InputPointer pointer = manager.Pointers[0];
            Assert.Equal(3, pointer.FingerIndex);
            Assert.False(pointer.IsReleased);
            Assert.Equal(1, manager.PointersActiveCount);

            Input.SetTouches(new Touch(3, new Vector2(16, 20), TouchPhase.Moved));
            Frame(manager);
            // A moved touch is not offered again to the handler that owns it.
            Assert.Single(handler.Assigned);
            Assert.Equal(new Vector2(16, 20), pointer.ScreenPosition);
            // The delta is the new position minus the old one: (16,20) - (10,20) = (6,0).
            Assert.Equal(new Vector2(6, 0), pointer.ScreenDelta);
            Assert.Equal(ActionState.Captured, pointer.State);

            Input.SetTouches(new Touch(3, new Vector2(16, 20), TouchPhase.Ended));
            Frame(manager);
            // The owner's ReleasePointer receives the very pointer instance, and the active count
            // drops from 1 to 0.
            Assert.Equal(new[] { pointer }, handler.Released);
            Assert.True(pointer.IsReleased);
            Assert.Equal(0, manager.PointersActiveCount);
        }

        [Fact]
        public void InputManager_FirstAcceptingHandlerOwnsThePointer()
        {
            // Handlers are tried in registration order. The closed handler is skipped, the
            // refusing one is offered but declines, and taking accepts, which ends the search
            // before late. The second Register(taking) leaves taking with its single offer.
            var manager = Drive(new InputManager(false, 0, true));
            var closed = new Handler { CanReceivePointers = false };
            var refusing = new Handler { Accept = false };
            var taking = new Handler();
            var late = new Handler();
            manager.Register(closed);
            manager.Register(refusing);
            manager.Register(taking);
            manager.Register(late);
            manager.Register(taking);

            Input.SetTouches(new Touch(0, new Vector2(1, 1), TouchPhase.Began));
            Frame(manager);
            Assert.Empty(closed.Assigned);
            Assert.Single(refusing.Assigned);
            Assert.Single(taking.Assigned);
            Assert.Empty(late.Assigned);

            // Every handler hears the release, also those that never took the pointer.
            Input.SetTouches(new Touch(0, new Vector2(1, 1), TouchPhase.Ended));
            Frame(manager);
            // Release reaches every registered handler, including the one that cannot receive
            // pointers.
            Assert.Single(closed.Released);
            Assert.Single(late.Released);
        }

        [Fact]
        public void InputManager_RefusedPointerIsNotOfferedAgainWhileHeld()
        {
            // The mouse button stays down for three frames, but the pointer is offered only once,
            // when pressed. After a refusal it stays Holding and is offered again only after a
            // release and a new press.
            var manager = Drive(new InputManager(false, 0, false));
            var handler = new Handler { Accept = false };
            manager.Register(handler);

            Input.SetMousePosition(new Vector3(5, 6, 0));
            Input.SetMouseButton(0, true);
            Frame(manager);
            Frame(manager);
            Frame(manager);
            Assert.Single(handler.Assigned);
            Assert.Equal(ActionState.Holding, manager.Pointers[0].State);

            Input.SetMouseButton(0, false);
            Frame(manager);
            Assert.Single(handler.Released);

            handler.Accept = true;
            Input.SetMouseButton(0, true);
            Frame(manager);
            Assert.Equal(2, handler.Assigned.Count);
        }

        [Fact]
        public void InputManager_UnlockingReleasesPointersAndLockedFramesAreIgnored()
        {
            var manager = Drive(new InputManager(false, 0, true));
            var handler = new Handler();
            manager.Register(handler);
            Input.SetTouches(new Touch(1, new Vector2(2, 2), TouchPhase.Began));
            Frame(manager);

            // While input is locked, the touch moving to (40,2) is ignored and the pointer keeps
            // (2,2).
            manager.LockedUserInput = true;
            Input.SetTouches(new Touch(1, new Vector2(40, 2), TouchPhase.Moved));
            Frame(manager);
            Assert.Equal(new Vector2(2, 2), manager.Pointers[0].ScreenPosition);

            // Clearing the lock releases held pointers at once, with no frame step needed.
            manager.LockedUserInput = false;
            Assert.Single(handler.Released);
            Assert.True(manager.Pointers[0].IsReleased);
        }

        [Theory]
        [InlineData("mouse0", KeyCode.Mouse0)]
        [InlineData("mouse_left", KeyCode.Mouse0)]
        [InlineData("mouse_right", KeyCode.Mouse1)]
        [InlineData("Space", KeyCode.Space)]
        [InlineData("K", KeyCode.K)]
        public void InputManager_GetInputResolvesKeyIds(string id, KeyCode expected)
        {
            // Several ids can name one key, such as mouse0 and mouse_left. Looking up by KeyCode
            // returns the same InputKey instance, so keys are cached per code.
            var manager = Drive(new InputManager(true, 0, false));
            var key = Assert.IsType<InputKey>(manager.GetInput(id));
            Assert.Equal(expected, key.Code);
            Assert.Same(key, manager.GetInput(expected));
        }

        [Fact]
        public void InputManager_GetInputAxesAndInvalidIds()
        {
            var manager = Drive(new InputManager(true, 0, false));
            // Axis names resolve to the device's axis ids.
            Assert.Equal(InputDevice.MouseXAxis, manager.GetInput("mousex").Id);
            Assert.Equal(InputDevice.MouseZAxis, manager.GetInput("mouse_scroll").Id);
            // Assert.Throws needs the exact type. Joystick ids raise NotSupportedException, while
            // other bad ids raise plain Exception. TryFindInput returns null instead of throwing.
            Assert.Throws<NotSupportedException>(() => manager.GetInput("joystick7"));
            Assert.Throws<Exception>(() => manager.GetInput("axis1"));
            Assert.Throws<Exception>(() => manager.GetInput("mouse9"));
            Assert.Throws<Exception>(() => manager.GetInput("nosuchkey"));
            Assert.Null(manager.TryFindInput("nosuchkey"));
        }

        [Fact]
        public void InputKey_StatesFollowTheKeyOverFrames()
        {
            var manager = Drive(new InputManager(true, 0, false));
            InputKey key = manager.GetInput(KeyCode.Space);

            // Sequence: Pressed on the first frame the key is down, Down on the next, and Released
            // on the frame it goes up. Receiving follows whether the key is held.
            Input.SetKey(KeyCode.Space, true);
            Assert.Equal(ButtonState.Pressed, ReadInFrame(() => key.State));
            Assert.True(key.Receiving);
            Assert.Equal(ButtonState.Down, ReadInFrame(() => key.State));
            Input.SetKey(KeyCode.Space, false);
            Assert.Equal(ButtonState.Released, ReadInFrame(() => key.State));
            Assert.False(key.Receiving);
            Assert.True(key.TimeSincePressed >= 0);
        }

        [Theory]
        [InlineData(KeyCode.Joystick1Button0, 0, 0)]
        [InlineData(KeyCode.Joystick4Button19, 3, 19)]
        [InlineData(KeyCode.JoystickButton5, -1, 5)]
        public void InputKey_JoystickButtonIndices(KeyCode code, int device, int button)
        {
            // Device indices are zero-based, so Joystick4Button19 gives device 3 and button 19.
            // JoystickButton5 belongs to no particular joystick and gives -1, so the reverse
            // lookup is checked only for real devices.
            int d, b;
            Assert.True(InputKey.GetControllerButtonIndex(code, out d, out b));
            Assert.Equal(device, d);
            Assert.Equal(button, b);
            Assert.True(InputKey.IsJoystickButton(code));
            if (device >= 0) Assert.Equal(code, InputKey.GetJoystickKey(device, button));
        }

        [Fact]
        public void InputKey_KeyboardKeysAreNotJoystickButtons()
        {
            int d, b;
            // GetMouseButton maps indices up to 6 and gives None for 7. A keyboard-mouse device
            // throws when asked for a joystick key.
            Assert.False(InputKey.GetControllerButtonIndex(KeyCode.A, out d, out b));
            Assert.Equal(KeyCode.Mouse6, InputKey.GetMouseButton(6));
            Assert.Equal(KeyCode.None, InputKey.GetMouseButton(7));
            var device = new InputDevice(ControllerId.KeyboardMouse);
            Assert.Throws<Exception>(() => device.GetKey(KeyCode.Joystick1Button0));
            Assert.Equal(KeyCode.K, device.GetKey(KeyCode.K).Code);
        }

        [Fact]
        public void InputDevice_GamepadsUpToTheFourthGetButtonsAndAxes()
        {
            // The fourth gamepad gets the full button range, starting at Joystick4Button0. Its
            // axes are numbered from 1 in their ids; Gamepad5 throws NotImplementedException.
            var pad = new InputDevice(ControllerId.Gamepad4);
            Assert.Equal(InputDevice.MaxGamepadButtons, pad.Keys.Count);
            Assert.Equal(KeyCode.Joystick4Button0, pad.Keys[0].Code);
            Assert.Equal(ControllerId.Gamepad4, pad.Keys[0].ControllerId);
            Assert.Equal("Gamepad4Axis1", pad.Axes[0].Id);
            Assert.Throws<NotImplementedException>(() => new InputDevice(ControllerId.Gamepad5));
        }

        [Fact]
        public void InputMap_SavedToPlayerPrefsLoadsBack()
        {
            var manager = Drive(new InputManager(true, 0, false));
            var map = new InputMap { Id = "P1" };
            // Initialize sizes the action slots, and SetActionName names them. A loading map needs
            // the same Id and names to find the saved entries.
            map.Initialize(2);
            map.SetActionName(0, "Jump");
            map.SetActionName(1, "Move");
            map[0].Add(manager.GetInput(KeyCode.Space));
            map[0].Add(manager.GetInput("mouse0"));
            map[1].Add(new InputButtonAxis("Move", KeyCode.D, KeyCode.A));
            map.SavePlayerPrefs();

            var loaded = new InputMap { Id = "P1" };
            loaded.Initialize(2);
            loaded.SetActionName(0, "Jump");
            loaded.SetActionName(1, "Move");
            loaded.LoadPlayerPrefs();
            // Keys come back by name and in saved order. The axis keeps D as positive and A as
            // negative.
            Assert.Equal(new[] { "Space", "Mouse0" }, loaded["Jump"].Inputs.ConvertAll(i => i.Id));
            var axis = Assert.IsType<InputButtonAxis>(loaded["Move"].Inputs[0]);
            Assert.Equal(KeyCode.D, axis.PositiveButton);
            Assert.Equal(KeyCode.A, axis.NegativeButton);

            Input.SetKey(KeyCode.A, true);
            Input.SetMouseButton(0, true);
            // With A and mouse0 held, Jump reads Pressed (and value 1). Move reads -1 from the
            // negative key, yet its bool state is false.
            Assert.Equal(ButtonState.Pressed, ReadInFrame(() => loaded.GetState(0)));
            Assert.Equal(-1f, loaded.GetValue(1));
            Assert.Equal(1f, loaded.GetValue(0));
            Assert.True(loaded.GetBoolState(0));
            Assert.False(loaded.GetBoolState(1));
        }

        [Fact]
        public void InputMap_SavedWithGamepadInputsLoadsBackWithoutTheDevice()
        {
            var manager = Drive(new InputManager(true, 1, false));
            InputDevice pad = manager.GetDevice(ControllerId.Gamepad1);
            // Gamepad entries saved here must load back equal to the manager's own device key and
            // axis.
            var map = new InputMap(null, 0, "Pad", "", new[] { "Fire" });
            map[0].Add(pad.Keys[0]);
            map[0].Add(pad.Axes[1]);
            map.SavePlayerPrefs();

            var loaded = new InputMap(null, 0, "Pad", "", new[] { "Fire" });
            loaded.LoadPlayerPrefs();
            Assert.Equal(new IInput[] { pad.Keys[0], pad.Axes[1] }, loaded["Fire"].Inputs);
        }

        [Fact]
        public void InputMap_FromXmlRejectsUnknownOrMissingActions()
        {
            var manager = Drive(new InputManager(true, 0, false));
            var map = new InputMap(null, 0, "P2", "", new[] { "Fire" });
            // FromXml throws for an action the map lacks, an Input element with no Id, and a key
            // name that resolves to nothing.
            var unknown = new XmlCollection("<InputMap><Input Id=\"Jump\"><Key Inputs=\"Space\"/></Input></InputMap>").Root;
            Assert.Throws<Exception>(() => map.FromXml(unknown));
            var noId = new XmlCollection("<InputMap><Input><Key Inputs=\"Space\"/></Input></InputMap>").Root;
            Assert.Throws<Exception>(() => map.FromXml(noId));
            var badKey = new XmlCollection("<InputMap><Input Id=\"Fire\"><Key Inputs=\"NoKey\"/></Input></InputMap>").Root;
            Assert.Throws<Exception>(() => map.FromXml(badKey));
        }

        [Fact]
        public void InputDeviceInfo_FindsIdsAndMapsNamesOntoInputs()
        {
            // Each entry is an id line followed by braced device names. The Pad02 line ends in
            // \r\n, and the found id must still be just Pad02; a failed search sets id to null.
            string list = "Pad01\n{\n  Gamepad X\n}\nPad02\r\n{\n  Other Pad\n}";
            string id;
            Assert.True(InputDeviceInfo.FindDeviceInfoFileInDeviceList(list, "Other Pad", out id));
            Assert.Equal("Pad02", id);
            Assert.False(InputDeviceInfo.FindDeviceInfoFileInDeviceList(list, "Missing", out id));
            Assert.Null(id);

            var info = new InputDeviceInfo("Gamepad X");
            // Button1 carries a KeyCode while Axis1 has none. An Info without an AltText attribute
            // reads as an empty string.
            info.FromXml(new XmlCollection("<Device Id=\"Pad01\" Icon=\"pad\"><Info InputName=\"Button1\" Text=\"A\" KeyCode=\"Joystick1Button0\"/><Info InputName=\"Axis1\" Text=\"Stick\"/></Device>").Root);
            Assert.Equal("Pad01", info.Id);
            Assert.Equal("pad", info.Icon);
            Assert.Equal(KeyCode.Joystick1Button0, info.Find("Button1").KeyCode);
            Assert.Equal("", info.Find("Axis1").AltText);

            var pad = new InputDevice(ControllerId.Gamepad1);
            // SetInfo attaches the named entries to the first key and first axis; the second key
            // has no entry, so its Info stays null.
            pad.SetInfo(info);
            Assert.Equal("A", pad.Keys[0].Info.Text);
            Assert.Equal("Stick", pad.Axes[0].Info.Text);
            Assert.Null(pad.Keys[1].Info);
        }
    }
}
