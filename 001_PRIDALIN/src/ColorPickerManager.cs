/*
 * While the primary button is held according to InputX, casts a ray from AssignedUICamera through
 * the pointer and, when it hits a registered source transform, samples that object's main texture
 * at the hit point. Fully opaque samples replace the stored color, which other code reads through
 * ColorOfLastValidHittedObject and can reset with SetDefaultColor. Instance only looks up a
 * component already in the scene and never creates one.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIDALIN
{
    public	class  ColorPickerManager  :MonoBehaviour
	{

		private static ColorPickerManager _instance;
		
		public static ColorPickerManager Instance { 
			get {
				// Unity's bool test on Object also treats a destroyed instance as missing, so the
				// scene is searched again; if nothing is found the error is logged and null is
				// returned.
				if (!_instance) {
					_instance = GameObject.FindObjectOfType<ColorPickerManager> ();
					if (!_instance) {
						Debug.LogError ("ColorPickerManager Prefab not Found!!!");

					}
				}
				
				return _instance;
				
			}
		}
		
		#region public attribute 
		/// <summary>
		/// Only hits on transforms in this list are sampled; the add and remove methods keep it
		/// free of duplicates.
		/// </summary>
		public List<Transform> ColorPickerSource;
		
		public Color DefaultColor=Color.white;
		
		#endregion
		
		public bool isEnabled{
			get{return enabled;}
			set{enabled=value;}
		}
		
		
		public Camera AssignedUICamera;
		
		
		
		public void  AddNewPickerSource (Transform transf)
		{
			if (!ColorPickerSource.Contains (transf)) {
				ColorPickerSource.Add (transf);
			}
		}
		
		public void  RemovePickerSource (Transform transf)
		{
			if (ColorPickerSource.Contains (transf)) {
				ColorPickerSource.Remove (transf);
			}
		}
		
		/// <summary>
		/// Holds the color from the last opaque sample, so transparent hits and misses leave it
		/// unchanged.
		/// </summary>
		Color _colorOfLastValidHittedObject;
		
		void Start ()
		{//initialize
			enabled = isEnabled;
			SetDefaultColor ();
		}
		
		public void  SetDefaultColor ()
		{
			_colorOfLastValidHittedObject = DefaultColor;
		}
		
		public Color   ColorOfLastValidHittedObject {
			get { //Return last valid Hitted Color 
				return _colorOfLastValidHittedObject;
			}
		}
		
		
		void Update ()
		{
			//Mobile PC both.
			if (InputX.GetMouseButton (0)) {
				Vector2 mousepos = Input.mousePosition;
				if (!AssignedUICamera) {
					Debug.LogError ("AssignedUICamera is null in ColorPickerManager!!!");
					return;
				}
				Ray ray = AssignedUICamera.ScreenPointToRay (mousepos);
				RaycastHit hit;
				// The ray only reaches 100 world units, so sources farther from the camera are
				// never sampled.
				if (Physics.Raycast (ray, out hit, 100f)) {
					Transform colorSourceTransform = hit.transform;
					if (ColorPickerSource.Contains (colorSourceTransform)) {
						Vector3 hitPosition = hit.point;
						//transform the global position to local position
						Vector3 localPosition = colorSourceTransform.InverseTransformPoint (hitPosition);
						// This mapping assumes the source's local extent runs from -0.5 to 0.5, as
						// on a unit quad; for example, local (0.25, -0.5) gives uv (0.75, 0).
						Vector2 uvCoord = new Vector2 (localPosition.x + 0.5f, localPosition.y + 0.5f);
						if (!colorSourceTransform.renderer) {
							Debug.LogError ("ColorPickerManager:: No Renderer in ColorSource '" + colorSourceTransform.name + "'");
							return;
						}
						Texture2D tex = colorSourceTransform.renderer.sharedMaterial.mainTexture as Texture2D;
						if (!tex) {
							Debug.LogError ("ColorPickerManager:: No Texture Assigned in ColorSource Renderer '" + colorSourceTransform.name + "'");
							return;
						}
						// Only an alpha of exactly 1 counts, so pixels with even slight
						// transparency keep the previous color.
						if (tex.GetPixelBilinear (uvCoord.x, uvCoord.y).a == 1) { //if not alpha. set last Valid one. 
							_colorOfLastValidHittedObject = tex.GetPixelBilinear (uvCoord.x, uvCoord.y);
						}
					}
				}
			}
		}
	}
}
