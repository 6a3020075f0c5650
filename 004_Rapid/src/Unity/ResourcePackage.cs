/*
 * Holds a named package of shared assets in sixteen typed collections plus optional custom ones,
 * and moves them between runtime objects, editor package assets and a binary stream. Every
 * built-in collection is addressed by a fixed integer index. GetCollection creates a missing
 * built-in collection on first access, so counting and searching across indices fills in all
 * sixteen. Merge copies content in from another package or a ResourcePackageAsset, and PostMerge
 * then adds effect prefabs and loads pools. WriteBytes emits a header followed by one block per
 * non-empty built-in collection. ReadBytes loops over that many blocks and dispatches on the index
 * that starts each one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using Rapid.Collections;
using Rapid.IO;
using Rapid.Sprites;

namespace Rapid.Unity
{
	/// <summary>
	/// Resource collection. Contains shared resources, such as Materials, Meshes, Animations, Audio and Textures.
	/// </summary>
	public class ResourcePackage : IResourcePackage, IBinarySerializable, IDisposable
	{
		#region Statics

		public const char Separator = '/';

		/// <summary>
		/// These indices name the built-in collections. GetCollection switches on them, each binary
		/// block begins with one, and GetTypeIndex and GuessResourceType return them. Indices from
		/// BuiltInCollectionCount (16) upward address CustomCollections. A new built-in kind
		/// therefore has to change this boundary and every switch that lists these values together.
		/// </summary>
		public const int ObjectCollectionIndex = 0;
		public const int ScriptableObjectCollectionIndex = 1;
		public const int AnimationClipCollectionIndex = 2;
		public const int AudioClipCollectionIndex = 3;
		public const int Texture2DCollectionIndex = 4;
		public const int Texture3DCollectionIndex = 5;
		public const int CubemapCollectionIndex = 6;
		public const int MeshCollectionIndex = 7;
		public const int MaterialCollectionIndex = 8;
		public const int FontCollectionIndex = 9;
		public const int TextResourceCollectionIndex = 10;
		public const int BinaryResourceCollectionIndex = 11;
		public const int PhysicMaterialExtendedCollectionIndex = 12;
		public const int PoolCollectionIndex = 13;
		public const int SpriteAtlasCollectionIndex = 14;
		public const int EffectCollectionIndex = 15;
		public const int BuiltInCollectionCount = 16;

		/// <summary>
		/// Type handles returned by GetUnityResourceType and GetRapidResourceType. EffectType is
		/// also the interface that CreateEffectFromType requires of a type it resolves by name.
		/// </summary>
		public static Type ObjectType = typeof(UnityEngine.Object);
		public static Type ScriptableObjectType = typeof(ScriptableObject);
		public static Type Texture2DType = typeof(Texture2D);
		public static Type Texture3DType = typeof(Texture3D);
		public static Type CubemapType = typeof(Cubemap);
		public static Type MaterialType = typeof(Material);
		public static Type PhysicMaterialType = typeof(PhysicMaterial);
		public static Type ShaderType = typeof(Shader);
		public static Type MeshType = typeof(Mesh);
		public static Type AnimationClipType = typeof(AnimationClip);
		public static Type AudioClipType = typeof(AudioClip);
		public static Type FontType = typeof(Font);
		public static Type TextAssetType = typeof(TextAsset);
		public static Type TextResourceType = typeof(TextResource);
		public static Type BinaryResourceType = typeof(BinaryResource);
		public static Type SpriteAtlasAssetType = typeof(SpriteAtlasAsset);
		public static Type SpriteDataType = typeof(SpriteType);
		public static Type PhysicMaterialExtendedType = typeof(PhysicMaterialExtended);
		public static Type EffectType = typeof(IEffectSpawner);
		public static Type AudioEffectCollectionType = typeof(AudioEffectCollection);
		public static Type PoolType = typeof(Pool);

		/// <summary>
		/// Resolves a lowercase-insensitive name through StringTools.EqualsAnyCase to a UnityEngine
		/// type. It returns null for anything unlisted, including the Rapid names, which lets
		/// GetResourceType fall through. "shader", "physicmaterial" and "textasset" resolve here
		/// even though no collection index exists for them.
		/// </summary>
		public static Type GetUnityResourceType(string typeName)
		{
			if (StringTools.EqualsAnyCase(typeName, "object")) return ObjectType;
			else if (StringTools.EqualsAnyCase(typeName, "scriptableobject")) return ScriptableObjectType;
			else if (StringTools.EqualsAnyCase(typeName, "animationclip")) return AnimationClipType;
			else if (StringTools.EqualsAnyCase(typeName, "audioclip")) return AudioClipType;
			else if (StringTools.EqualsAnyCase(typeName, "texture2d")) return Texture2DType;
			else if (StringTools.EqualsAnyCase(typeName, "texture3d")) return Texture3DType;
			else if (StringTools.EqualsAnyCase(typeName, "cubemap")) return CubemapType;
			else if (StringTools.EqualsAnyCase(typeName, "mesh")) return MeshType;
			else if (StringTools.EqualsAnyCase(typeName, "material")) return MaterialType;
			else if (StringTools.EqualsAnyCase(typeName, "shader")) return ShaderType;
			else if (StringTools.EqualsAnyCase(typeName, "physicmaterial")) return PhysicMaterialType;
			else if (StringTools.EqualsAnyCase(typeName, "font")) return FontType;
			else if (StringTools.EqualsAnyCase(typeName, "textasset")) return TextAssetType;
			else return null;
		}

		/// <summary>
		/// Same lookup for Rapid's own resource types. "effect" yields the IEffectSpawner interface
		/// type rather than a concrete class, and "spritetype" yields SpriteType.
		/// </summary>
		public static Type GetRapidResourceType(string typeName)
		{
			if (StringTools.EqualsAnyCase(typeName, "physicmaterialextended")) return PhysicMaterialExtendedType;
			else if (StringTools.EqualsAnyCase(typeName, "pool")) return PoolType;
			else if (StringTools.EqualsAnyCase(typeName, "effect")) return EffectType;
			else if (StringTools.EqualsAnyCase(typeName, "audioeffectcollection")) return AudioEffectCollectionType;
			else if (StringTools.EqualsAnyCase(typeName, "spriteatlas")) return SpriteAtlasAssetType;
			else if (StringTools.EqualsAnyCase(typeName, "spritetype")) return SpriteDataType;
			else return null;
		}

		/// <summary>
		/// The Unity table is tried first, so a name present in both tables would resolve to the
		/// Unity type. The result is null when neither table knows the name.
		/// </summary>
		public static Type GetResourceType(string typeName) 
		{
			return GetUnityResourceType(typeName) ?? GetRapidResourceType(typeName);
		}
		
		/// <summary>
		/// Maps a type name to its built-in collection index, or -1 for an unknown name. "string"
		/// and "byte[]" are accepted as aliases, so "Byte[]" gives 11 just like "binaryresource".
		/// Names such as "shader" that have a Type but no collection give -1.
		/// </summary>
		public static int GetTypeIndex(string typeName)
		{
			if (StringTools.EqualsAnyCase(typeName, "object")) return ObjectCollectionIndex;
			else if (StringTools.EqualsAnyCase(typeName, "scriptableobject")) return ScriptableObjectCollectionIndex;
			else if (StringTools.EqualsAnyCase(typeName, "animationclip")) return AnimationClipCollectionIndex;
			else if (StringTools.EqualsAnyCase(typeName, "audioclip")) return AudioClipCollectionIndex;
			else if (StringTools.EqualsAnyCase(typeName, "texture2d")) return Texture2DCollectionIndex;
			else if (StringTools.EqualsAnyCase(typeName, "texture3d")) return Texture3DCollectionIndex;
			else if (StringTools.EqualsAnyCase(typeName, "cubemap")) return CubemapCollectionIndex;
			else if (StringTools.EqualsAnyCase(typeName, "mesh")) return MeshCollectionIndex;
			else if (StringTools.EqualsAnyCase(typeName, "material")) return MaterialCollectionIndex;
			else if (StringTools.EqualsAnyCase(typeName, "font")) return FontCollectionIndex;
			else if (StringTools.EqualsAnyCase(typeName, "textresource") || StringTools.EqualsAnyCase(typeName, "string")) return TextResourceCollectionIndex;
			else if (StringTools.EqualsAnyCase(typeName, "binaryresource") || StringTools.EqualsAnyCase(typeName, "byte[]")) return BinaryResourceCollectionIndex;
			else if (StringTools.EqualsAnyCase(typeName, "physicmaterialextended")) return PhysicMaterialExtendedCollectionIndex;
			else if (StringTools.EqualsAnyCase(typeName, "pool")) return PoolCollectionIndex;
			else if (StringTools.EqualsAnyCase(typeName, "spriteatlas")) return SpriteAtlasCollectionIndex;
			else if (StringTools.EqualsAnyCase(typeName, "effect")) return EffectCollectionIndex;
			else return -1;
		}

		/// <summary>
		/// The checks run in order and the first hit wins, so an object that fits several types
		/// lands in the earliest one. An AudioEffectCollection is an IEffectSpawner and returns 15
		/// before the ScriptableObject test is reached. A SpriteAtlasAsset likewise returns 14. The
		/// `as` tests for Unity types use Unity's overloaded null comparison, so a destroyed Unity
		/// object fails every test and yields -1, as do null and plain .NET objects.
		/// </summary>
		public static int GuessResourceType(object obj) {

			if (obj as IEffectSpawner != null) return EffectCollectionIndex;
			else if (obj as Pool != null) return PoolCollectionIndex;
			else if (obj as SpriteAtlasAsset != null) return SpriteAtlasCollectionIndex;
			else if (obj as PhysicMaterialExtended != null) return PhysicMaterialExtendedCollectionIndex;
			else if (obj is BinaryResource || obj is byte[]) return BinaryResourceCollectionIndex;
			else if (obj is TextResource || obj as string != null) return TextResourceCollectionIndex;
			else if (obj as Material != null) return MaterialCollectionIndex;
			else if (obj as Mesh != null) return MeshCollectionIndex;
			else if (obj as Cubemap != null) return CubemapCollectionIndex;
			else if (obj as Texture3D != null) return Texture3DCollectionIndex;
			else if (obj as Texture2D != null) return Texture2DCollectionIndex;
			else if (obj as AudioClip != null) return AudioClipCollectionIndex;
			else if (obj as AnimationClip != null) return AnimationClipCollectionIndex;
			else if (obj as Font != null) return FontCollectionIndex;
			else if (obj as ScriptableObject != null) return ScriptableObjectCollectionIndex;
			else if (obj as UnityEngine.Object != null) return ObjectCollectionIndex;

			else return -1;
		}

		/// <summary>
		/// Returns the short label for a built-in index. Text and binary collections are labelled
		/// "text" and "binary". Any other value gives "invalid" when negative, for example -1, and
		/// "custom" otherwise, for example 20.
		/// </summary>
		public static string GetCollectionTypeNameBuiltIn(int collectionIndex) 
		{
			switch (collectionIndex)
			{
				case AnimationClipCollectionIndex: return "animationclip"; 
				case AudioClipCollectionIndex: return "audioclip";
				case Texture2DCollectionIndex: return "texture2d";
				case Texture3DCollectionIndex: return "texture3d";
				case CubemapCollectionIndex: return "cubemap";
				case MaterialCollectionIndex: return "material";
				case MeshCollectionIndex: return "mesh";
				case FontCollectionIndex: return "font";
				case ObjectCollectionIndex:	return "object";
				case ScriptableObjectCollectionIndex: return "scriptableobject";
				case TextResourceCollectionIndex: return "text";
				case BinaryResourceCollectionIndex: return "binary";
				case PhysicMaterialExtendedCollectionIndex: return "physicmaterialextended";
				case SpriteAtlasCollectionIndex: return "spriteatlas";
				case PoolCollectionIndex: return "pool";
				case EffectCollectionIndex: return "effect";
				default: return collectionIndex < 0 ? "invalid" : "custom";
			}
		}

		#endregion

		/// <summary>
		/// Written first by WriteHeaderBytes. ReadHeaderBytes and ReadBytes parse the rest of the
		/// stream only when they read back this value, 1.
		/// </summary>
		const int BinVersion = 1;

		/// <summary>
		/// Extra collections addressed by GetCollection at index minus BuiltInCollectionCount, so
		/// index 17 is CustomCollections[1]. Null means there are none, and CollectionCount then
		/// stays at 16.
		/// </summary>
		public List<IResourceCollection> CustomCollections;

		#region Properties

		public string PackageName { get; set; }
		/// <summary>
		/// Both constructors set this to null, and the setter is protected, so only derived classes
		/// can assign a source.
		/// </summary>
		public string PackageSource { get; protected set; }
		
		/// <summary>
		/// If package is locked, it cannot be removed from the PackageCollection. Use it for core packages that should be always loaded. 
		/// For example UI package is locked, sound FX is locked.
		/// </summary>
		public bool Locked { get; set; }

		public Dictionary<string, byte[]> MetaData { get; set; }

		#endregion

		#region Collections

		/// <summary>
		/// Each I-accessor returns the concrete collection. Each setter casts the value to
		/// ResourceCollection&lt;T&gt;, so assigning any other IResourceCollection&lt;T&gt;
		/// implementation throws InvalidCastException, while null clears the collection. The
		/// II-accessors expose the same object through the non-generic interface.
		/// </summary>
		public IResourceCollection<UnityEngine.Object> IObjects 
		{
			get { return Objects; }
			set { Objects = (ResourceCollection<UnityEngine.Object>)value; } 
		}
		public IResourceCollection IIObjects { get { return Objects; } }
		
		public IResourceCollection<ScriptableObject> IScriptableObjects
		{
			get { return ScriptableObjects; }
			set { ScriptableObjects = (ResourceCollection<ScriptableObject>)value; } 
		}
		public IResourceCollection IIScriptableObjects { get { return ScriptableObjects; } }

		public IResourceCollection<Texture2D> ITextures2D
		{
			get { return Textures2D; }
			set { Textures2D = (ResourceCollection<Texture2D>)value; } 
		}
		public IResourceCollection IITextures2D { get { return Textures2D; } }

		public IResourceCollection<Texture3D> ITextures3D
		{
			get { return Textures3D; }
			set { Textures3D = (ResourceCollection<Texture3D>)value; } 
		}
		public IResourceCollection IITextures3D { get { return Textures3D; } }

		public IResourceCollection<Cubemap> ICubemaps
		{
			get { return Cubemaps; }
			set { Cubemaps = (ResourceCollection<Cubemap>)value; } 
		}
		public IResourceCollection IICubemaps { get { return Cubemaps; } }

		public IResourceCollection<Material> IMaterials
		{
			get { return Materials; }
			set { Materials = (ResourceCollection<Material>)value; } 
		}
		public IResourceCollection IIMaterials { get { return Materials; } }

		public IResourceCollection<Mesh> IMeshes
		{
			get { return Meshes; }
			set { Meshes = (ResourceCollection<Mesh>)value; } 
		}
		public IResourceCollection IIMeshes { get { return Meshes; } }

		public IResourceCollection<AnimationClip> IAnimationClips
		{
			get { return AnimationClips; }
			set { AnimationClips = (ResourceCollection<AnimationClip>)value; } 
		}
		public IResourceCollection IIAnimationClips { get { return AnimationClips; } }

		public IResourceCollection<AudioClip> IAudioClips
		{
			get { return AudioClips; }
			set { AudioClips = (ResourceCollection<AudioClip>)value; } 
		}
		public IResourceCollection IIAudioClips { get { return AudioClips; } }

		public IResourceCollection<Font> IFonts
		{
			get { return Fonts; }
			set { Fonts = (ResourceCollection<Font>)value; } 
		}
		public IResourceCollection IIFonts { get { return Fonts; } }

		/// <summary>
		/// Each collection stays null until InitializeDeadCollections, GetCollection, an Add
		/// method, a Merge or a Read method creates it. Code that reads these properties directly
		/// must handle null.
		/// </summary>
		public ResourceCollection<UnityEngine.Object> Objects { get; set; } 
		public ResourceCollection<ScriptableObject> ScriptableObjects { get; set; }
		public ResourceCollection<Texture2D> Textures2D { get; set; }
		public ResourceCollection<Texture3D> Textures3D { get; set; }
		public ResourceCollection<Cubemap> Cubemaps { get; set; }
		public ResourceCollection<Material> Materials { get; set; } 
		public ResourceCollection<Mesh> Meshes { get; set; } 
		public ResourceCollection<AnimationClip> AnimationClips { get; set; } 
		public ResourceCollection<AudioClip> AudioClips { get; set; } 
		public ResourceCollection<Font> Fonts { get; set; }


		public IResourceCollection<TextResource> ITexts
		{
			get { return Texts; }
			set { Texts = (ResourceCollection<TextResource>)value; } 
		}
		public IResourceCollection IITexts { get { return Texts; } }


		public IResourceCollection<BinaryResource> IBinaries
		{
			get { return Binaries; }
			set { Binaries = (ResourceCollection<BinaryResource>)value; } 
		}
		public IResourceCollection IIBinaries { get { return Binaries; } }


		public IResourceCollection<PhysicMaterialExtended> IPhysicMaterialsExtended
		{
			get { return PhysicMaterialsExtended; }
			set { PhysicMaterialsExtended = (ResourceCollection<PhysicMaterialExtended>)value; } 
		}
		public IResourceCollection IIPhysicMaterialsExtended { get { return PhysicMaterialsExtended; } }


		public IResourceCollection<Pool> IPools
		{
			get { return Pools; }
			set { Pools = (ResourceCollection<Pool>)value; } 
		}
		public IResourceCollection IIPools { get { return Pools; } }


		public IResourceCollection<IEffectSpawner> IEffects
		{
			get { return Effects; }
			set { Effects = (ResourceCollection<IEffectSpawner>)value; } 
		}
		public IResourceCollection IIEffects { get { return Effects; } }
		
		public ResourceCollection<TextResource> Texts { get; set; }
		public ResourceCollection<BinaryResource> Binaries { get; set; }
		public ResourceCollection<PhysicMaterialExtended> PhysicMaterialsExtended { get; set; }
		public ResourceCollection<Pool> Pools { get; set; }
		public ResourceCollection<IEffectSpawner> Effects { get; set; }

		/// <summary>
		/// Unlike the other collections, the interface views here have no setter, so callers can
		/// replace sprite atlases only through the concrete property.
		/// </summary>
		public ResourceCollection<SpriteAtlasAsset> SpriteAtlases { get; set; }
		public IResourceCollection<SpriteAtlasAsset> ISpriteAtlases { get { return SpriteAtlases; } }
		public IResourceCollection IISpriteAtlases { get { return SpriteAtlases; } }
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="ResourcePackage"/> class.
		/// </summary>
		public ResourcePackage()
		{
			// "unnamed" appears in duplicate and null-collection warnings, and WriteHeaderBytes
			// writes it as the package name.
			PackageName = "unnamed";
			PackageSource = null;
			Locked = false;
		}

		public ResourcePackage(string name)
		{
			PackageName = name;
			PackageSource = null;
			Locked = false;
		}

		/// <summary>
		/// Creates only the collections that are still null and were given a positive count, using
		/// that count as the initial capacity. Existing collections are left untouched even if they
		/// are smaller, and the zero defaults mean any argument left out creates nothing. Merge
		/// relies on this to pre-create the collections it fills with AddRange.
		/// </summary>
		public void InitializeDeadCollections(
					  int objects = 0,
		              int materials = 0,
		              int meshes = 0,
		              int animationClips = 0,
		              int audioClips = 0,
		              int physicssMaterials = 0,
		              int fonts = 0,
		              int textures2d = 0,
		              int textures3d = 0,
		              int cubemaps = 0,
		              int scriptableObjects = 0,
		              int texts = 0,
		              int binaries = 0,
		              int spriteAtlases = 0, 
		              int pools = 0,
		              int effects = 0)
		{
			// The string passed first is the collection's display name. The third argument chooses
			// how ids are looked up. Unity asset kinds use UnityResourceIdLookup.
			if (AnimationClips == null && animationClips > 0) AnimationClips = new ResourceCollection<AnimationClip>("Animation clips", animationClips, new UnityResourceIdLookup<AnimationClip>());
			if (AudioClips == null && audioClips > 0) AudioClips = new ResourceCollection<AudioClip>("Audio clips", audioClips, new UnityResourceIdLookup<AudioClip>());
			if (Textures2D == null && textures2d > 0) Textures2D = new ResourceCollection<Texture2D>("Textures", textures2d, new UnityResourceIdLookup<Texture2D>());
			if (Textures3D == null && textures3d > 0) Textures3D = new ResourceCollection<Texture3D>("3D Textures", textures3d, new UnityResourceIdLookup<Texture3D>());
			if (Cubemaps == null && cubemaps > 0) Cubemaps = new ResourceCollection<Cubemap>("Cubemaps", cubemaps, new UnityResourceIdLookup<Cubemap>());
			if (Materials == null && materials > 0) Materials = new ResourceCollection<Material>("Materials", materials, new UnityResourceIdLookup<Material>());
			if (Meshes == null && meshes > 0) Meshes = new ResourceCollection<Mesh>("Meshes", meshes, new UnityResourceIdLookup<Mesh>());
			if (Fonts == null && fonts > 0) Fonts = new ResourceCollection<Font>("Fonts", fonts, new UnityResourceIdLookup<Font>());
			if (Objects == null && objects > 0) Objects = new ResourceCollection<UnityEngine.Object>("Objects", objects, new UnityResourceIdLookup<UnityEngine.Object>());
			if (ScriptableObjects == null && scriptableObjects > 0) ScriptableObjects = new ResourceCollection<ScriptableObject>("Scriptable objects", scriptableObjects, new UnityResourceIdLookup<ScriptableObject>());

			// Text, binary, pool, effect and physic-material collections use
			// RapidResourceIdLookup, while sprite atlases use the Unity lookup like the asset
			// kinds above.
			if (Texts == null && texts > 0) Texts = new ResourceCollection<TextResource>("Texts", texts, new RapidResourceIdLookup<TextResource>());
			if (Binaries == null && binaries > 0) Binaries = new ResourceCollection<BinaryResource>("Binaries", binaries, new RapidResourceIdLookup<BinaryResource>());
			if (SpriteAtlases == null && spriteAtlases > 0) SpriteAtlases = new ResourceCollection<SpriteAtlasAsset>("Sprite Atlases", spriteAtlases, new UnityResourceIdLookup<SpriteAtlasAsset>());
			if (Pools == null && pools > 0) Pools = new ResourceCollection<Pool>("Pools", pools, new RapidResourceIdLookup<Pool>());
			if (Effects == null && effects > 0) Effects = new ResourceCollection<IEffectSpawner>("Effects", effects, new RapidResourceIdLookup<IEffectSpawner>());
			if (PhysicMaterialsExtended == null && physicssMaterials > 0) PhysicMaterialsExtended = new ResourceCollection<PhysicMaterialExtended>("Physic materials", physicssMaterials, new RapidResourceIdLookup<PhysicMaterialExtended>());
		}

		/// <summary>
		/// Disposal only shuts down the effects that are AudioEffectCollection instances. Other
		/// effects and all remaining collections are not released here.
		/// </summary>
		public void Dispose()
		{
			if (Effects != null)
			{
				for (int i = 0; i < Effects.Count; i++)
				{
					var effect = Effects[i];
					var audio = effect as AudioEffectCollection;
					if (audio != null)
						audio.ShutDown();
				}
			}
		}



		/// <summary>
		/// The built-in count of 16 plus one for each custom collection. Loops over
		/// 0..CollectionCount-1 therefore reach every custom collection through GetCollection.
		/// </summary>
		public int CollectionCount
		{
			get { return CustomCollections == null ? BuiltInCollectionCount : BuiltInCollectionCount + CustomCollections.Count; }
		}
		
		/// <summary>
		/// By known collection type index, returns its collection handle.
		/// By custom collection type index, return a subtracted by BuiltInCollectionCount accessor to CustomCollections
		/// </summary>
		public IResourceCollection GetCollection(int index)
		{
			// A built-in index always yields a collection, because a missing one is created on the
			// spot with capacity 8. Merely asking for it therefore leaves a new empty collection
			// on this package.
			switch (index)
			{
				case ObjectCollectionIndex: 
					if (Objects == null) Objects = new ResourceCollection<UnityEngine.Object>("Objects", 8, new UnityResourceIdLookup<UnityEngine.Object>());
					return Objects;
					
				case ScriptableObjectCollectionIndex: 
					if (ScriptableObjects == null) ScriptableObjects = new ResourceCollection<ScriptableObject>("Scriptable objects", 8, new UnityResourceIdLookup<ScriptableObject>());
					return ScriptableObjects;
					
				case AnimationClipCollectionIndex: 
					if (AnimationClips == null) AnimationClips = new ResourceCollection<AnimationClip>("Animation clips", 8, new UnityResourceIdLookup<AnimationClip>());
					return AnimationClips;

				case AudioClipCollectionIndex: 
					if (AudioClips == null) AudioClips = new ResourceCollection<AudioClip>("Audio clips", 8, new UnityResourceIdLookup<AudioClip>());
					return AudioClips;

				case Texture2DCollectionIndex: 
					if (Textures2D == null) Textures2D = new ResourceCollection<Texture2D>("Textures", 8, new UnityResourceIdLookup<Texture2D>());
					return Textures2D;

				case Texture3DCollectionIndex: 
					if (Textures3D == null) Textures3D = new ResourceCollection<Texture3D>("3D Textures", 8, new UnityResourceIdLookup<Texture3D>());
					return Textures3D;

				case CubemapCollectionIndex: 
					if (Cubemaps == null) Cubemaps = new ResourceCollection<Cubemap>("Cubemaps", 8, new UnityResourceIdLookup<Cubemap>());
					return Cubemaps;

				case MeshCollectionIndex: 
					if (Meshes == null) Meshes = new ResourceCollection<Mesh>("Meshes", 8, new UnityResourceIdLookup<Mesh>());
					return Meshes;

				case MaterialCollectionIndex: 
					if (Materials == null) Materials = new ResourceCollection<Material>("Materials", 8, new UnityResourceIdLookup<Material>());
					return Materials;

				case FontCollectionIndex: 
					if (Fonts == null) Fonts = new ResourceCollection<Font>("Fonts", 8, new UnityResourceIdLookup<Font>());
					return Fonts;

				case TextResourceCollectionIndex: 
					if (Texts == null) Texts = new ResourceCollection<TextResource>("Texts", 8, new RapidResourceIdLookup<TextResource>());
					return Texts;

				case BinaryResourceCollectionIndex: 
					if (Binaries == null) Binaries = new ResourceCollection<BinaryResource>("Binaries", 8, new RapidResourceIdLookup<BinaryResource>());
					return Binaries;

				case PhysicMaterialExtendedCollectionIndex: 
					if (PhysicMaterialsExtended == null) PhysicMaterialsExtended = new ResourceCollection<PhysicMaterialExtended>("Physic materials", 8, new RapidResourceIdLookup<PhysicMaterialExtended>());
					return PhysicMaterialsExtended;

				case PoolCollectionIndex: 
					if (Pools == null) Pools = new ResourceCollection<Pool>("Pools", 8, new RapidResourceIdLookup<Pool>());
					return Pools;

				case EffectCollectionIndex: 
					if (Effects == null) Effects = new ResourceCollection<IEffectSpawner>("Effects", 8, new RapidResourceIdLookup<IEffectSpawner>());
					return Effects;

				case SpriteAtlasCollectionIndex: 
					if (SpriteAtlases == null) SpriteAtlases = new ResourceCollection<SpriteAtlasAsset>("Sprite Atlases", 8, new UnityResourceIdLookup<SpriteAtlasAsset>());
					return SpriteAtlases;

				// Negative indices give null. So does any index of 16 or more when
				// CustomCollections is null. An index past the end of CustomCollections throws
				// ArgumentOutOfRangeException from the List indexer.
				default: return index >= BuiltInCollectionCount && CustomCollections != null ? CustomCollections[index - BuiltInCollectionCount] : null;
			}
		}

		/// <summary>
		/// Reports collection type name.
		/// </summary>
		public string GetCollectionTypeName(int index)
		{
			// GetCollection returns null for an invalid index or a null custom entry, and this
			// call then throws NullReferenceException.
			return GetCollection(index).ResourceTypeName;
		}

		/// <summary>
		/// Counts the collections whose ICount is above zero across built-in and custom indices.
		/// Because GetCollection is used, every missing built-in collection is created empty along
		/// the way. WriteHeaderBytes stores this number, and ReadBytes reads exactly that many
		/// blocks.
		/// </summary>
		public int CountNonEmptyCollections()
		{
			var counter = 0;
			var count = CollectionCount;
			for (int i = 0; i < count; i++)
			{
				var col = GetCollection(i);
				if (col != null && col.ICount > 0)
					counter++;
			}
			return counter;
		}


		/// <summary>
		/// Returns the first collection, in index order, whose TryFindResource finds the id.
		/// Built-in collections are searched before custom ones, starting with Objects at index 0.
		/// The result is null when nothing matches.
		/// </summary>
		public IResourceCollection FindCollectionWithResource(string resourceId)
		{
				var count = CollectionCount;
			for (int i = 0; i < count; i++)
			{
				var col = GetCollection(i);
				var res = col.TryFindResource(resourceId);
				if (res != null) 
				{
					return col;
				}
			}
			return null;
		}


		/// <summary>
		/// Searches collections from index 0 upward and stops at the first hit, returning the
		/// resource and its collection through the out parameter. Null entries, which can only come
		/// from CustomCollections, are skipped with a warning. On a miss the result and the out
		/// parameter are both null. Searching creates every missing built-in collection.
		/// </summary>
		public object FindResourceAndCollection(string id, out IResourceCollection collection)
		{
			collection = null;
			int count = CollectionCount;
			for (int i = 0; i < count; i++)
			{
				var col = GetCollection(i);
				if (col == null)
				{
					Debug.LogWarning("Null collection in resource package " + PackageName + ", " + GetCollectionTypeName(i) + ".");
					continue;
				}

				var res = col.TryFindResource(id);
				if (res != null) 
				{
					collection = col;
					return res;
				}
			}
			return null;
		}

		/// <summary>
		/// Same search beginning at startIndex. A caller can pass the index after an earlier hit to
		/// look for the same id in later collections, or 16 to search only custom collections.
		/// </summary>
		public object FindResourceAndCollection(string id, int startIndex, out IResourceCollection collection)
		{
			collection = null;
			int count = CollectionCount;
			for (int i = startIndex; i < count; i++)
			{
				var col = GetCollection(i);
				if (col == null)
				{
					Debug.LogWarning("Null collection in resource package " + PackageName + ".");
					continue;
				}

				var res = col.TryFindResource(id);
				if (res != null) 
				{
					collection = col;
					return res;
				}
			}
			return null;
		}

		/// <summary>
		/// Convenience wrapper that discards the collection reported by FindResourceAndCollection.
		/// </summary>
		public object FindResource(string id)
		{
			IResourceCollection c;
			return FindResourceAndCollection(id, out c);
		}

		public object FindResource(string id, int startIndex)
		{
			IResourceCollection c;
			return FindResourceAndCollection(id, startIndex, out c);
		}

		/// <summary>
		/// True exactly when a resource was found. On false, both out values are null.
		/// </summary>
		public bool TryFindResource(string id, out object resource, out IResourceCollection collection)
		{
			resource = FindResourceAndCollection(id, out collection);
			return resource != null;
		}

		public object TryFindResource(string id)
		{
			IResourceCollection c;
			return FindResourceAndCollection(id, out c);
		}

		/// <summary>
		/// The search stops at the first resource with this id whatever its type. If that resource
		/// is not a T, the cast gives null even when a later collection holds a T with the same id.
		/// </summary>
		public T TryFindResource<T>(string id) where T : class
		{
			IResourceCollection c;
			return FindResourceAndCollection(id, out c) as T;
		}


		/// <summary>
		/// Each target collection is filled only when the source collection exists and has items.
		/// Text, binary, cubemap and effect collections are added to directly, so those still
		/// missing here are created first.
		/// </summary>
		public void Merge(IResourcePackage package)
		{
			// The source counts serve only as starting capacities. A collection that already
			// exists here is kept and extended, so repeated merges accumulate entries.
			InitializeDeadCollections(texts: package.ITexts != null ? package.ITexts.Count : 0, binaries: package.IBinaries != null ? package.IBinaries.Count : 0,
				cubemaps: package.ICubemaps != null ? package.ICubemaps.Count : 0, effects: package.IEffects != null ? package.IEffects.Count : 0);
			if (package.ITexts != null && package.ITexts.Count > 0)
			{
				Texts.AddRange(package.ITexts);
			}
			if (package.IBinaries != null && package.IBinaries.Count > 0)
			{
				Binaries.AddRange(package.IBinaries);
			}
			// The remaining kinds go through the Add helpers, which create their collection on
			// demand.
			if (package.IAnimationClips != null && package.IAnimationClips.Count > 0) AddAnimationClips(package.IAnimationClips);
			if (package.IAudioClips != null && package.IAudioClips.Count > 0) AddAudioClips(package.IAudioClips);
			if (package.ITextures2D != null && package.ITextures2D.Count > 0) AddTextures2D(package.ITextures2D);
			if (package.ITextures3D != null && package.ITextures3D.Count > 0) AddTextures3D(package.ITextures3D);
			if (package.ICubemaps != null && package.ICubemaps.Count > 0) Cubemaps.AddRange(package.ICubemaps);
			if (package.IMaterials != null && package.IMaterials.Count > 0) AddMaterials(package.IMaterials);
			if (package.IMeshes != null && package.IMeshes.Count > 0) AddMeshes(package.IMeshes);
			if (package.IFonts != null && package.IFonts.Count > 0) AddFonts(package.IFonts);
			if (package.IPhysicMaterialsExtended != null && package.IPhysicMaterialsExtended.Count > 0) AddPhysicMaterials(package.IPhysicMaterialsExtended);
			if (package.IPools != null && package.IPools.Count > 0) AddPools(package.IPools);
			if (package.IEffects != null && package.IEffects.Count > 0) Effects.AddRange(package.IEffects);
			if (package.ISpriteAtlases != null && package.ISpriteAtlases.Count > 0) AddSpriteAtlases(package.ISpriteAtlases);
		}

		/// <summary>
		/// Stores this package as the asset's handle, then copies the asset's arrays in. Most of
		/// the arrays are dereferenced without a null check, so the asset must supply them,
		/// possibly empty. Only SpriteAtlases and Pools may be null. Text and binary assets are
		/// wrapped into new TextResource and BinaryResource objects carrying the asset name.
		/// Effects and pools are not activated here; that is left to PostMerge.
		/// </summary>
		public void Merge(ResourcePackageAsset package) 
		{
			package.PackageHandle = this;
			InitializeDeadCollections(texts: package.TextAssets.Length, binaries: package.BinaryAssets.Length);
			if (package.TextAssets.Length > 0) 
			{
				for (int i = 0; i < package.TextAssets.Length; i++) 
				{
					Texts.Add(new TextResource(package.TextAssets[i].name, package.TextAssets[i].text));
				}
			}
			if (package.BinaryAssets.Length > 0) 
			{
				for (int i = 0; i < package.BinaryAssets.Length; i++) 
				{
					Binaries.Add(new BinaryResource(package.BinaryAssets[i].name, package.BinaryAssets[i].bytes));
				}
			}
			if (package.Objects.Length > 0) AddObjects(package.Objects);
			if (package.ScriptableObjects.Length > 0) AddScriptableObjects(package.ScriptableObjects);
			if (package.Animations.Length > 0) AddAnimationClips(package.Animations);
			if (package.AudioClips.Length > 0) AddAudioClips(package.AudioClips);
			if (package.Texture2Ds.Length > 0) AddTextures2D(package.Texture2Ds);
			if (package.Texture3Ds.Length > 0) AddTextures3D(package.Texture3Ds);
			if (package.Materials.Length > 0) AddMaterials(package.Materials);
			if (package.PhysicMaterials.Length > 0) AddPhysicMaterials(package.PhysicMaterials);
			if (package.Meshes.Length > 0) AddMeshes(package.Meshes);
			if (package.Fonts.Length > 0) AddFonts(package.Fonts);
			if (package.AudioEffects.Length > 0) AddAudioEffects(package.AudioEffects);
			if (package.SpriteAtlases != null && package.SpriteAtlases.Length > 0) AddSpriteAtlases(package.SpriteAtlases);
			if (package.Pools != null && package.Pools.Length > 0) AddPools(package.Pools);
		}

		/// <summary>
		/// Null sub-effects are skipped. Each one is initialised against this package before
		/// AddEffect registers it, and AddEffect warns about and skips any that is already present.
		/// </summary>
		public void AddMultiEffectCollection(MultiEffectCollectionAsset m)
		{
			for (int i = 0; i < m.Effects.Length; i++)
			{
				var subeffect = m.Effects[i];
				if (subeffect == null) continue;
				subeffect.TryInitialize(this);
				AddEffect(subeffect);
			}
		}

		/// <summary>
		/// Meant to run after Merge(ResourcePackageAsset) on the same asset, because LoadPools
		/// works on the Pools that Merge added. Effect prefabs are instantiated first, and
		/// multi-effect collections are unpacked next. Pools are then loaded in exception-throwing
		/// mode, and that step also registers pooled prefabs that are effects.
		/// </summary>
		public void PostMerge(ResourcePackageAsset package)
		{
			if (package.Effects != null && package.Effects.Length > 0) AddEffectPrefabs(package.Effects);
			if (package.MultiEffectCollections != null && package.MultiEffectCollections.Length > 0)
			{
				for (int j = 0; j < package.MultiEffectCollections.Length; j++)
				{
					var multiEffect = package.MultiEffectCollections[j];
					if (multiEffect == null) continue;
					AddMultiEffectCollection(multiEffect);
				}
			}
			LoadPools(false, true);
		}

		/// <summary>
		/// The single-item Add methods start a missing collection at capacity 32. The range
		/// versions size it from the incoming count through Mathr.ClosestNextPowerOfTwo.
		/// </summary>
		public void AddObject(UnityEngine.Object item)
		{
			if (Objects == null) Objects = new ResourceCollection<UnityEngine.Object>("Objects", 32, new UnityResourceIdLookup<UnityEngine.Object>());
			Objects.Add(item);
		}

		public void AddObjects(ICollection<UnityEngine.Object> list)
		{
			if (Objects == null) Objects = new ResourceCollection<UnityEngine.Object>("Objects", Mathr.ClosestNextPowerOfTwo(list.Count), new UnityResourceIdLookup<UnityEngine.Object>());
			Objects.AddRange(list);
		}

		public void AddScriptableObject(ScriptableObject item)
		{
			if (ScriptableObjects == null) ScriptableObjects = new ResourceCollection<ScriptableObject>("Scriptable objects", 32, new UnityResourceIdLookup<ScriptableObject>());
			ScriptableObjects.Add(item);
		}

		public void AddScriptableObjects(ICollection<ScriptableObject> list)
		{
			if (ScriptableObjects == null) ScriptableObjects = new ResourceCollection<ScriptableObject>("Scriptable objects", Mathr.ClosestNextPowerOfTwo(list.Count), new UnityResourceIdLookup<ScriptableObject>());
			ScriptableObjects.AddRange(list);
		}

		public void AddAnimationClip(AnimationClip item)
		{
			if (AnimationClips == null) AnimationClips = new ResourceCollection<AnimationClip>("Animation Clips", 32, new UnityResourceIdLookup<AnimationClip>());
			AnimationClips.Add(item);
		}

		public void AddAnimationClips(ICollection<AnimationClip> clips)
		{
			if (AnimationClips == null) AnimationClips = new ResourceCollection<AnimationClip>("Animation Clips", Mathr.ClosestNextPowerOfTwo(clips.Count), new UnityResourceIdLookup<AnimationClip>());
			AnimationClips.AddRange(clips);
		}

		public void AddAudioClip(AudioClip item)
		{
			if (AudioClips == null) AudioClips = new ResourceCollection<AudioClip>("Audio Clips", 32, new UnityResourceIdLookup<AudioClip>());
			AudioClips.Add(item);
		}

		public void AddAudioClips(ICollection<AudioClip> audioClips)
		{
			if (AudioClips == null) AudioClips = new ResourceCollection<AudioClip>("Audio Clips", Mathr.ClosestNextPowerOfTwo(audioClips.Count), new UnityResourceIdLookup<AudioClip>());
			AudioClips.AddRange(audioClips);
		}

		public void AddTextures2D(ICollection<Texture2D> texes)
		{
			if (Textures2D == null) Textures2D = new ResourceCollection<Texture2D>("Textures", Mathr.ClosestNextPowerOfTwo(texes.Count), new UnityResourceIdLookup<Texture2D>());
			Textures2D.AddRange(texes);
		}

		public void AddTexture3D(Texture3D item)
		{
			if (Textures3D == null) Textures3D = new ResourceCollection<Texture3D>("3D Textures", 32, new UnityResourceIdLookup<Texture3D>());
			Textures3D.Add(item);
		}

		public void AddTextures3D(ICollection<Texture3D> texes)
		{
			if (Textures3D == null) Textures3D = new ResourceCollection<Texture3D>("3D Textures", Mathr.ClosestNextPowerOfTwo(texes.Count), new UnityResourceIdLookup<Texture3D>());
			Textures3D.AddRange(texes);
		}

		/// <summary>
		/// Adds one material despite the plural name; overload resolution picks this version for a
		/// single Material.
		/// </summary>
		public void AddMaterials(Material item)
		{
			if (Materials == null) Materials = new ResourceCollection<Material>("Materials", 32, new UnityResourceIdLookup<Material>());
			Materials.Add(item);
		}

		public void AddMaterials(ICollection<Material> materials)
		{
			if (Materials == null) Materials = new ResourceCollection<Material>("Materials", Mathr.ClosestNextPowerOfTwo(materials.Count), new UnityResourceIdLookup<Material>());
			Materials.AddRange(materials);
		}

		public void AddPhysicMaterial(PhysicMaterialExtended item)
		{
			if (PhysicMaterialsExtended == null) PhysicMaterialsExtended = new ResourceCollection<PhysicMaterialExtended>("Physic Materials", 32, new RapidResourceIdLookup<PhysicMaterialExtended>());
			PhysicMaterialsExtended.Add(item);
		}

		public void AddPhysicMaterials(ICollection<PhysicMaterialExtended> materials)
		{
			if (PhysicMaterialsExtended == null) PhysicMaterialsExtended = new ResourceCollection<PhysicMaterialExtended>("Physic Materials", Mathr.ClosestNextPowerOfTwo(materials.Count), new RapidResourceIdLookup<PhysicMaterialExtended>());
			PhysicMaterialsExtended.AddRange(materials);
		}

		public void AddMesh(Mesh item)
		{
			if (Meshes == null) Meshes = new ResourceCollection<Mesh>("Meshes", 32, new UnityResourceIdLookup<Mesh>());
			Meshes.Add(item);
		}

		public void AddMeshes(ICollection<Mesh> meshes)
		{
			if (Meshes == null) Meshes = new ResourceCollection<Mesh>("Meshes", Mathr.ClosestNextPowerOfTwo(meshes.Count), new UnityResourceIdLookup<Mesh>());
			Meshes.AddRange(meshes);
		}

		public void AddFont(Font item)
		{
			if (Fonts == null) Fonts = new ResourceCollection<Font>("Fonts", 32, new UnityResourceIdLookup<Font>());
			Fonts.Add(item);
		}

		public void AddFonts(ICollection<Font> fonts)
		{
			if (Fonts == null) Fonts = new ResourceCollection<Font>("Fonts", Mathr.ClosestNextPowerOfTwo(fonts.Count), new UnityResourceIdLookup<Font>());
			Fonts.AddRange(fonts);
		}

		/// <summary>
		/// Both sprite-atlas adders start at capacity 8 regardless of how many atlases arrive.
		/// </summary>
		public void AddSpriteAtlases(ICollection<SpriteAtlasAsset> atlases) 
		{
			if (SpriteAtlases == null) SpriteAtlases = new ResourceCollection<SpriteAtlasAsset>("Sprite Atlases", 8, new UnityResourceIdLookup<SpriteAtlasAsset>());
			SpriteAtlases.AddRange(atlases);
		}

		public void AddSpriteAtlas(SpriteAtlasAsset atlas)
		{
			if (SpriteAtlases == null) SpriteAtlases = new ResourceCollection<SpriteAtlasAsset>("Sprite Atlases", 8, new UnityResourceIdLookup<SpriteAtlasAsset>());
			SpriteAtlases.Add(atlas);
		}

		public void AddPool(Pool pool)
		{
			if (Pools == null) Pools = new ResourceCollection<Pool>("Pools", 32, new RapidResourceIdLookup<Pool>());
			Pools.Add(pool);
		}

		public void AddPools(ICollection<Pool> pools)
		{
			if (Pools == null) Pools = new ResourceCollection<Pool>("Pools", Mathr.ClosestNextPowerOfTwo(pools.Count), new RapidResourceIdLookup<Pool>());
			Pools.AddRange(pools);
		}
		
		/// <summary>
		/// A second add of the same audio effect is refused with a warning, leaving the collection
		/// unchanged.
		/// </summary>
		public void AddAudioEffect(AudioEffectCollection audioEffect)
		{
			if (Effects == null) Effects = new ResourceCollection<IEffectSpawner>("Effects", 32, new RapidResourceIdLookup<IEffectSpawner>());
			if (Effects.Contains(audioEffect))
			{
				Debug.LogWarning("\"" + audioEffect.Id + "\" already contained in package \"" + PackageName + "\".");
				return;
			}
			Effects.Add(audioEffect);
		}

		/// <summary>
		/// Duplicates are skipped without a warning here. Each newly added effect that is not yet
		/// initialised is initialised right after it is added, so effects already present are not
		/// initialised again.
		/// </summary>
		public void AddAudioEffects(IList<AudioEffectCollection> audioEffects)
		{
			if (Effects == null) Effects = new ResourceCollection<IEffectSpawner>("Effects", 32, new RapidResourceIdLookup<IEffectSpawner>());
			var audioEffector = AudioEffectCollector.Current;
			for (int i = 0; i < audioEffects.Count; i++)
			{
				var audioEffect = audioEffects[i];
				if (Effects.Contains(audioEffect)) continue;
				Effects.Add(audioEffect);
				if (!audioEffect.IsInitialized)
					audioEffect.Initialize();
			}
		}

		/// <summary>
		/// Duplicates found by Contains are reported and skipped. InitializePoolEffects and
		/// AddMultiEffectCollection depend on this, so registering the same effect twice is
		/// harmless.
		/// </summary>
		public void AddEffect(IEffectSpawner effect)
		{
			if (Effects == null) Effects = new ResourceCollection<IEffectSpawner>("Effects", 32, new RapidResourceIdLookup<IEffectSpawner>());
			if (Effects.Contains(effect))
			{
				Debug.LogWarning("\"" + effect.Id + "\" already contained in package \"" + PackageName + "\".");
				return;
			}
			Effects.Add(effect);
		}

		/// <summary>
		/// Appends the whole list through AddRange without the duplicate check that AddEffect
		/// performs.
		/// </summary>
		public void AddEffects(IList<IEffectSpawner> effects)
		{
			if (Effects == null) Effects = new ResourceCollection<IEffectSpawner>("Effects", Mathr.ClosestNextPowerOfTwo(effects.Count), new RapidResourceIdLookup<IEffectSpawner>());
			Effects.AddRange(effects);
		}

		/// <summary>
		/// Registers an instantiated copy of the prefab, not the prefab itself. Null prefabs and
		/// prefabs without an IEffectSpawner component return before anything is instantiated.
		/// Effects must already exist, because the final Add has no null check; both
		/// AddEffectPrefabs overloads create it first.
		/// </summary>
		public void AddEffectPrefab(GameObject effectPrefab)
		{
			if (effectPrefab == null) return;
			var eff = effectPrefab.GetInheritedType<IEffectSpawner>();
			if (eff == null) 
			{
				Debug.LogWarning("Effect prefab \"" + effectPrefab.name + "\" does not have any component inheriting IEffectSpawner.");
				return;
			}
			// Instantiate returns UnityEngine.Object, so the result is checked as a GameObject. A
			// non-null instance of another type is destroyed immediately rather than left in the
			// scene.
			var o = UnityEngine.Object.Instantiate(effectPrefab);
			var go = o as GameObject;
			if (go == null) 
			{
				if (o != null) 
				{
					Debug.LogWarning("Instance of object \"" + effectPrefab.name + "\" not castable to GameObject type, skipping..");
					UnityEngine.Object.DestroyImmediate(o);
				}
				return;
			}

			// Unity names clones with a suffix, so the prefab's name and local position are copied
			// back onto the instance.
			go.name = effectPrefab.name;
			go.transform.localPosition = effectPrefab.transform.localPosition;
			var eff2 = go.GetInheritedType<IEffectSpawner>();
			if (eff2 == null)
			{
				Debug.LogWarning("Instance of object \"" + effectPrefab.name + "\" not castable to IEffectSpawner type, skipping..");
				UnityEngine.Object.DestroyImmediate(o);
				return;
			}
			// The component taken from the instance is added, so the registered effect lives on
			// the clone.
			Effects.Add(eff2);
		}

		/// <summary>
		/// Both overloads ignore a null list and create Effects, sized from the list length, before
		/// delegating each entry to AddEffectPrefab. That method skips null or unsuitable prefabs
		/// one by one.
		/// </summary>
		public void AddEffectPrefabs(IList<GameObject> effectPrefabs)
		{
			if (effectPrefabs == null) return;
			if (Effects == null)
			{
				Effects = new ResourceCollection<IEffectSpawner>("Effects", Mathr.ClosestNextPowerOfTwo(effectPrefabs.Count), new RapidResourceIdLookup<IEffectSpawner>());
			}
			for (int i = 0; i < effectPrefabs.Count; i++)
			{
				AddEffectPrefab(effectPrefabs[i]);
			}
		}

		public void AddEffectPrefabs(GameObject[] effectPrefabs)
		{
			if (effectPrefabs == null) return;
			if (Effects == null)
			{
				Effects = new ResourceCollection<IEffectSpawner>("Effects", Mathr.ClosestNextPowerOfTwo(effectPrefabs.Length), new RapidResourceIdLookup<IEffectSpawner>());
			}
			for (int i = 0; i < effectPrefabs.Length; i++)
			{
				AddEffectPrefab(effectPrefabs[i]);
			}
		}



		/// <summary>
		/// Only atlases marked AutoLoad that are not yet loaded are handed to
		/// SpriteDatabase.Current. Calling this again therefore skips the atlases that already
		/// loaded.
		/// </summary>
		public void LoadSprites()
		{
			if (SpriteAtlases == null) return;
			for (int i = 0; i < SpriteAtlases.Count; i++) 
			{
				var atlas = SpriteAtlases[i];
				if (!atlas.AutoLoad) continue;
				if (atlas.IsLoaded) continue;
				SpriteDatabase.Current.LoadAtlas(atlas);
			}
		}

		/// <summary>
		/// Loads every pool through PoolCollector.Current in one of three modes, with
		/// throwExceptions taking precedence over debugMessages. Each mode ends with
		/// InitializePoolEffects, so pooled prefabs that are effects get registered after loading.
		/// Nothing happens when Pools is null.
		/// </summary>
		public void LoadPools(bool debugMessages, bool throwExceptions)
		{
			if (Pools != null) 
			{
				var pm = PoolCollector.Current;
				if (throwExceptions)
				{
					pm.Load(Pools, this, true);
					InitializePoolEffects();
				}
				else if (debugMessages) 
				{
					int successCount = 0;
					int errorCount = 0;
					var sb = new System.Text.StringBuilder();
					var sbMissing = new System.Text.StringBuilder();
					// In each pair the Key is the pool name and a true Value marks a failure.
					// Failures and successes are collected separately and logged as two messages
					// with their counts.
					foreach (var pair in pm.TryLoadDetailed(Pools, this, true)) 
					{
						if (pair.Value)
						{
							sbMissing.AppendLine(pair.Key);
							errorCount++;
						}
						else 
						{
							sb.AppendLine(pair.Key);
							successCount++;
						}
					}
					if (sb.Length > 0)
					{
						Debug.Log("Loaded pools [" + successCount + "]:\n" + sb.ToString());
					}
					if (sbMissing.Length > 0) 
					{
						Debug.LogWarning("Failed to load pools [" + errorCount + "]:\n" + sbMissing.ToString());
					}
					InitializePoolEffects();
				}
				else 
				{
					pm.TryLoad(Pools, this, true);
					InitializePoolEffects();
				}
			}
		}


		/// <summary>
		/// Pools whose prefab cannot be accessed are skipped. The others are initialised from the
		/// prefab's transform downward. A pooled prefab that is an IEffectSpawner is then
		/// registered through AddEffect, whose duplicate check keeps repeated calls from adding it
		/// twice.
		/// </summary>
		internal void InitializePoolEffects()
		{
			if (Pools == null) return;
			for (int i = 0; i < Pools.Count; i++)
			{
				var pool = Pools[i];
				if (pool.AccessPrefab() == null) continue;
				pool.InitializeRecursive(pool.Prefab.transform);
				var eff = pool.IPooledPrefab as IEffectSpawner;
				if (eff != null) AddEffect(eff);
			}
		}

		/// <summary>
		/// Links physic materials first, then lets pools resolve their references against this
		/// package. Effect references come last.
		/// </summary>
		public void LoadReferences()
		{
			InitializePhysicMaterials();
			InitializePoolReferences();
			InitializeEffectReferences();
		}

		public void UnloadReferences()
		{
		}
		
		/// <summary>
		/// Linking PhysicMaterialExtended with real PhysicMaterials assigned to Colliders and re-assigning names to PhysicMaterials, if not inited already.
		/// </summary>
		internal void InitializePhysicMaterials()
		{
			// Each extended material is initialised before ResourceCollector.Current links it, so
			// the link sees the initialised state.
			if (PhysicMaterialsExtended == null) return;
			var rC = ResourceCollector.Current;
			for (int i = 0; i < PhysicMaterialsExtended.Count; i++)
			{
				var pm = PhysicMaterialsExtended[i];
				pm.Initialize();
				rC.LinkPhysicMaterial(pm);
			}
		}

		/// <summary>
		/// Null pool entries are skipped. Each remaining pool receives this package to resolve its
		/// references against.
		/// </summary>
		internal void InitializePoolReferences()
		{
			if (Pools == null) return;
			for (int i = 0; i < Pools.Count; i++)
			{
				var pool = Pools[i];
				if (pool == null) continue;
				pool.InitializeReferences(this);
			}
		}

		internal void InitializeEffectReferences()
		{
		}

		#region ISerializable

		/// <summary>
		/// Preallocates preallocNumMegabytes × 1024 × 1024 bytes, so the default 512 reserves
		/// 536,870,912 bytes. The product is int arithmetic, so values of 2048 or more overflow.
		/// ToArray returns only the bytes actually written, not the preallocated capacity.
		/// </summary>
		public byte[] SerializeBytes(int preallocNumMegabytes = 512)
		{
			byte[] bytes = null;
			using (var memstream = new MemoryStream(preallocNumMegabytes * 1024 * 1024)) 
			{
				using (var writer = new BinaryWriter(memstream)) 
				{
					WriteBytes(writer);
					bytes = memstream.ToArray();
				}
			}
			return bytes;
		}

		/// <summary>
		/// The header is the Int32 version, the package name as a length-prefixed string, and the
		/// Int32 number of blocks that follow. The count comes from CountNonEmptyCollections, which
		/// also creates any missing built-in collections.
		/// </summary>
		public void WriteHeaderBytes(BinaryWriter writer)
		{
			writer.Write(BinVersion);
			writer.Write(PackageName);
			writer.Write(CountNonEmptyCollections());
		}


		/// <summary>
		/// Each writer emits nothing for a null or empty collection; otherwise it emits its index,
		/// a count and the items. Because every block carries its own index, ReadBytes does not
		/// depend on this order. The order only fixes the byte layout of the output. Custom
		/// collections are not written.
		/// </summary>
		public void WriteBytes(BinaryWriter writer)
		{
			WriteHeaderBytes(writer);
			WriteAnimationClips(writer);
			WriteAudioClips(writer);
			WriteTextures2D(writer);
			WriteTextures3D(writer);
			WriteCubemaps(writer);
			WriteMaterials(writer);
			WriteMeshes(writer);
			WriteFonts(writer);
			WriteObjects(writer);
			WriteScriptableObjects(writer);

			WriteTexts(writer);
			WriteBinaries(writer);
			WritePhysicMaterials(writer);
			WriteSpriteAtlases(writer);
			WritePools(writer);
			WriteEffects(writer);
		}

		/// <summary>
		/// Writes a single block in the same format. An index with no case writes nothing.
		/// </summary>
		public void WriteCollectionBytes(BinaryWriter writer, int collectionIndex)
		{
			switch (collectionIndex)
			{
				case AnimationClipCollectionIndex: WriteAnimationClips(writer); break;
				case AudioClipCollectionIndex: WriteAudioClips(writer); break;
				case Texture2DCollectionIndex: WriteTextures2D(writer); break;
				case Texture3DCollectionIndex: WriteTextures3D(writer); break;
				case CubemapCollectionIndex: WriteCubemaps(writer); break;
				case MaterialCollectionIndex: WriteMaterials(writer); break;
				case MeshCollectionIndex: WriteMeshes(writer); break;
				case FontCollectionIndex: WriteFonts(writer); break;
				case ObjectCollectionIndex:	WriteObjects(writer); break;
				case ScriptableObjectCollectionIndex: WriteScriptableObjects(writer); break;
				case TextResourceCollectionIndex: WriteTexts(writer); break;
				case BinaryResourceCollectionIndex: WriteBinaries(writer); break;
				case PhysicMaterialExtendedCollectionIndex: WritePhysicMaterials(writer); break;
				case SpriteAtlasCollectionIndex: WriteSpriteAtlases(writer); break;
				case PoolCollectionIndex: WritePools(writer); break;
				case EffectCollectionIndex: WriteEffects(writer); break;
			}
		}

		/// <summary>
		/// This block is skipped when GetValidResourcesCount is zero or less, while the count
		/// written is Count. Each texture is then written through UnityBinarySerialization.
		/// </summary>
		void WriteTextures2D(BinaryWriter writer)
		{
			if (Textures2D == null || Textures2D.GetValidResourcesCount() <= 0) return;
			writer.Write(Texture2DCollectionIndex);
			var num = Textures2D.Count;
			writer.Write(num);
			for (int i = 0; i < num; i++)
				UnityBinarySerialization.WriteTexture2D(writer, Textures2D[i]);
		}

		void WriteTextures3D(BinaryWriter writer)
		{
			if (Textures3D == null || Textures3D.GetValidResourcesCount() <= 0) return;
			writer.Write(Texture3DCollectionIndex);
			var num = Textures3D.Count;
			writer.Write(num);
			for (int i = 0; i < num; i++)
				UnityBinarySerialization.WriteTexture3D(writer, Textures3D[i]);
		}

		/// <summary>
		/// Cubemaps go through the general UnityBinarySerialization.Write overload rather than a
		/// type-named method.
		/// </summary>
		void WriteCubemaps(BinaryWriter writer)
		{
			if (Cubemaps == null || Cubemaps.Count <= 0) return;
			writer.Write(CubemapCollectionIndex);
			var num = Cubemaps.Count;
			writer.Write(num);
			for (int i = 0; i < num; i++)
				UnityBinarySerialization.Write(writer, Cubemaps[i]);
		}

		void WriteMaterials(BinaryWriter writer)
		{
			if (Materials == null || Materials.Count <= 0) return;
			writer.Write(MaterialCollectionIndex);
			var num = Materials.Count;
			writer.Write(num);
			for (int i = 0; i < num; i++)
				UnityBinarySerialization.WriteMaterial(writer, Materials[i]);
		}

		void WriteMeshes(BinaryWriter writer)
		{
			if (Meshes == null || Meshes.Count <= 0) return;
			writer.Write(MeshCollectionIndex);
			var num = Meshes.Count;
			writer.Write(num);
			for (int i = 0; i < num; i++)
				UnityBinarySerialization.WriteMesh(writer, Meshes[i]);
		}

		/// <summary>
		/// Writes only the block index and the count, no per-clip data. ReadAnimationClips
		/// correspondingly consumes no clip bytes, so the two stay aligned.
		/// </summary>
		void WriteAnimationClips(BinaryWriter writer)
		{
			if (AnimationClips == null || AnimationClips.Count <= 0) return;
			writer.Write(AnimationClipCollectionIndex);
			var num = AnimationClips.Count;
			writer.Write(num);
		}

		void WriteAudioClips(BinaryWriter writer)
		{
			if (AudioClips == null || AudioClips.Count <= 0) return;
			writer.Write(AudioClipCollectionIndex);
			var num = AudioClips.Count;
			writer.Write(num);
			for (int i = 0; i < num; i++) 
				UnityBinarySerialization.WriteAudioClip(writer, AudioClips[i]);
		}

		void WriteFonts(BinaryWriter writer)
		{
			if (Fonts == null || Fonts.Count <= 0) return;
			writer.Write(FontCollectionIndex);
			var num = Fonts.Count;
			writer.Write(num);
			// Called through the class: writer.Write(font) would take Write(bool) by Object's bool conversion.
			for (int i = 0; i < num; i++)
				UnityBinarySerialization.Write(writer, Fonts[i]);
		}

		/// <summary>
		/// As with animation clips, only the index and count are written, and ReadObjects reads no
		/// item data back.
		/// </summary>
		void WriteObjects(BinaryWriter writer)
		{
			if (Objects == null || Objects.Count <= 0) return;
			writer.Write(ObjectCollectionIndex);
			var num = Objects.Count;
			writer.Write(num);
		}

		/// <summary>
		/// Only the index and count are written. ReadCollectionBytes consumes the count and
		/// ReadScriptableObjects reads nothing further, so the stream stays aligned.
		/// </summary>
		void WriteScriptableObjects(BinaryWriter writer)
		{
			if (ScriptableObjects == null || ScriptableObjects.Count <= 0) return;
			writer.Write(ScriptableObjectCollectionIndex);
			var num = ScriptableObjects.Count;
			writer.Write(num);
		}

		/// <summary>
		/// Like the Unity-typed writers, an empty collection writes no block, since the header
		/// counts only the non-empty collections.
		/// </summary>
		void WriteTexts(BinaryWriter writer)
		{
			if (Texts == null || Texts.Count <= 0) return;
			writer.Write(TextResourceCollectionIndex);
			{
				var num = Texts.Count;
				writer.Write(num);
				// Each TextResource serialises itself, and ReadTextResources reads the entries
				// back in the same order through TextResource.ReadBytes.
				for (var i = 0; i < num; i++) Texts[i].WriteBytes(writer);
			}
		}

		void WriteBinaries(BinaryWriter writer)
		{
			if (Binaries == null || Binaries.Count <= 0) return;
			writer.Write(BinaryResourceCollectionIndex);
			{
				var num = Binaries.Count;
				writer.Write(num);
				for (var i = 0; i < num; i++) Binaries[i].WriteBytes(writer);
			}
		}


		void WritePhysicMaterials(BinaryWriter writer)
		{
			if (PhysicMaterialsExtended == null || PhysicMaterialsExtended.Count <= 0) return;
			writer.Write(PhysicMaterialExtendedCollectionIndex);
			{
				var num = PhysicMaterialsExtended.Count;
				writer.Write(num);
				for (var i = 0; i < num; i++) PhysicMaterialsExtended[i].WriteBytes(writer);
			}
		}

		void WritePools(BinaryWriter writer)
		{
			if (Pools == null || Pools.Count <= 0) return;
			writer.Write(PoolCollectionIndex);
			{
				var num = Pools.Count;
				writer.Write(num);
				for (var i = 0; i < num; i++) Pools[i].WriteBytes(writer);
			}
		}

		/// <summary>
		/// Effects are polymorphic, so each entry is preceded by its runtime type's
		/// assembly-qualified name. ReadEffects uses that name to construct the right class before
		/// the entry reads its own bytes.
		/// </summary>
		void WriteEffects(BinaryWriter writer)
		{
			if (Effects == null || Effects.Count <= 0) return;
			writer.Write(EffectCollectionIndex);
			{
				var num = Effects.Count;
				writer.Write(num);
				for (var i = 0; i < num; i++) 
				{
					var eff = Effects[i];
					if (eff == null)
					{
						string emptyString = null;
						writer.Write(emptyString);
					}
					else
					{
						// The assembly-qualified name is passed to CreateEffectFromType on
						// reading. Renaming or moving an effect class changes this string, and
						// files written before the change then resolve to a different type or
						// none.
						writer.Write(eff.GetType().AssemblyQualifiedName);
						eff.WriteBytes(writer);
					}
				}
			}
		}

		void WriteSpriteAtlases(BinaryWriter writer)
		{
			if (SpriteAtlases == null || SpriteAtlases.Count <= 0) return;
			writer.Write(SpriteAtlasCollectionIndex);
			{
				var num = SpriteAtlases.Count;
				writer.Write(num);
				// Each atlas writes its own data, and ReadSpriteAtlases reads them back into new
				// atlas instances.
				for (var i = 0; i < num; i++) SpriteAtlases[i].WriteBytes(writer);
			}
		}

		/// <summary>
		/// Returns the version it read. Only for version 1 does it go on to read the package name;
		/// it leaves the block count for the caller. For any other version the reader sits just
		/// after the version integer.
		/// </summary>
		public int ReadHeaderBytes(BinaryReader reader)
		{
			var version = reader.ReadInt32();

			var handledVersion = version;
			if (handledVersion == 1)
			{
				PackageName = reader.ReadString();
			}
			return version;
		}

		/// <summary>
		/// For an unknown version it returns after the version, leaving the package unchanged apart
		/// from whatever ReadHeaderBytes set.
		/// </summary>
		public void ReadBytes(BinaryReader reader)
		{
			var version = ReadHeaderBytes(reader);

			var handledVersion = version;
			if (handledVersion != 1) return;

			// Reads the block count written by WriteHeaderBytes. Each block then starts with its
			// collection index, so blocks can arrive in any order.
			var nonEmptyCollections = reader.ReadInt32();
			for (var i = 0; i < nonEmptyCollections; i++)
			{
				var collectionTypeIndex = reader.ReadInt32();
				ReadCollectionBytes(reader, collectionTypeIndex);
			}
		}

		/// <summary>
		/// Reads the Int32 item count that every block carries after its index, then dispatches.
		/// </summary>
		public void ReadCollectionBytes(BinaryReader reader, int collectionIndex)
		{
			int count = reader.ReadInt32();
			ReadCollectionBytes(reader, collectionIndex, count);
		}

		/// <summary>
		/// An index with no case reads nothing beyond the count, so any item bytes in that block
		/// would be taken as the start of the next block.
		/// </summary>
		public void ReadCollectionBytes(BinaryReader reader, int collectionIndex, int count)
		{
			switch (collectionIndex)
			{
				case AnimationClipCollectionIndex: ReadAnimationClips(reader, count); break;
				case AudioClipCollectionIndex: ReadAudioClips(reader, count); break;
				case Texture2DCollectionIndex: ReadTextures2D(reader, count); break;
				case Texture3DCollectionIndex: ReadTextures3D(reader, count); break;
				case CubemapCollectionIndex: ReadCubemaps(reader, count); break;
				case MaterialCollectionIndex: ReadMaterials(reader, count); break;
				case MeshCollectionIndex: ReadMeshes(reader, count); break;
				case FontCollectionIndex: ReadFonts(reader, count); break;
				case ObjectCollectionIndex:	ReadObjects(reader, count); break;
				case ScriptableObjectCollectionIndex: ReadScriptableObjects(reader, count); break;
				case TextResourceCollectionIndex: ReadTextResources(reader, count); break;
				case BinaryResourceCollectionIndex: ReadBinaryResources(reader, count); break;
				case PhysicMaterialExtendedCollectionIndex: ReadPhysicMaterials(reader, count); break;
				case SpriteAtlasCollectionIndex: ReadSpriteAtlases(reader, count); break;
				case PoolCollectionIndex: ReadPools(reader, count); break;
				case EffectCollectionIndex: ReadEffects(reader, count); break;
			}
		}

		/// <summary>
		/// A positive count replaces any existing Textures2D with a fresh collection instead of
		/// merging into it. A count of zero leaves the current collection and reads nothing. The
		/// same pattern holds for the Read methods below.
		/// </summary>
		public void ReadTextures2D(BinaryReader reader, int numTextures2)
		{
			if (numTextures2 > 0) Textures2D = new ResourceCollection<Texture2D>("Textures", Mathr.ClosestNextPowerOfTwo(numTextures2), new UnityResourceIdLookup<Texture2D>());
			for (int i = 0; i < numTextures2; i++) Textures2D.Add(UnityBinarySerialization.ReadTexture2D(reader));
		}

		public void ReadTextures3D(BinaryReader reader, int numTextures3)
		{
			if (numTextures3 > 0) Textures3D = new ResourceCollection<Texture3D>("3D Textures", Mathr.ClosestNextPowerOfTwo(numTextures3), new UnityResourceIdLookup<Texture3D>());
			for (int i = 0; i < numTextures3; i++) Textures3D.Add(UnityBinarySerialization.ReadTexture3D(reader));
		}

		public void ReadCubemaps(BinaryReader reader, int numCubemaps)
		{
			if (numCubemaps > 0) Cubemaps = new ResourceCollection<Cubemap>("Cubemaps", Mathr.ClosestNextPowerOfTwo(numCubemaps), new UnityResourceIdLookup<Cubemap>());
			for (int i = 0; i < numCubemaps; i++) Cubemaps.Add(UnityBinarySerialization.ReadCubemap(reader));
		}

		public void ReadMaterials(BinaryReader reader, int numMaterials)
		{
			if (numMaterials > 0) Materials = new ResourceCollection<Material>("Materials", Mathr.ClosestNextPowerOfTwo(numMaterials), new UnityResourceIdLookup<Material>());
			for (int i = 0; i < numMaterials; i++) Materials.Add(UnityBinarySerialization.ReadMaterial(reader));

		}
		
		public void ReadMeshes(BinaryReader reader, int numMeshes)
		{
			if (numMeshes > 0) Meshes = new ResourceCollection<Mesh>("Meshes", Mathr.ClosestNextPowerOfTwo(numMeshes), new UnityResourceIdLookup<Mesh>());
			for (int i = 0; i < numMeshes; i++) Meshes.Add(UnityBinarySerialization.ReadMesh(reader));
		}

		/// <summary>
		/// Only the empty collection is created. No clip data is read, which matches
		/// WriteAnimationClips.
		/// </summary>
		public void ReadAnimationClips(BinaryReader reader, int numAnimationClips)
		{
			if (numAnimationClips > 0) AnimationClips = new ResourceCollection<AnimationClip>("Animation clips", Mathr.ClosestNextPowerOfTwo(numAnimationClips), new UnityResourceIdLookup<AnimationClip>());
		}

		/// <summary>
		/// Each clip is read through UnityBinarySerialization.ReadAudioClip. Its hadErrors output
		/// is overwritten by every call and never inspected, so a clip read with errors is still
		/// added.
		/// </summary>
		public void ReadAudioClips(BinaryReader reader, int numAudioClips)
		{
			if (numAudioClips > 0) AudioClips = new ResourceCollection<AudioClip>("Audio clips", Mathr.ClosestNextPowerOfTwo(numAudioClips), new UnityResourceIdLookup<AudioClip>());
			bool hadErrors;
			for (int i = 0; i < numAudioClips; i++) AudioClips.Add(UnityBinarySerialization.ReadAudioClip(reader, false, null, null, out hadErrors));
		}

		/// <summary>
		/// The fonts produced here are new Font objects that carry only the stored name.
		/// </summary>
		public void ReadFonts(BinaryReader reader, int numFonts)
		{
			if (numFonts > 0) Fonts = new ResourceCollection<Font>("Fonts", Mathr.ClosestNextPowerOfTwo(numFonts), new UnityResourceIdLookup<Font>());
			for (int i = 0; i < numFonts; i++)
			{
				// WriteFonts files each font by name.
				var font = new Font();
				font.name = reader.ReadString();
				Fonts.Add(font);
			}
		}

		/// <summary>
		/// Only the empty collection is created, with capacity from the count. The loop reads
		/// nothing, matching WriteObjects, so the collection stays empty.
		/// </summary>
		public void ReadObjects(BinaryReader reader, int numObjects)
		{
			if (numObjects > 0) Objects = new ResourceCollection<UnityEngine.Object>("Objects", Mathr.ClosestNextPowerOfTwo(numObjects), new UnityResourceIdLookup<UnityEngine.Object>());
			for (int i = 0; i < numObjects; i++)
			{
			}
		}

		/// <summary>
		/// Reads nothing, because WriteScriptableObjects writes no item data after the count.
		/// </summary>
		public void ReadScriptableObjects(BinaryReader reader, int numScriptable)
		{

		}

		/// <summary>
		/// Each TextResource is default-constructed and then reads its own fields from the stream
		/// in the order WriteTexts wrote them.
		/// </summary>
		public void ReadTextResources(BinaryReader reader, int numTextAssets)
		{
			if (numTextAssets > 0) Texts = new ResourceCollection<TextResource>("Texts", Mathr.ClosestNextPowerOfTwo(numTextAssets), new RapidResourceIdLookup<TextResource>());
			for (int i = 0; i < numTextAssets; i++)
			{
				var res = new TextResource();
				res.ReadBytes(reader);
				Texts.Add(res);
			}
		}

		/// <summary>
		/// Same pattern as the text resources, using BinaryResource.ReadBytes for each entry.
		/// </summary>
		public void ReadBinaryResources(BinaryReader reader, int numBinaries)
		{
			if (numBinaries > 0) Binaries = new ResourceCollection<BinaryResource>("Binaries", Mathr.ClosestNextPowerOfTwo(numBinaries), new RapidResourceIdLookup<BinaryResource>());
			for (int i = 0; i < numBinaries; i++)
			{
				var res = new BinaryResource();
				res.ReadBytes(reader);
				Binaries.Add(res);
			}
		}

		/// <summary>
		/// Each PhysicMaterialExtended is created empty and fills itself from the stream.
		/// InitializePhysicMaterials must still run later to link it.
		/// </summary>
		public void ReadPhysicMaterials(BinaryReader reader, int numPhysicMaterials) 
		{
			if (numPhysicMaterials > 0) PhysicMaterialsExtended = new ResourceCollection<PhysicMaterialExtended>("Physic materials", Mathr.ClosestNextPowerOfTwo(numPhysicMaterials), new RapidResourceIdLookup<PhysicMaterialExtended>());

			for (int i = 0; i < numPhysicMaterials; i++)
			{
				var res = new PhysicMaterialExtended();
				res.ReadBytes(reader);
				PhysicMaterialsExtended.Add(res);
			}
		}

		/// <summary>
		/// Pools read here hold only their serialised data. LoadPools and InitializePoolReferences
		/// are what load and link them.
		/// </summary>
		public void ReadPools(BinaryReader reader, int numPools)
		{
			if (numPools > 0) Pools = new ResourceCollection<Pool>("Pools", Mathr.ClosestNextPowerOfTwo(numPools), new RapidResourceIdLookup<Pool>());

			for (int i = 0; i < numPools; i++)
			{
				var res = new Pool();
				res.ReadBytes(reader);
				Pools.Add(res);
			}
		}
		
		/// <summary>
		/// Each entry first yields the type name written by WriteEffects, which is also logged.
		/// CreateEffectFromType then builds the instance that reads the rest of the entry. The
		/// entry's own bytes are therefore only read once that instance exists.
		/// </summary>
		public void ReadEffects(BinaryReader reader, int numEffects)
		{
			if (numEffects > 0) Effects = new ResourceCollection<IEffectSpawner>("Effects", Mathr.ClosestNextPowerOfTwo(numEffects), new RapidResourceIdLookup<IEffectSpawner>());
			for (int i = 0; i < numEffects; i++)
			{
				var typeString = reader.ReadString();
				Debug.Log(typeString);
				var eff = CreateEffectFromType(typeString);
				eff.ReadBytes(reader);
				Effects.Add(eff);
			}
		}

		/// <summary>
		/// Atlases are created with ScriptableObject.CreateInstance, as Unity requires for
		/// ScriptableObject types, before each reads its data.
		/// </summary>
		public void ReadSpriteAtlases(BinaryReader reader, int numSpriteAtlases) 
		{
			if (numSpriteAtlases > 0)
			{
				SpriteAtlases = new ResourceCollection<SpriteAtlasAsset>("Sprite atlases", Mathr.ClosestNextPowerOfTwo(numSpriteAtlases), new UnityResourceIdLookup<SpriteAtlasAsset>());
			}
			for (int i = 0; i < numSpriteAtlases; i++)
			{
				var atlas = ScriptableObject.CreateInstance<SpriteAtlasAsset>();
				atlas.ReadBytes(reader);
				SpriteAtlases.Add(atlas);
			}
		}

		/// <summary>
		/// Names starting with "Rapid.Unity" are first tested with StringTools.Match for
		/// AudioEffectCollection, made through ScriptableObject.CreateInstance, and for
		/// MultiEffect, made with new. Names starting with "UnityEngine" give null. Any other name,
		/// or a Rapid.Unity name that matched neither test, is resolved with Type.GetType. A
		/// resolved type that does not implement IEffectSpawner gives null; otherwise Activator
		/// builds an instance through its parameterless constructor.
		/// </summary>
		public static IEffectSpawner CreateEffectFromType(string typeString)
		{
			if (typeString.StartsWith("Rapid.Unity"))
			{
				if (StringTools.Match(typeString, PhysicMaterialExtendedCollectionIndex, "AudioEffectCollection")) 
					return ScriptableObject.CreateInstance<AudioEffectCollection>();
				if (StringTools.Match(typeString, PhysicMaterialExtendedCollectionIndex, "MultiEffect"))
					return new MultiEffect();
			} 
			else if (typeString.StartsWith("UnityEngine"))
			{
				return null;
			}

			var t = Type.GetType(typeString);
			if (t != null && !EffectType.IsAssignableFrom(t)) return null;
			return Activator.CreateInstance(t) as IEffectSpawner;
		}

		#endregion
	}
}
