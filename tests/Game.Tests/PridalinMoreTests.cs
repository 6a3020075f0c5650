/*
 * Tests PRIDALIN colour helpers by exact values, and sizes a textured quad from its texture and
 * maps it to screen pixels through an orthographic camera, each test starting from a reset engine.
 */
using PRIDALIN;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// PixelOperation and UI screen helpers (001_PRIDALIN).
	[Collection("Engine")]
	public class PridalinMoreTests
	{
		public PridalinMoreTests() { Engine.Reset(); }

		[Fact]
		public void PixelOperation_GrayScaleKeepsAlphaAndToneMapHalvesAtTheIntensity()
		{
			// Red with alpha 0.5 turns into its 0.2126 luminance weight raised to 1/2.2 in every
			// channel, and alpha is left alone; white stays white.
			Color grey = new Color(1f, 0f, 0f, 0.5f).GrayScale();
			Assert.Equal(Mathf.Pow(0.2126f, 1 / 2.2f), grey.r, 4);
			Assert.Equal(grey.r, grey.b);
			Assert.Equal(0.5f, grey.a);
			Assert.Equal(Color.white, Color.white.GrayScale());
			Assert.Equal(0.5f, 2f.ToneMap(2f));
			Assert.Equal(new Color(0.5f, 0.25f, 0f, 0.3f), PixelOperation.MultiplyRGB(new Color(1f, 0.5f, 0.2f), new Color(0.5f, 0.5f, 0f), 0.3f));
		}

		[Fact]
		public void UI_QuadsFitTheirTextureAndMapToScreenRects()
		{
			var quad = new GameObject("Picture");
			quad.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { mainTexture = new Texture2D(512, 256) };
			// The 512 by 256 texture with argument 2 gives height 2, width 4 from the 2:1 ratio,
			// and z 2.
			quad.transform.PixelPerfectQuad(2f);
			Assert.Equal(new Vector3(4, 2, 2), quad.transform.localScale);

			Camera cam = new GameObject("Camera").AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 5;
			cam.transform.position = new Vector3(0, 0, -10);
			// Screen 1024x768: 76.8 pixels a world unit; a quarter turn swaps width and height.
			Rect rect = quad.transform.FindRectFromQuad(cam);
			// At 76.8 px a unit the 4 by 2 quad spans 307.2 by 153.6 px, and its corner sits at
			// 512 − 153.6 = 358.4 and 384 − 76.8 = 307.2.
			Assert.Equal(new[] { 307.2f, 153.6f, 358.4f, 307.2f }, new[] { rect.width, rect.height, rect.x, rect.y });
			quad.transform.eulerAngles = new Vector3(0, 0, 90);
			Assert.Equal(153.6f, quad.transform.FindRectFromQuad(cam).width, 3);
			Assert.True(UI.isLandScape);
		}
	}
}
