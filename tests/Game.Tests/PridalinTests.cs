/*
 * Drives PRIDALIN's tween, drag, colour-picker, button, prefs and zoom helpers by stepping the
 * engine with fixed time deltas and scripted mouse input, then checks positions, scales, colours
 * and callbacks. Each test first resets the engine, empties the static tween pools and re-enables
 * InputX, because all of these are static state that other tests change. Cameras are orthographic
 * with size 5 at z −10, which lets the Screen helper turn world points into pointer positions.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PRIDALIN;
using UnityEngine;
using Xunit;
using Mode = PRIDALIN.Animation2D.AnimationMode;

namespace Game.Tests
{
	[Collection("Engine")]
	public class PridalinTests
	{
		public PridalinTests()
		{
			Engine.Reset();
			// Engine.Reset destroys the hidden pooled tween controllers a real run keeps for its whole life.
			foreach (string field in new[] { "pool", "activeAnimationsTweens" })
				((List<TweenController>)typeof(Animation2D).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			// A test below turns InputX off, and the flag is static, so it is turned back on for
			// every test.
			InputX.enabled = true;
		}

		static Camera NewCamera()
		{
			Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 5;
			cam.transform.position = new Vector3(0, 0, -10);
			return cam;
		}

		// Screen 1024x768 and orthographic size 5: 76.8 pixels a world unit around the centre.
		static Vector3 Screen(float worldX, float worldY) { return new Vector3(512 + worldX * 76.8f, 384 + worldY * 76.8f, 0); }

		/// <summary>
		/// The BoxCollider lets pointer picking hit the object, and the drag, picker and button
		/// tests depend on that.
		/// </summary>
		static GameObject NewBox(string name, Vector3 position)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<BoxCollider>();
			go.transform.position = position;
			return go;
		}

		static void Steps(int count, float dt) { for (int i = 0; i < count; i++) Engine.Step(dt); }

		static void AssertNear(Vector3 expected, Vector3 actual)
		{
			Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + " got " + actual);
		}

		/// <summary>
		/// The curve runs from (0,0) to (1,1), so progress equals the elapsed fraction of the
		/// duration.
		/// </summary>
		static PRIDALINAnimationCurve Linear() { return new PRIDALINAnimationCurve(AnimationCurve.Linear(0, 0, 1, 1)); }

		[Fact]
		public void DoAnimate_001Form_MovesAlongTheCurveToTheTarget()
		{
			Transform t = new GameObject("piece").transform;
			// The default curve is symmetric, so at half of the 1 s the piece is at half the way:
			// (2, 1, 0).
			t.DoAnimate(new Vector3(4, 2, 0), Mode.Position, false, 0, new PRIDALINAnimationCurve(), 1f, Vector3.one);

			Steps(2, 0.25f);
			AssertNear(new Vector3(2, 1, 0), t.position);
			Steps(2, 0.25f);
			AssertNear(new Vector3(4, 2, 0), t.position);
		}

		[Fact]
		public void DoAnimate_002Form_ExponentialOutMovesTheWorldPosition()
		{
			Transform parent = new GameObject("board").transform;
			parent.position = new Vector3(10, 0, 0);
			Transform t = new GameObject("player").transform;
			// The parent at x 10 makes world and local positions differ, so reaching (3, 1, 0) in
			// t.position shows the world position was animated.
			t.parent = parent;
			t.localPosition = Vector3.zero;

			Animation2D.DoAnimate(t, new Vector3(3, 1, 0), Mode.ExponentialOut, false, 0, Linear(), 0.4f);
			Steps(5, 0.1f);

			AssertNear(new Vector3(3, 1, 0), t.position);
		}

		[Theory]
		[InlineData(Mode.EaseTo, 0)]
		[InlineData(Mode.Move, 1)]
		[InlineData(Mode.RoundCurve, 2)]
		public void DoAnimate_002ModeNamesAnimateTheirProperty(Mode mode, int property)
		{
			// With the parent at (5, 5, 0), the three targets can be told apart. EaseTo must land
			// in world position, Move in local position and RoundCurve in scale. Six steps of 0.1
			// s outlast the 0.5 s duration.
			Transform parent = new GameObject("parent").transform;
			parent.position = new Vector3(5, 5, 0);
			Transform t = new GameObject("child").transform;
			t.parent = parent;
			t.localPosition = Vector3.zero;
			Vector3 target = new Vector3(2, 3, 1);

			t.DoAnimate(target, mode, false, 0, Linear(), 0.5f, Vector3.one);
			Steps(6, 0.1f);

			AssertNear(target, property == 0 ? t.position : property == 1 ? t.localPosition : t.localScale);
		}

		[Fact]
		public void DoAnimate_SixArgumentsTakesOneSecond()
		{
			Transform t = new GameObject("camera").transform;
			// Without a duration argument the tween takes 1 s, so the linear curve has covered
			// half the way, (5, 0, 0), after 0.5 s.
			Animation2D.DoAnimate(t, new Vector3(10, 0, 0), Mode.ExponentialInOut_Local, false, 0, Linear());

			Steps(5, 0.1f);
			AssertNear(new Vector3(5, 0, 0), t.localPosition);
			Steps(5, 0.1f);
			AssertNear(new Vector3(10, 0, 0), t.localPosition);
		}

		[Fact]
		public void DoAnimate_DelayedHopStartsWhereTheHopBeforeEnded()
		{
			Transform t = new GameObject("piece").transform;
			Animation2D.DoAnimate(t, new Vector3(1, 0, 0), Mode.Translate, false, 0, Linear(), 0.5f, Vector3.one);
			// Delayed by 0.75 s, the second hop begins after the first one's 0.5 s. At 1.0 s it is
			// half done, at (1, 1, 0), so it started from the first hop's end (1, 0, 0) and not
			// from where t stood when it was called.
			Animation2D.DoAnimate(t, new Vector3(1, 2, 0), Mode.Translate, false, 0.75f, Linear(), 0.5f, Vector3.one);

			Steps(3, 0.25f);
			AssertNear(new Vector3(1, 0, 0), t.position);
			Steps(1, 0.25f);
			AssertNear(new Vector3(1, 1, 0), t.position);
			Steps(1, 0.25f);
			AssertNear(new Vector3(1, 2, 0), t.position);
		}

		[Fact]
		public void DoAnimate_ZeroDeviationKeepsThatCoordinateLinear()
		{
			Transform t = new GameObject("card").transform;
			// The default curve eases in and out: 0.15625 at a quarter of the time.
			t.DoAnimate(new Vector3(4, 4, 0), Mode.LocalPosition, false, 0, new PRIDALINAnimationCurve(), 1f, Vector3.right);

			Steps(1, 0.25f);

			// With deviation right, only x follows the curve and y stays linear: x = 4 × 0.15625 =
			// 0.625, y = 4 × 0.25 = 1.
			AssertNear(new Vector3(0.625f, 1, 0), t.localPosition);
		}

		[Fact]
		public void DoAnimate_RepeatGoesBackAndForthUntilStopped()
		{
			Transform t = new GameObject("pulse").transform;
			t.DoAnimate(new Vector3(2, 2, 1), Mode.RoundCurve, true, 0, Linear(), 0.5f, Vector3.one);

			Steps(5, 0.1f);
			AssertNear(new Vector3(2, 2, 1), t.localScale);
			Steps(5, 0.1f);
			AssertNear(Vector3.one, t.localScale);
			Steps(2, 0.1f);
			t.StopAndRemoveAllAnimations();
			Vector3 stopped = t.localScale;
			Steps(3, 0.1f);

			// After 1.2 s the third pass is 0.2 s into going up again: 1 + (0.2 / 0.5) × 1 = 1.4
			// on x and y, and z stays 1. After stopping, the scale no longer changes.
			AssertNear(new Vector3(1.4f, 1.4f, 1), stopped);
			AssertNear(stopped, t.localScale);
		}

		[Fact]
		public void TouchDragManager_DragsARegisteredObjectWithTheMouse()
		{
			Camera cam = NewCamera();
			GameObject box = NewBox("token", Vector3.zero);
			TouchDragManager.Instance.SetCamera(cam);
			box.transform.AddDragListener();

			Input.SetMousePosition(Screen(0, 0));
			Input.SetMouseButton(0, true);
			// One step with the button down picks the box at its start point before the pointer
			// moves to world (2, 1).
			Engine.Step(0.1f);
			Input.SetMousePosition(Screen(2, 1));
			Steps(2, 0.1f);

			AssertNear(new Vector3(2, 1, 0), box.transform.position);
		}

		[Fact]
		public void TouchDragManager_ReleaseEndsTheDragAndOthersAreNotPicked()
		{
			Camera cam = NewCamera();
			GameObject token = NewBox("token", Vector3.zero);
			GameObject other = NewBox("other", new Vector3(3, 0, 0));
			TouchDragManager.Instance.SetCamera(cam);
			token.transform.AddDragListener();

			Input.SetMousePosition(Screen(3, 0));
			Input.SetMouseButton(0, true);
			Engine.Step(0.1f);
			Input.SetMousePosition(Screen(3, 2));
			Steps(2, 0.1f);
			// Pressing on "other", which has no drag listener, does not move it.
			AssertNear(new Vector3(3, 0, 0), other.transform.position);

			Input.SetMouseButton(0, false);
			Engine.Step(0.1f);
			Input.SetMousePosition(Screen(0, 0));
			Input.SetMouseButton(0, true);
			Engine.Step(0.1f);
			Input.SetMousePosition(Screen(-2, 0));
			Steps(2, 0.1f);
			Input.SetMouseButton(0, false);
			Engine.Step(0.1f);
			Input.SetMousePosition(Screen(-4, 0));
			// The token was released at x −2, so moving the pointer on to −4 afterwards leaves it
			// there.
			Steps(2, 0.1f);

			AssertNear(new Vector3(-2, 0, 0), token.transform.position);
		}

		/// <summary>
		/// The 4 by 4 texture is filled left to right, bottom to top, so i % 4 is the column. The
		/// two left columns are opaque green and the two right ones red with alpha 0. The source
		/// list is created before AddNewPickerSource adds the quad to it.
		/// </summary>
		static Transform NewColorSource(Camera cam, out ColorPickerManager picker)
		{
			Texture2D tex = new Texture2D(4, 4);
			Color32[] pixels = new Color32[16];
			for (int i = 0; i < 16; i++)
				pixels[i] = i % 4 < 2 ? new Color32(0, 255, 0, 255) : new Color32(255, 0, 0, 0);
			tex.SetPixels32(pixels);
			GameObject quad = NewBox("palette", Vector3.zero);
			quad.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { mainTexture = tex };

			picker = new GameObject("ColorPickerManager").AddComponent<ColorPickerManager>();
			picker.ColorPickerSource = new List<Transform>();
			picker.AddNewPickerSource(quad.transform);
			picker.AssignedUICamera = cam;
			return quad.transform;
		}

		[Fact]
		public void ColorPickerManager_PicksTheColourUnderThePointer()
		{
			ColorPickerManager picker;
			NewColorSource(NewCamera(), out picker);

			Input.SetMousePosition(Screen(-0.3f, 0));
			Input.SetMouseButton(0, true);
			Engine.Step(0.1f);

			// World x −0.3 falls on the left half of the unit quad, over the opaque green columns.
			Assert.Equal(Color.green, picker.ColorOfLastValidHittedObject);
		}

		[Fact]
		public void ColorPickerManager_TransparentPixelsKeepTheLastColour()
		{
			ColorPickerManager picker;
			NewColorSource(NewCamera(), out picker);

			Input.SetMousePosition(Screen(0.3f, 0));
			Input.SetMouseButton(0, true);
			Engine.Step(0.1f);

			// The right half is transparent, so no colour is taken and the picker still reports
			// white.
			Assert.Equal(Color.white, picker.ColorOfLastValidHittedObject);
		}

		/// <summary>
		/// Update runs ProcessInput every frame. The methods are named after the hit collider:
		/// "Play" gets the _TouchDown and plain actions, and "card_2" reaches Action_card with
		/// index 2.
		/// </summary>
		class ButtonHost : MonoBehaviour
		{
			public Camera cam;
			public List<string> calls = new List<string>();
			void Update() { this.ProcessInput(cam); }
			void Action_Play_TouchDown() { calls.Add("down"); }
			void Action_Play() { calls.Add("click"); }
			void Action_card(int index) { calls.Add("card" + index); }
		}

		ButtonHost NewButtons()
		{
			ButtonHost host = new GameObject("host").AddComponent<ButtonHost>();
			host.cam = NewCamera();
			NewBox("Play", Vector3.zero);
			NewBox("card_2", new Vector3(3, 0, 0));
			return host;
		}

		/// <summary>
		/// A press and a release, with one engine step each, so ProcessInput sees both edges.
		/// </summary>
		static void Click(Vector3 down, Vector3 up)
		{
			Input.SetMousePosition(down);
			Input.SetMouseButton(0, true);
			Engine.Step(0.1f);
			Input.SetMousePosition(up);
			Input.SetMouseButton(0, false);
			Engine.Step(0.1f);
		}

		[Fact]
		public void ProcessInput_CallsTheActionMethodsOfTheHitObject()
		{
			ButtonHost host = NewButtons();

			Click(Screen(0, 0), Screen(0, 0));
			Click(Screen(3, 0), Screen(3, 0));

			Assert.Equal(new[] { "down", "click", "card2" }, host.calls);
			Assert.Equal("card_2", ButtonXExtension.lastHitInfo.collider.name);
		}

		[Fact]
		public void ProcessInput_NoClickWhenReleasedElsewhereOrInputXOff()
		{
			ButtonHost host = NewButtons();

			// Pressed on Play but released over card_2, so only the touch-down fires; with InputX
			// off the second click adds nothing.
			Click(Screen(0, 0), Screen(3, 0));
			InputX.enabled = false;
			Click(Screen(0, 0), Screen(0, 0));

			Assert.Equal(new[] { "down" }, host.calls);
		}

		[Fact]
		public void PlayerPrefsX_GetIntReportsAMissingKey()
		{
			// A fresh GUID makes a key that no earlier run can have left behind; the key is
			// deleted again at the end.
			string key = "h001_" + Guid.NewGuid().ToString("N");
			int value;

			Assert.False(PlayerPrefsX.GetInt(key, out value));
			Assert.Equal(0, value);
			PlayerPrefsX.SetInt(key, 7);
			Assert.True(PlayerPrefs.HasKey(key));
			Assert.True(PlayerPrefsX.GetInt(key, out value));
			Assert.Equal(7, value);
			PlayerPrefs.DeleteKey(key);
		}

		[Fact]
		public void PlayerPrefsX_EncodesBase64ButDoesNotDecodeHiddenStrings()
		{
			Assert.Equal("bXVzaWM=", PlayerPrefsX.EncodeTo64("music"));
			Assert.Throws<NotSupportedException>(() => PlayerPrefsX.DecodeFrom64(PlayerPrefsX.EncodeTo64("music")));
		}

		[Fact]
		public void DoZoom_ReachesSizeAndPositionKeepingDepth_StopZoomHalts()
		{
			Camera cam = NewCamera();
			// The zoom keeps the camera's z of −10 while it reaches size 3 and (4, 2).
			cam.DoZoom(3, new Vector3(4, 2, 0), 1f);
			Steps(10, 0.1f);
			Assert.Equal(3f, cam.orthographicSize, 3);
			AssertNear(new Vector3(4, 2, -10), cam.transform.position);

			PRIDALINZoomExtended.DoZoom(cam, 5, Vector3.zero, 1f);
			Steps(5, 0.1f);
			// Stopped halfway back to size 5 at the origin: size 4 and position (2, 1, −10). Five
			// more steps change nothing.
			PRIDALINZoomExtended.StopZoom(cam);
			Steps(5, 0.1f);
			Assert.Equal(4f, cam.orthographicSize, 3);
			AssertNear(new Vector3(2, 1, -10), cam.transform.position);
		}
	}
}
