using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Rapid;
using Rapid.IO;
using Rapid.Collections;
using Rapid.Sprites;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Rapid.Unity
{
	/// <summary>
	/// Named package of typed resource collections that can be serialized, merged and disposed.
	/// </summary>
	public interface IResourcePackage : IBinarySerializable, IDisposable
	{
		string PackageName {get;set;}
		string PackageSource {get;}
		/// <summary>
		/// Locked is settable.
		/// </summary>
		bool Locked {get;set;}
		
		/// <summary>
		/// Each resource kind has two properties: a typed collection and an untyped one.
		/// </summary>
		IResourceCollection<Object> IObjects {get;set;}
		IResourceCollection IIObjects {get;}
		IResourceCollection<ScriptableObject> IScriptableObjects {get;set;}
		IResourceCollection IIScriptableObjects {get;}
		
		IResourceCollection<Texture2D> ITextures2D {get;set;}
		IResourceCollection IITextures2D {get;}
		IResourceCollection<Texture3D> ITextures3D {get;set;}
		IResourceCollection IITextures3D {get;}
		IResourceCollection<Cubemap> ICubemaps {get;set;}
		IResourceCollection IICubemaps {get;}
		IResourceCollection<Material> IMaterials {get;set;}
		IResourceCollection IIMaterials {get;}
		IResourceCollection<Mesh> IMeshes {get;set;}
		IResourceCollection IIMeshes {get;}
		
		IResourceCollection<AnimationClip> IAnimationClips {get;set;}
		IResourceCollection IIAnimationClips {get;}
		
		IResourceCollection<AudioClip> IAudioClips {get;set;}
		IResourceCollection IIAudioClips {get;}
		
		IResourceCollection<Font> IFonts {get;set;}
		IResourceCollection IIFonts {get;}
		
		IResourceCollection<TextResource> ITexts {get;set;}
		IResourceCollection IITexts {get;}
		
		IResourceCollection<BinaryResource> IBinaries {get;set;}
		IResourceCollection IIBinaries {get;}
		
		IResourceCollection<IEffectSpawner> IEffects {get;set;}
		IResourceCollection IIEffects {get;}
		
		IResourceCollection<PhysicMaterialExtended> IPhysicMaterialsExtended {get;set;}
		IResourceCollection IIPhysicMaterialsExtended {get;}
		
		/// <summary>
		/// Pools and sprite atlases have getters only, so they cannot be replaced.
		/// </summary>
		IResourceCollection<Pool> IPools {get;}
		IResourceCollection IIPools {get;}
		
		IResourceCollection<SpriteAtlasAsset> ISpriteAtlases {get;}
		IResourceCollection IISpriteAtlases {get;}
		
		/// <summary>
		/// Collections are numbered from 0 up to CollectionCount; the index overloads below use
		/// those numbers.
		/// </summary>
		int CollectionCount {get;}
		
		IResourceCollection GetCollection(int index);
		IResourceCollection FindCollectionWithResource(string resourceId);
		
		/// <summary>
		/// Counts only the collections that are not empty.
		/// </summary>
		int CountNonEmptyCollections();
		
		
		/// <summary>
		///  Attempts to find the requested resource within all collections, skipping empty ones
		/// </summary>
		/// <returns>The non empty resource and sets reference to the containing collection</returns>
		/// <param name="id">resource to find</param>
		/// <param name="collection">set reference to the containing collection</param>
		object FindResourceAndCollection(string id, out IResourceCollection collection);
		
		/// <summary>
		/// Attempts to find the non-empty resource contained within a collection at startindex and beyond
		/// </summary>
		/// <returns>The non empty resource</returns>
		/// <param name="id">resource to find</param>
		/// <param name="startIndex">collection index to start from</param>
		/// <param name="collection">set reference to the containing collection</param>
		object FindResourceAndCollection(string id, int startIndex, out IResourceCollection collection);
		
		
		/// <summary>
		/// Attempts to find one of the resources stored in any collection, which is non null.
		/// </summary>
		/// <returns>The non empty resource</returns>
		/// <param name="id">resource to find</param>
		object FindResource(string id);
		
		
		/// <summary>
		/// Attempts to find one of the resources stored in any collection at startindex and beyond, which is non null.
		/// </summary>
		/// <returns>The non empty resource</returns>
		/// <param name="id">resource to find</param>
		object FindResource(string id, int startIndex);
		
		/// <summary>
		/// Attempts to find one of the resources stored within the collections
		/// </summary>
		/// <returns>Returns null if not found</returns>
		object TryFindResource(string id);
		
		/// <summary>
		/// Attempts to find one of the resources stored within the collections
		/// </summary>
		/// <returns>Returns false if not found</returns>
		bool TryFindResource(string id, out object resource, out IResourceCollection collection);
		
		/// <summary>
		/// inserts a new resource into the apropriate collection
		/// </summary>
		/// <param name="item"></param>
		void AddObject(Object item);
		
		/// <summary>
		/// inserts new resources into the apropriate collection
		/// </summary>
		/// <param name="list">the resources to insert</param>
		void AddObjects(ICollection<Object> list);
		
		void AddScriptableObject(ScriptableObject item);
		void AddScriptableObjects(ICollection<ScriptableObject> list);
		
		void AddAnimationClip(AnimationClip item);
		void AddAnimationClips(ICollection<AnimationClip> clips);
		
		void AddAudioClip(AudioClip item);
		void AddAudioClips(ICollection<AudioClip> audioClips);
		
		/// <summary>
		/// This kind comes only in a batch form; there is no single-item adder beside it.
		/// </summary>
		void AddTextures2D(ICollection<Texture2D> texes);
		
		void AddTexture3D(Texture3D item);
		void AddTextures3D(ICollection<Texture3D> texes);
		
		/// <summary>
		/// Despite the plural name, this overload takes a single material.
		/// </summary>
		void AddMaterials(Material item);
		void AddMaterials(ICollection<Material> materials);
		
		void AddPhysicMaterial(PhysicMaterialExtended item);
		void AddPhysicMaterials(ICollection<PhysicMaterialExtended> materials);
		
		void AddMesh(Mesh item);
		void AddMeshes(ICollection<Mesh> meshes);
		
		void AddFont(Font item);
		void AddFonts(ICollection<Font> fonts);
		
		void AddSpriteAtlases(ICollection<SpriteAtlasAsset> atlases);
		void AddSpriteAtlas(SpriteAtlasAsset atlas);
		
		void AddPool(Pool pool);
		void AddPools(ICollection<Pool> pools);
		
		void AddEffect(IEffectSpawner effect);
		/// <summary>
		/// Effects, effect prefabs and audio effects take an IList; the other batch adders take an
		/// ICollection.
		/// </summary>
		void AddEffects(IList<IEffectSpawner> effects);
		
		/// <summary>
		/// Effect prefabs are added as GameObjects.
		/// </summary>
		void AddEffectPrefab(GameObject effectPrefab);
		void AddEffectPrefabs(IList<GameObject> effectPrefabs);
		
		void AddAudioEffect(AudioEffectCollection audioEffect);
		void AddAudioEffects(IList<AudioEffectCollection> audioEffects);
		
		/// <summary>
		/// A package can be merged from another package or from a package asset.
		/// </summary>
		void Merge(IResourcePackage package);
		void Merge(ResourcePackageAsset package);
		/// <summary>
		/// Takes the package asset as its argument.
		/// </summary>
		void PostMerge(ResourcePackageAsset package);
		
		/// <summary>
		/// Sprites and pools each have their own load step.
		/// </summary>
		void LoadSprites();
		/// <summary>
		/// Callers choose whether loading pools logs debug messages and whether it throws
		/// exceptions.
		/// </summary>
		void LoadPools(bool debugMessages, bool throwExceptions);
		
		/// <summary>
		/// Reference loading pairs with UnloadReferences.
		/// </summary>
		void LoadReferences();
		void UnloadReferences();
		
		// Serialization
		
		byte[] SerializeBytes(int preallocNumMegabytes = 512);
		/// <summary>
		/// The binary layout is a header followed by one block per collection index.
		/// </summary>
		void WriteHeaderBytes(BinaryWriter writer);
		void WriteCollectionBytes(BinaryWriter writer, int collectionIndex);
		
		/// <summary>
		/// Reads the header and returns an int.
		/// </summary>
		int ReadHeaderBytes(BinaryReader reader);
		void ReadCollectionBytes(BinaryReader reader, int collectionIndex);
		/// <summary>
		/// This overload also takes a count.
		/// </summary>
		void ReadCollectionBytes(BinaryReader reader, int collectionIndex, int count);
	}
}
