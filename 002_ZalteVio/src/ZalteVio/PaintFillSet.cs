/*
 * Loads a painting's images from Resources as raw bytes: an optional "_color" map used only to
 * build the flood-fill grid, and an "_outline" texture kept as TopLayer. Without the color map,
 * the grid is built from the outline instead. Unload drops the grid and destroys the outline
 * texture.
 */
using System;
using Rapid;
using Rapid.Collections;
using UnityEngine;
using Rapid.Unity;

namespace ZalteVio
{
	[Serializable]
	public class PaintFillSet
	{
		private const string RootPath = "paintings/";

		public IGrid2<Color32> FloodFillReference
		{
			get; private set;
		}

		public Texture2D TopLayer
		{
			get; private set;
		}

		public string ResourcePath;
		public bool UseColorMap = true;

		public void Load()
		{
			if (UseColorMap)
			{
				// The 2×2 size is only a starting size, because LoadImage resizes the texture to
				// the decoded image.
				Texture2D data = new Texture2D(2, 2, TextureFormat.RGBA32, false, true);
				data.filterMode = FilterMode.Point;
				data.wrapMode = TextureWrapMode.Clamp;

				TextAsset dataRaw = Resources.Load(RootPath + ResourcePath + "_color", ResourcePackage.TextAssetType) as TextAsset;

				data.LoadImage(dataRaw.bytes);
				FloodFillReference = data.ToMap();
				
				UnityEngine.Object.Destroy(data);
				Resources.UnloadAsset(dataRaw);
			}

			TopLayer = new Texture2D(2, 2, TextureFormat.RGBA32, false, true);
			TopLayer.filterMode = FilterMode.Bilinear;
			TopLayer.wrapMode = TextureWrapMode.Clamp;

			TextAsset topRawData = Resources.Load(RootPath + ResourcePath + "_outline", ResourcePackage.TextAssetType) as TextAsset;
			TopLayer.LoadImage(topRawData.bytes);
			Resources.UnloadAsset(topRawData);

			if (!UseColorMap)
				FloodFillReference = TopLayer.ToMap();
		}

		public void Unload()
		{
			FloodFillReference = null;
			if (TopLayer != null)
				UnityEngine.Object.Destroy(TopLayer);
			TopLayer = null;
		}
	}
}
