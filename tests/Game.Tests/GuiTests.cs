/*
 * Tests Rapid.Unity.Gui controls in world space. GuiReceiver records every event the controls send
 * to their ReciverObject. Each test gets a fresh engine, an orthographic camera at z -10 and a
 * receiver. Make builds a control with a BoxCollider wired to that receiver. Tap passes a single
 * WorldPointer to Control.AssignPointer and returns whether any control took it, while MoveTo
 * moves a held pointer for the frames that follow. Control keeps HitMask, LastSelectedControl and
 * LastHitControl as static state, so the constructor resets them before each test.
 */
using System.Collections.Generic;
using Rapid.Input;
using Rapid.Unity.Gui;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Records each callback in arrival order so tests can compare which controls fired and how
    /// often.
    /// </summary>
    public class GuiReceiver : GuiBehaviour, IGuiEventReciever
    {
        /// <summary>
        /// Senders of OnClick, in the order the clicks arrived.
        /// </summary>
        public List<IGuiClickable> Clicks = new List<IGuiClickable>();
        public WorldPointer LastPointer;
        public TextInput Submitted;
        /// <summary>
        /// Number of OnSnap calls, which a finished scroll-list snap should raise once.
        /// </summary>
        public int Snaps;

        public void OnClick(IGuiClickable sender, WorldPointer pointer) { Clicks.Add(sender); LastPointer = pointer; }
        public void OnSubmit(TextInput sender) { Submitted = sender; }
        public void OnSnap(ScrollList sender) { Snaps++; }
    }

    // World-space GUI controls (005_RapidUnityGui).
    [Collection("Engine")]
    public class GuiTests
    {
        readonly Camera _camera;
        readonly GuiReceiver _receiver;

        public GuiTests()
        {
            // The engine is reset before any object is created, so nothing from an earlier test
            // remains in the scene.
            Engine.Reset();
            // -1 sets every bit, so hit tests consider colliders on all layers.
            Control.HitMask = -1;
            // Clears a selection left by an earlier test, because this field is static.
            Control.LastSelectedControl = null;
            _camera = new GameObject("Camera").AddComponent<Camera>();
            _camera.orthographic = true;
            // At z -10 the camera looks along +z at controls on the z 0 plane; smaller z means
            // nearer the camera.
            _camera.transform.position = new Vector3(0f, 0f, -10f);
            _receiver = new GameObject("Receiver").AddComponent<GuiReceiver>();
        }

        /// <summary>
        /// Creates a control with a default BoxCollider, a unit cube centred on position, so a
        /// control at x 0 covers x -0.5 to 0.5. Its events are routed to _receiver.
        /// </summary>
        T Make<T>(string name, Vector3 position) where T : Control
        {
            var go = new GameObject(name);
            go.transform.position = position;
            go.AddComponent<BoxCollider>();
            T control = go.AddComponent<T>();
            control.ReciverObject = _receiver.gameObject;
            return control;
        }

        Button MakeButton(string name, Vector3 position)
        {
            Button b = Make<Button>(name, position);
            b.ClickSound = new Rapid.Unity.AudioReference();
            return b;
        }

        /// <summary>
        /// Wraps one pointer at world point (x, y) in a one-element list. The result is true only
        /// when a control took the pointer.
        /// </summary>
        bool Tap(InputPointer pointer, float x, float y)
        {
            return Control.AssignPointer(new List<WorldPointer> { new WorldPointer(pointer, _camera, new Vector2(x, y)) }, false);
        }

        void MoveTo(InputPointer pointer, float x, float y)
        {
            // Sets the pointer's screen position to where the camera projects the world point, so
            // later frames read the pointer as being at (x, y).
            pointer.ScreenPosition = _camera.WorldToScreenPoint(new Vector3(x, y, 0f));
        }

        [Fact]
        public void AssignPointer_GivesThePointerToTheFrontMostControl_AndTheClickReachesTheReceiver()
        {
            Button back = MakeButton("Back", new Vector3(0f, 0f, 0f));
            // The front button covers x -0.3 to 0.7 and sits one unit nearer the camera. At (0.1,
            // 0.1) both buttons overlap, and the nearer one wins.
            Button front = MakeButton("Front", new Vector3(0.2f, 0f, -1f));
            var pointer = new InputPointer();

            Assert.True(Tap(pointer, 0.1f, 0.1f));
            Assert.Same(front, Control.LastHitControl);
            Assert.Equal(new IGuiClickable[] { front }, _receiver.Clicks);
            Assert.Same(pointer, _receiver.LastPointer.Pointer);
            // Taking the pointer also puts it into the Down state.
            Assert.Equal(ActionState.Down, pointer.State);

            // Only the back button covers x = -0.4; nothing is at (3, 3).
            Assert.True(Tap(new InputPointer(), -0.4f, 0f));
            Assert.Same(back, Control.LastHitControl);
            // A tap that hits nothing returns false and clears LastHitControl. The earlier click
            // is kept, so the receiver ends with exactly the two successful taps in order.
            Assert.False(Tap(new InputPointer(), 3f, 3f));
            Assert.Null(Control.LastHitControl);
            Assert.Equal(new IGuiClickable[] { front, back }, _receiver.Clicks);
        }

        [Fact]
        public void ScrollList_SnapsToTheNearestItemAfterADrag()
        {
            var list = new GameObject("List").AddComponent<ScrollList>();
            list.ReciverObject = _receiver.gameObject;
            // Snap makes the list settle on an item after release; ScrollBack is set to 10.
            list.Snap = true;
            list.ScrollBack = 10f;
            var items = new List<Control>();
            for (int i = 0; i < 4; i++)
            {
                var item = new GameObject("Item" + i);
                item.AddComponent<BoxCollider>();
                items.Add(item.AddComponent<Control>());
                list.Add(items[i]);
            }
            // One frame lets the list lay out its items. As the removal test shows, they stack at
            // local y 0, 1, 2 and 3, so item 1 spans y 0.5 to 1.5.
            Engine.Step();

            // Pressing item 1 hands the pointer on to the list; it is then dragged down 1.2 units.
            var pointer = new InputPointer();
            MoveTo(pointer, 0f, 1.1f);
            Assert.True(Tap(pointer, 0f, 1.1f));
            Assert.Same(list, pointer.AssignedObject);
            // Four frames of 0.3 each move the pointer 1.2 units down, from y 1.1 to -0.1.
            for (int frame = 1; frame <= 4; frame++)
            {
                MoveTo(pointer, 0f, 1.1f - 0.3f * frame);
                Engine.Step();
            }
            // The list has followed the drag past -1.1 and has not snapped yet.
            Assert.True(list.RealPosition < -1.1f);
            // Setting the state to Start releases the pointer; 120 frames then give the list time
            // to settle.
            pointer.State = ActionState.Start;
            Engine.Run(120);

            // -1 is the nearest slot: it puts item 1 at local y 1 over world y 0. The list is at
            // rest there, raised one snap event and let go of the pointer.
            Assert.Equal(-1f, list.RealPosition);
            Assert.Equal(-1f, list.transform.localPosition.y);
            Assert.Equal(0f, list.ScrollVelocity);
            Assert.Same(items[1], list.SnappedElement);
            Assert.Equal(1, _receiver.Snaps);
            Assert.Null(pointer.AssignedObject);
        }

        // Under a panel at y 1 the list moves in the panel's space: a drag and a scroll of one item move it as at the origin.
        [Fact]
        public void ScrollList_UnderAPanelAtY1_ScrollsInThePanelsSpace()
        {
            var panel = new GameObject("Panel");
            panel.transform.position = new Vector3(0f, 1f, 0f);
            var list = new GameObject("List").AddComponent<ScrollList>();
            list.transform.parent = panel.transform;
            list.Snap = true;
            list.ScrollBack = 10f;
            for (int i = 0; i < 4; i++)
            {
                var item = new GameObject("Item" + i);
                item.AddComponent<BoxCollider>();
                list.Add(item.AddComponent<Control>());
            }
            Engine.Step();

            var pointer = new InputPointer();
            // World y 2.1 is item 1: panel y 1 plus item offset 1, plus 0.1.
            MoveTo(pointer, 0f, 2.1f);
            Assert.True(Tap(pointer, 0f, 2.1f));
            MoveTo(pointer, 0f, 1.85f);
            Engine.Step();
            // The pointer moved 0.25 down, so the list moves from world y 1 to 0.75, just as a
            // list at the origin would move from 0 to -0.25.
            Assert.Equal(0.75f, list.transform.position.y, 3);
            // Held still at one item down, then let go.
            MoveTo(pointer, 0f, 1.1f);
            // Four still frames at 1.0 below the press point leave the list with no drag speed
            // when it is released.
            for (int frame = 0; frame < 4; frame++) Engine.Step();
            pointer.State = ActionState.Start;
            Engine.Run(120);

            // A world y of 0 is local -1 under the panel, so item 1 is the snapped one.
            Assert.Equal(0f, list.transform.position.y, 3);
            Assert.Equal(1, list.SnappedIndex);
        }

        // Removing the first item moves each following item up one slot, leaving no gap at slot 0.
        [Fact]
        public void ScrollList_RemoveTheFirstItem_MovesTheOthersUp()
        {
            var list = new GameObject("List").AddComponent<ScrollList>();
            var items = new List<Control>();
            for (int i = 0; i < 3; i++)
            {
                // No colliders are added, since this test only checks layout and taps nothing.
                items.Add(new GameObject("Item" + i).AddComponent<Control>());
                list.Add(items[i]);
            }

            list.Remove(items[0]);

            Assert.Equal(0f, items[1].transform.localPosition.y);
            // Before the removal the items sat at y 0, 1 and 2. Afterwards item 1 moves from 1 to
            // 0 and item 2 from 2 to 1.
            Assert.Equal(1f, items[2].transform.localPosition.y);
        }

        [Fact]
        public void TextInput_KeepsTypedTextWhileSelected_AndSubmitsIt()
        {
            TextInput input = Make<TextInput>("Name", Vector3.zero);
            Engine.Step();

            // Tapping the text box selects it and returns true.
            Assert.True(Tap(new InputPointer(), 0f, 0f));
            Assert.True(input.Selected);
            Input.SetInputString("Annx");
            Engine.Step();
            // "\b" is Unity's backspace in Input.inputString, so it removes the x from "Annx" and
            // leaves "Ann" in both Text and DisplayText.
            Input.SetInputString("\b");
            Engine.Step();
            Assert.Equal("Ann", input.Text);
            Assert.Equal("Ann", input.DisplayText);

            // "\n" is a return in Input.inputString, and the input reports it to the receiver
            // through OnSubmit.
            Input.SetInputString("\n");
            Engine.Step();
            Assert.Same(input, _receiver.Submitted);

            // A tap elsewhere deselects it; typing then changes nothing.
            Assert.False(Tap(new InputPointer(), 5f, 5f));
            Assert.False(input.Selected);
            Input.SetInputString("zz");
            Engine.Step();
            Assert.Equal("Ann", input.Text);
        }
    }
}
