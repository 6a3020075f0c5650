/*
 * Screen and quad helpers. One renders a camera into a screenshot texture. One scales a quad to
 * its texture's aspect ratio. One finds a quad's screen-space rectangle from an orthographic
 * camera. Cached screen metrics and an ideal aspect ratio loaded from a resource round it out.
 */
using UnityEngine;

namespace PRIDALIN
{
	public static class UI
	{

		#region pixelPerfect
		/// <summary>
		/// Renders the camera into a temporary screen-sized target with a 24-bit depth buffer. It
		/// copies the pixels into an RGB24 texture, then restores the camera's target and the
		/// active render texture. The caller owns the returned texture.
		/// </summary>
		public static Texture2D TakeScreenShot(Camera _camera) 
		{
			RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
			Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			
			Camera camera = _camera;
			camera.targetTexture = renderTexture;
			camera.Render();
			
			camera.targetTexture = null;
			RenderTexture.active = renderTexture;
			screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			screenShot.Apply();
			RenderTexture.active = null;
			
			Object.Destroy(renderTexture);
			return screenShot;
		}

		public static void PixelPerfectQuad(this Transform transform , float defaultScale = 1)
		{
			if(transform.renderer)
			{
				if(transform.renderer.sharedMaterial)
				{
					if(transform.renderer.sharedMaterial.mainTexture)
					{
						Texture2D tmpTexture = transform.renderer.sharedMaterial.mainTexture as Texture2D ;
						// Keeps height at 1 and sets width to the texture's aspect ratio. For
						// example, a 512x256 texture gives a scale of (2, 1, 1) times
						// defaultScale.
						transform.localScale = new Vector3(tmpTexture.width/(float)tmpTexture.height , 1 , 1)*defaultScale;
					}
					else
					{
						Debug.LogWarning("No Texture Attached in "+transform.name+ " [from:PixelPerfectQuad] ");
					}
				}
				else
				{
					Debug.LogWarning("No Material Attached in "+transform.name+" [from:PixelPerfectQuad] ");
				}
			}
			else
			{
				Debug.LogWarning("No Renderer Attached in "+transform.name+" [from:PixelPerfectQuad] ");
			}
		}


		/// <summary>
		/// Converts world size to pixels with screenHeight / (2 * orthographicSize), then centres
		/// the rectangle on the transform's screen position. For example, a size of 5, a 1000-pixel
		/// screen and an x scale of 2 give a width of 200 pixels.
		/// </summary>
		public static Rect FindRectFromQuad(this Transform transform , Camera cameraAssigned)
		{
			Transform trans = transform;
			Vector3 scale = trans.lossyScale;
			var h = cameraAssigned.orthographicSize;
			Vector3 pos = cameraAssigned.WorldToScreenPoint(trans.position);
			Rect quadRect = new Rect(0 , 0 , 0 , 0);
			quadRect.y = pos.y ;
			
			{
				quadRect.width = scale.x / (2 * h) * screenHeight;
				quadRect.height = scale.y / (2 * h) * screenHeight;
				quadRect.x = pos.x - (quadRect.width*0.5f);
				quadRect.y = pos.y - (quadRect.height*0.5f);
			}

			var q = transform.eulerAngles ;
			// A z rotation nearest to a 90 or 270 degree turn swaps width and height.
			if(Mathf.RoundToInt(q.z / 90f) % 2 == 1)
			{
				float tmp = quadRect.width ;
				quadRect.width = quadRect.height ;
				quadRect.height = tmp ;
				quadRect.x = pos.x - (quadRect.width*0.5f);
				quadRect.y = pos.y - (quadRect.height*0.5f);
			}
			
			return quadRect ;
		}
		#endregion pixelPerfect
		
		#region screenSizeQuerries

		public static float screenWidth 		{get{return Screen.width ;}}
		public static float screenHeight 		{get{return Screen.height ;}}
		public static Vector2 screenSize 		{get{return new Vector2(Screen.width, Screen.height) ;}}
		/// <summary>
		/// Zero marks "not computed yet". The value is computed on first read and not refreshed if
		/// the screen size changes.
		/// </summary>
		static float _inverseScreenHeight ;
		public static float inverseScreenHeight{get{if(_inverseScreenHeight  == 0) _inverseScreenHeight  = 1f/Screen.height; return _inverseScreenHeight ;}}
		static float _inverseScreenWidth  ;
		public static float inverseScreenWidth 	{get{if(_inverseScreenWidth  == 0) _inverseScreenWidth  = 1f/Screen.width ; return _inverseScreenWidth  ;}}
		static float _aspectRatio ;
		public static float aspectRatio 		{get{if(_aspectRatio == 0)_aspectRatio = Screen.width/(float)Screen.height ;return _aspectRatio ; }}
		
		/// <summary>
		/// A square screen, with an aspect ratio of exactly 1, counts as landscape.
		/// </summary>
		public static bool isLandScape{get
			{
				if(aspectRatio <1)
				{
					return false ;
				}
				return true ;
			}
		}


		/// <summary>
		/// -1 marks "not loaded yet".
		/// </summary>
		static float _idealAspectRatio = -1;
		public static float idealAspectRatio {
			get {
				if(_idealAspectRatio == -1)
				{
					TextAsset textional = Resources.Load<TextAsset>("PRIDALINData/GameOrientation");
					string gameOrientation = textional.text ;
					Resources.UnloadAsset(textional);
					// The resource holds a Base64-encoded integer: 0 gives 0.75, a 3:4 portrait
					// ratio, and anything else gives 4:3. Text that is not a number makes
					// int.Parse throw.
					_idealAspectRatio = int.Parse(PlayerPrefsX.DecodeFrom64(gameOrientation))==0?0.75f:1.3333334f  ;
				}
				return _idealAspectRatio;
			}
		}
		#endregion screenSizeQuerries
	}
}
