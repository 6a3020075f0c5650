using System;
using System.Collections.Generic;
using UnityEngine;
using Rapid.Collections;
using Rapid.Sprites;

namespace Rapid.Unity
{
	/// <summary>
	/// Registry of resource packages; lookups search across all packages. Disposable.
	/// </summary>
	public interface IResourceDatabase : IDisposable
	{
		/// <summary>
		/// Packages are kept in a list, so their order is the order they were added.
		/// </summary>
		List<IResourcePackage> IPackages {get;}
		
		void AddPackageAsset(ResourcePackageAsset pkg);
		void AddPackageAssets(IList<ResourcePackageAsset> pkgs);
		void AddPackage(IResourcePackage pkg);
		void AddPackages(IList<IResourcePackage> pkgs);
		IResourcePackage FindPackage(string name);
		/// <summary>
		/// Finds a package by path rather than by its name.
		/// </summary>
		IResourcePackage SearchPackageInPath(string path);
		
		/// <summary>
		/// Deleting by id and by object reference both return whether something was removed.
		/// </summary>
		bool DeleteResource(string id);
		bool DeleteResource(object resource);
		/// <summary>
		/// Finds the collection holding a resource; the resource type is given as a string.
		/// </summary>
		IResourceCollection FindCollectionOfResource(object resource, string resourceType);
		
		/// <summary>
		/// tries to find a collection containing the request resource,
		/// and if found returns that collection's stored mathching resource
		/// </summary>
		/// <param name="id">Identifier.</param>
		object TryFindResource(string id);
		
		/// <summary>
		/// tries to find a collection containing the request resource of given type and id',
		/// and if found returns that collection's stored mathching resource
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="resourceType">Resource type</param>
		object TryFindResource(string id, string resourceType);
		
		/// <summary>
		/// Resolves a resource from a path string.
		/// </summary>
		object SearchResourcePath(string path);
		
		TextResource TryFindText(string id);
		BinaryResource TryFindBinary(string id);
		
		/// <summary>
		/// The typed TryFind methods cover each Unity asset kind a package can store.
		/// </summary>
		UnityEngine.Object TryFindObject(string id);
		ScriptableObject TryScriptableObject(string id);
		Material TryFindMaterial(string id);
		Texture2D TryFindTexture2D(string id);
		Texture3D TryFindTexture3D(string id);
		Cubemap TryFindCubemap(string id);
		AnimationClip TryFindAnimationClip(string id);
		AudioClip TryFindAudioClip(string id);
		Mesh TryFindMesh(string id);
		Font TryFindFont(string id);
		/// <summary>
		/// Physic materials are stored as PhysicMaterialExtended rather than Unity's own type.
		/// </summary>
		PhysicMaterialExtended TryFindPhysicMaterial(string id);
		
		/// <summary>
		/// Pools and effect spawners are looked up by id like any other asset.
		/// </summary>
		Pool TryFindPool(string id);
		IEffectSpawner TryFindEffect(string id);
		
		/// <summary>
		/// Audio effects are returned as a collection.
		/// </summary>
		AudioEffectCollection TryFindAudioEffect(string id);
		
		SpriteAtlasAsset TryFindSpriteAtlas(string id);
		
		/// <summary>
		/// The reverse lookups return the package holding the given clip or texture.
		/// </summary>
		IResourcePackage ContainsAudioClip(AudioClip clip);
		IResourcePackage ContainsTexture2D(Texture2D tex);
	}
}
