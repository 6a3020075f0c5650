/*
 * Serialized asset that holds a hidden array of sprite atlas assets.
 */
using System;
using UnityEngine;
using Rapid;
using Rapid.Xml;
using Rapid.IO;
using Rapid.Unity;

namespace Rapid.Sprites
{
	[System.Serializable]
	public class SpriteSheetAsset : ScriptableObject
	{
		[SerializeField, HideInInspector]       public SpriteAtlasAsset[] Atlases;
	}
}
