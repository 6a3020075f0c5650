/*
 * Holds one serialized backdrop theme: the resource paths of its background images, the road to
 * use, optional extra scenery, and the prop set that Initialize matches by name. LoadBackground
 * decodes one image per call into a new texture that the caller must destroy.
 */
using UnityEngine;
using System;
using Rapid.Sprites;
using System.Collections.Generic;

using Object = UnityEngine.Object;

namespace ZalteVio.Movies
{
	[Serializable]
	public class GameBackgroundSet
	{
		public string Set = "Forest";
		public string BackgroundPathPrefix;
		public int Backgrounds;
		public int RoadIndex;
		
		public GameObject ExtraScenery;
		
		public GamePropSet Props
		{
			get;
			private set;
		}
		
		public void SetActive(bool active)
		{
			if(ExtraScenery != null)
			{
				ExtraScenery.SetActive(active);
			}
		}
		
		public void Initialize(List<GamePropSet> sets)
		{
			// List.Find returns null when no prop set has a Name equal to Set, so Props stays null
			// in that case.
			Props = sets.Find(s => s.Name == Set);
		}
		
		public Texture2D LoadBackground(int index)
		{
			// Resource names are one-based, so index 0 reads BackgroundPathPrefix + "1".
			string path = BackgroundPathPrefix + (index + 1);
			TextAsset asset = Resources.Load(path) as TextAsset;
			byte[] data = asset.bytes;
			
			// LoadImage replaces the 2x2 placeholder size with the image's own size.
			Texture2D texture2d = new Texture2D(2, 2, TextureFormat.RGB565, false);
			texture2d.filterMode = FilterMode.Bilinear;
			texture2d.LoadImage(data);
			texture2d.Apply();
			
			Resources.UnloadAsset(asset);

			return texture2d;
		}
	}
}
