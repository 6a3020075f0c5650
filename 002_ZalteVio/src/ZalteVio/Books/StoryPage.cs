/*
 * One page of a story: its image, speech clip, text and tappable events. Story.Load calls Load
 * with resource paths and assigns Text, Unload releases the assets, and HitCheckEvents plays the
 * sound of the event under a tap.
 */
using System;
using UnityEngine;
using Rapid;
using Rapid.Unity;
using Rapid.Unity.Localization;

namespace ZalteVio.Books
{	
	[Serializable]
	public class StoryPage
	{
		public StoryEvent[] Events;
			
		public RectangleAnchor2 TextScreenAnchor = RectangleAnchor2.TopLeft;
		public Vector2 ScreenOffset = new Vector2(80, 80);
		public float CharacterScale = -1;

		public Texture2D Image
		{
			get;
			private set;
		}

		public AudioClip Speach
		{
			get;
			private set;
		}

		public string Text
		{
			get;
			set;
		}

		public void Load(string imgPath, string speechPath)
		{
			// The image is stored as raw bytes in a TextAsset. LoadImage decodes them and resizes
			// the 2×2 texture, after which the TextAsset is released.
			TextAsset imageAsset = (TextAsset)Resources.Load(imgPath);

			if(imageAsset == null)
			{
				Debug.LogWarning("No resource found at path: \"" + imgPath + "\"");
			}
			else
			{
				Image = new Texture2D(2, 2, TextureFormat.PVRTC_RGB4, false);
				Image.LoadImage(imageAsset.bytes);

				Resources.UnloadAsset(imageAsset);
			}

			if(!string.IsNullOrEmpty(speechPath))
			{
				Speach = (AudioClip)Resources.Load(speechPath);
			}
		}

		public void Unload()
		{
			// Image was created here, so it is destroyed; the speech clip came from Resources and
			// is only unloaded.
			if(Image)
			{
				UnityEngine.Object.Destroy(Image);
			}

			if(Speach != null)
			{
				Resources.UnloadAsset(Speach);
			}

			Image = null;
			Speach = null;
		}

		/// <summary>
		/// Checks all given events for a matching hit.
		/// </summary>
		/// <param name="point">Hit point.</param>
		/// <param name="wide">If set to <c>true</c> uses wide aspect ratio.</param>
		/// <returns>Returns <c>true</c> on a hit</returns>
		public bool HitCheckEvents(Vector2 point, bool wide, AudioSource soundSrc)
		{
			// Only the first event in array order that contains the point plays, and it replaces
			// any clip already set on soundSrc.
			for(int i = 0; i < Events.Length; i++)
			{
				StoryEvent storyEvent = Events[i];

				if(!storyEvent.HitCheck(point, wide))
				{
					continue;
				}

				soundSrc.clip = storyEvent.Audio;
				soundSrc.volume = storyEvent.Volume;
				soundSrc.Play();

				return true;
			}

			return false;
		}

		public void DebugDraw(bool wide)
		{
			for(int i = 0; i < Events.Length; i++)
			{
				StoryEvent evt = Events[i];

				evt.DebugDraw(wide);
			}
		}
	}
}
