/*
 * Serializable container that groups a package's assets into typed arrays hidden from the
 * inspector, plus a runtime link to the ResourcePackage that loaded it.
 */
using System;
using UnityEngine;
using Rapid.Collections;
using Rapid.Unity;
using Rapid;
using Rapid.Xml;
using Rapid.IO;
using Rapid.Sprites;

namespace Rapid.Unity
{
	[System.Serializable]
	public class ResourcePackageAsset : ScriptableObject
	{
		[HideInInspector, SerializeField]       public UnityEngine.Object[] Objects;               // all other things
		[SerializeField, HideInInspector]       public ScriptableObject[] ScriptableObjects;
		[HideInInspector, SerializeField]       public AnimationClip[] Animations;
		[SerializeField, HideInInspector]       public AudioClip[] AudioClips;
		[HideInInspector, SerializeField]       public Texture2D[] Texture2Ds;                // all textures
		[SerializeField, HideInInspector]       public Texture3D[] Texture3Ds;                // all textures
		[HideInInspector, SerializeField]       public Mesh[] Meshes;
		[SerializeField, HideInInspector]       public Material[] Materials;
		[SerializeField, HideInInspector]       public Font[] Fonts;
        [SerializeField, HideInInspector]       public TextAsset[] TextAssets;
		[HideInInspector, SerializeField]       public TextAsset[] BinaryAssets;
		[SerializeField, HideInInspector]       public PhysicMaterialExtended[] PhysicMaterials;

		[HideInInspector, SerializeField]       public GameObject[] Effects;
		[HideInInspector, SerializeField]		public AudioEffectCollection[] AudioEffects;
		[HideInInspector, SerializeField]       public Pool[] Pools;

		[HideInInspector, SerializeField]       public SpriteAtlasAsset[] SpriteAtlases;
		[SerializeField, HideInInspector]       public MultiEffectCollectionAsset[] MultiEffectCollections;
		
		/// <summary>
		/// Creates an in-memory instance with the given name; nothing here saves it as an asset.
		/// </summary>
		public static ResourcePackageAsset Create(string name) {
			ResourcePackageAsset asset = ScriptableObject.CreateInstance<ResourcePackageAsset>();
			asset.name = name;
			return asset;
		}

		/// <summary>
		/// Private and without SerializeField, so Unity does not serialize it; it is only filled at
		/// runtime.
		/// </summary>
		ResourcePackage _packageHandle = null;

		[HideInInspector, SerializeIgnore]
		public ResourcePackage PackageHandle
		{
			get { return _packageHandle; }
			set { _packageHandle = value; }
		}

		/// <summary>
		/// Stores the loading package so the asset can reach it later through PackageHandle.
		/// </summary>
		public void Loaded(ResourcePackage pkgHandle) {
			PackageHandle = pkgHandle;
		}
	}
}
