/*
 * Keeps an ordered list of resource packages and answers lookups by scanning it from the front, so
 * the first package holding an id or object wins. The "global_res" package added by the
 * constructor is searched before any package added later. The constructor also makes the new
 * instance the static Current, replacing any earlier instance after a warning. Packages come
 * either from package assets (Merge, LoadSprites, then PostMerge) or directly (LoadSprites,
 * LoadPools, LoadReferences); the batch methods finish each stage for every new package before
 * starting the next. ReadReference and WriteReferenceBytes share a binary layout that stores a
 * reference as a package name plus id and resolves it back through FindPackage.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;
using Object                = UnityEngine.Object;

using Rapid;
using Rapid.Collections;
using Rapid.Sprites;
using Rapid.Unity;

namespace Rapid.Unity
{
    public class ResourceDatabase : IResourceDatabase, IDisposable
    {
        /// <summary>
        /// Set by the constructor, so the most recently constructed database is the one reachable
        /// here.
        /// </summary>
        public static ResourceDatabase  Current;

        public List<IResourcePackage>   Packages;

        public List<IResourcePackage>   IPackages   { get { return Packages; } }
        /// <summary>
        /// The first package in search order, which is "global_res" when the list still starts with
        /// it; null on an empty list.
        /// </summary>
        public IResourcePackage         AnyPackage  { get { return Packages.Count > 0 ? Packages[0] : null; } }

        /// <summary>
        /// Separator SearchResourcePath looks for to split a package prefix from the rest of a
        /// path.
        /// </summary>
        public char     PathSeparatorChar = '/';


        public ResourceDatabase()
        {
            if (Current != null)
                UnityEngine.Debug.LogWarning("Creating more than one ResourceDatabase can lead to undefined behviour");

            Current = this;

            Packages    = new List<IResourcePackage>(8);
            // Added first, so every lookup tries the global package before any other.
            Packages.Add(new ResourcePackage("global_res"));
        }

        public void Dispose()
        {
            // Disposes each non-null package, but the packages stay in the list and Current still
            // points at this instance.
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg != null)
                    pkg.Dispose();
            }
        }

        public void AddPackageAsset(ResourcePackageAsset pkg)
        {
            // No duplicate check: each call adds a new package named after the asset, even if a
            // package with that name already exists.
            ResourcePackage newpkg = new ResourcePackage(pkg.name);

            Packages.Add(newpkg);

            newpkg.Merge     (pkg);
            newpkg.LoadSprites();
            // PostMerge runs only after Merge and LoadSprites have finished for this package.
            newpkg.PostMerge (pkg);
        }

        public void AddPackageAssets(IList<ResourcePackageAsset> pkgs)
        {
            // Index of the first package this call adds, so the second loop can find the new
            // packages.
            int count = Packages.Count;

            for (int i = 0; i < pkgs.Count; ++i)
            {
                ResourcePackage newpkg = new ResourcePackage(pkgs[i].name);

                Packages.Add(newpkg);
                newpkg.Merge     (pkgs[i]);
                newpkg.LoadSprites();
            }

            // Pairs each new package with its asset by position, which holds because the first
            // loop adds exactly one package per asset in order: with 3 existing packages, pkgs[0]
            // goes with Packages[3].
            for (int i = 0, j = count; j < Packages.Count; i++, j++)
            {
                Packages[j].PostMerge(pkgs[i]);
            }
        }

        public void AddPackage(IResourcePackage pkg)
        {
            // Re-adding a package already in the list does nothing, so its sprites, pools and
            // references are not loaded twice.
            if (Packages.Contains(pkg))
                return;

            Packages.Add(pkg);
            pkg.LoadSprites();
            pkg.LoadPools(false, true);
            pkg.LoadReferences();
        }

        public void AddPackages(IList<IResourcePackage> pkgs)
        {
            int count = Packages.Count;

            for (int i = 0; i < pkgs.Count; ++i)
            {
                IResourcePackage    pkg = pkgs[i];

                // Null entries and packages already present are skipped, so only new packages go
                // through the stages below.
                if (pkg == null || Packages.Contains(pkg))
                    continue;

                Packages.Add(pkg);
                pkg.LoadSprites();
            }

            // All new packages have loaded sprites before any pools load, and all pools load
            // before any references.
            for (int i = count; i < Packages.Count; ++i)
            {
                Packages[i].LoadPools(false, true);
            }

            for (int i = count; i < Packages.Count; ++i)
            {
                Packages[i].LoadReferences();
            }
        }

        public IResourcePackage FindPackage(string name)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                // Exact, case-sensitive name match; the first package with that name wins.
                if (pkg.PackageName == name)
                    return pkg;
            }
            return null;
        }

        public IResourcePackage SearchPackageInPath(string path)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                // Plain prefix test on the package name: with packages "global_res" and "ui", the
                // path "ui/icons/x" finds "ui". The earlier package in the list wins when several
                // prefixes match.
                if (path.StartsWith(pkg.PackageName))
                    return pkg;
            }
            return null;
        }

        static void DeleteObject(object res, Type type)
        {
            // The cast uses UnityEngine.Object's overloaded comparison, so non-Unity objects and
            // already destroyed Unity objects are not destroyed again.
            if ( (res as Object) != null)
            {
                GameObject.Destroy(res as Object);
            }
        }

        public bool DeleteResource(string id)
        {
            object                  res;
            IResourceCollection     collection;
            // A found resource whose type GuessResourceType cannot classify leaves the collection
            // null, and the delete then returns false without removing anything.
            if (TryFindResource(id, out res, out collection) && collection != null)
            {
                collection.RemoveResource(id);
                DeleteObject(res, collection.ResourceType);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the resource from the first package collection holding it, then destroys it
        /// when it is a Unity object.
        /// </summary>
        public bool DeleteResource(object resource)
        {
            int                     type = ResourcePackage.GuessResourceType(resource);
            // An unclassifiable object or one held by no package returns false before anything is
            // removed.
            IResourcePackage        pkg  = type >= 0 ? ContainsObject(resource, type) : null;
            if (pkg == null)
                return false;

            IResourceCollection     collection = pkg.GetCollection(type);
            collection.RemoveResource(resource);
            DeleteObject(resource, collection.ResourceType);
            return true;
        }

        public IResourceCollection FindCollectionOfResource(object resource, string resourceType)
        {
            // The type name is turned into a collection index once, and the first package with a
            // collection of that index is returned.
            int             type = ResourcePackage.GetTypeIndex(resourceType);

            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage        pkg = Packages[i];
                IResourceCollection     col = pkg.GetCollection(type);

                if (col != null)
                    return col;
            }
            return null;
        }

        public bool TryFindResource(string id, out object resource, out IResourceCollection collection)
        {
            resource    = null;
            collection  = null;

            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                {
                    // Searches the package's collections for the id; the first package that
                    // returns a non-null object ends the search.
                    object  o = pkg.TryFindResource(id);
                    if (o != null)
                    {
                        resource    = o;
                        int     type = ResourcePackage.GuessResourceType(o);
                        // The collection comes from the found object's runtime type, not from
                        // where the package found it; the method still returns true when it is
                        // null.
                        collection  = type >= 0 ? pkg.GetCollection(type) : null;
                        return true;
                    }
                }
            }
            return false;
        }

        public object TryFindResource(string id)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                {
                    object  o = pkg.TryFindResource(id);
                    if (o != null)
                        return o;
                }
            }
            return null;
        }

        public object TryFindResource(string id, string resourceType)
        {
            // Narrows the search to one collection type, so an id used by a different kind of
            // resource in an earlier package is passed over.
            int type = ResourcePackage.GetTypeIndex(resourceType);

            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                {
                    IResourceCollection     col = pkg.GetCollection(type);
                    if (col == null)
                        continue;
                    object  o = col.TryFindResource(id);
                    if (o != null)
                        return o;
                }
            }
            return null;
        }

        public object SearchResourcePath(string path)
        {
            IResourceCollection col;
            // Index of the first separator, passed on to the package to mark where the package
            // name ends: for "global_res/hero" it is 10. A path without a separator returns null.
            int                 dot = path.IndexOf(PathSeparatorChar);
            if (dot >= 0)
            {
                IResourcePackage    pkg = SearchPackageInPath(path);
                if (pkg != null)
                    return pkg.FindResourceAndCollection(path, dot, out col);
            }
            return null;
        }

        public TextResource TryFindText(string id)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                // Packages without a collection of this kind are skipped; the first package whose
                // collection has the id wins, and the same pattern repeats in each typed finder
                // below.
                if (pkg.ITexts == null)
                    continue;
                TextResource    res = pkg.ITexts.TryFind(id);
                if (res != null)
                    return res;
            }
            return null;
        }

        public BinaryResource TryFindBinary(string id)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.IBinaries == null)
                    continue;
                BinaryResource    res = pkg.IBinaries.TryFind(id);
                if (res != null)
                    return res;
            }
            return null;
        }

        public Material TryFindMaterial(string id)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.IMaterials == null)
                    continue;
                Material    res = pkg.IMaterials.TryFind(id);
                if (res != null)
                    return res;
            }
            return null;
        }

        public Texture2D TryFindTexture2D(string id)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.ITextures2D == null)
                    continue;
                Texture2D    res = pkg.ITextures2D.TryFind(id);
                if (res != null)
                    return res;
            }
            return null;
        }

        public Texture3D TryFindTexture3D(string id)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.ITextures3D == null)
                    continue;
                Texture3D    res = pkg.ITextures3D.TryFind(id);
                if (res != null)
                    return res;
            }
            return null;
        }

        public Cubemap TryFindCubemap(string id)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.ICubemaps == null)
                    continue;
                Cubemap    res = pkg.ICubemaps.TryFind(id);
                if (res != null)
                    return res;
            }
            return null;
        }

        public Object TryFindObject(string id)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.IObjects == null)
                    continue;
                Object    res = pkg.IObjects.TryFind(id);
                if (res != null)
                    return res;
            }
            return null;
        }

        public AnimationClip TryFindAnimationClip(string id)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.IAnimationClips == null)
                    continue;
                AnimationClip   res = pkg.IAnimationClips.TryFind(id);
                if (res != null)
                    return res;
            }
            return null;
        }

        public AudioClip TryFindAudioClip(string id)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.IAudioClips == null)
                    continue;
                AudioClip   res = pkg.IAudioClips.TryFind(id);
                if (res != null)
                    return res;
            }
            return null;
        }

        public Mesh TryFindMesh(string id)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.IMeshes == null)
                    continue;
                Mesh    res = pkg.IMeshes.TryFind(id);
                if (res != null)
                    return res;
            }
            return null;
        }

        public Font TryFindFont(string id)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.IFonts == null)
                    continue;
                Font    res = pkg.IFonts.TryFind(id);
                if (res != null)
                    return res;
            }
            return null;
        }

        public ScriptableObject TryScriptableObject(string id)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.IScriptableObjects == null)
                    continue;
                ScriptableObject    res = pkg.IScriptableObjects.TryFind(id);
                if (res != null)
                    return res;
            }
            return null;
        }


        public PhysicMaterialExtended TryFindPhysicMaterial(string id)
        {
            List<IResourcePackage>  packages = Packages;
            for (int i = 0; i < packages.Count; ++i)
            {
                IResourcePackage    pkg = packages[i];
                if (pkg.IPhysicMaterialsExtended == null)
                    continue;
                PhysicMaterialExtended    res = pkg.IPhysicMaterialsExtended.TryFind(id);
                if (res != null)
                    return res;
            }
            return null;
        }

        public Pool TryFindPool(string id)
        {
            List<IResourcePackage>  packages = Packages;
            for (int i = 0; i < packages.Count; ++i)
            {
                IResourcePackage    pkg = packages[i];
                if (pkg.IPools == null)
                    continue;
                Pool    res = pkg.IPools.TryFind(id);
                if (res != null)
                    return res;
            }
            return null;
        }

        public IEffectSpawner TryFindEffect(string id)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.IEffects == null)
                    continue;
                IEffectSpawner    res = pkg.IEffects.TryFind(id);
                if (res != null)
                    return res;
            }
            return null;
        }

        public AudioEffectCollection TryFindAudioEffect(string id)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.IEffects == null)
                    continue;
                // An effect of a different kind under this id does not stop the search, because
                // the failed cast leaves null and later packages are still tried.
                AudioEffectCollection    res = pkg.IEffects.TryFind(id) as AudioEffectCollection;
                if (res != null)
                    return res;
            }
            return null;
        }

        public SpriteAtlasAsset TryFindSpriteAtlas(string id)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.ISpriteAtlases == null)
                    continue;
                SpriteAtlasAsset    res = pkg.ISpriteAtlases.TryFind(id);
                if (res != null)
                    return res;
            }
            return null;
        }

        /// <summary>
        /// Only the collection of the given type index is checked in each package; the first
        /// package holding the object is returned.
        /// </summary>
        public IResourcePackage ContainsObject(object obj, int collectionType)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                IResourceCollection col = pkg.GetCollection(collectionType);
                if (col == null)
                    continue;
                if (col.ContainsResource(obj))
                    return pkg;
            }
            return null;
        }

        public IResourcePackage ContainsAnimationClip(AnimationClip clip)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.IAnimationClips == null)
                    continue;
                if (pkg.IAnimationClips.Contains(clip))
                    return pkg;
            }
            return null;
        }

        public IResourcePackage ContainsAudioClip(AudioClip clip)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.IAudioClips == null)
                    continue;
                if (pkg.IAudioClips.Contains(clip))
                    return pkg;
            }
            return null;
        }

        public IResourcePackage ContainsTexture2D(Texture2D tex)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.ITextures2D == null)
                    continue;
                if (pkg.ITextures2D.Contains(tex))
                    return pkg;
            }
            return null;
        }

        public IResourcePackage ContainsTexture3D(Texture3D tex)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.ITextures3D == null)
                    continue;
                if (pkg.ITextures3D.Contains(tex))
                    return pkg;
            }
            return null;
        }

        public IResourcePackage ContainsTexture(Texture tex)
        {
            // A Texture2D is looked up only among 2D textures and a Texture3D only among 3D
            // textures; any other texture kind, such as a Cubemap, matches nothing and returns
            // null.
            Texture2D t2d = tex as Texture2D;
            Texture3D t3d = tex as Texture3D;
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                // if texture2d
                if (t2d != null && pkg.ITextures2D != null)
                {
                    if (pkg.ITextures2D.Contains(t2d))
                        return pkg;
                }
                // if texture3d
                else if (t3d != null && pkg.ITextures3D != null)
                {
                    if (pkg.ITextures3D.Contains(t3d))
                        return pkg;
                }
                
            }
            return null;
        }

        public bool LoadSpriteAtlas(string id)
        {
            // Throws rather than returning false when there is no sprite database to load into.
            if (SpriteDatabase.Current == null)
                throw new Exception("No Sprite Database initialized.");

            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.ISpriteAtlases == null)
                    continue;
                SpriteAtlasAsset    atlas;
                if (pkg.ISpriteAtlases.TryFind(id, out atlas))
                {
                    // The first package holding the id decides the result: true only when the
                    // database reports more than zero loaded items, and later packages are not
                    // tried.
                    return SpriteDatabase.Current.LoadAtlas(atlas) > 0;
                }
            }
            return false;
        }

        public bool UnloadSpriteAtlas(string id, bool remove = false)
        {
            for (int i = 0; i < Packages.Count; ++i)
            {
                IResourcePackage    pkg = Packages[i];
                if (pkg.ISpriteAtlases == null)
                    continue;
                SpriteAtlasAsset    atlas;
                if (pkg.ISpriteAtlases.TryFind(id, out atlas))
                {
                    // Unloads through the first package holding the id; remove is passed on to the
                    // sprite database unchanged.
                    return SpriteDatabase.Current.UnloadAtlas(atlas, remove);
                }
            }
            return false;
        }

        /// <summary>
        /// Reads one entry in the layout WriteReferenceBytes produces: a type byte, then the
        /// package name and id only for a FromPackage entry. A negative collection type looks the
        /// id up in every collection of the package.
        /// </summary>
        public object ReadReference(BinaryReader reader, int collectionType)
        {
            ResourceReferenceType   type = (ResourceReferenceType) reader.ReadByte();
            // Null and Embedded entries are a single byte, so returning here leaves the stream at
            // the next entry.
            if (type != ResourceReferenceType.FromPackage)
                return null;

            string                  package = reader.ReadString();
            string                  id      = reader.ReadString();

            IResourcePackage        pkg     = FindPackage(package);
            // Both strings are already consumed, so a missing package costs only this entry and
            // the reader stays aligned for the next one.
            if (pkg == null)
            {
                UnityEngine.Debug.LogWarning("Missing package " + package + ".");
                return null;
            }

            // For example, a collectionType of -1 searches every collection of the package.
            if (collectionType < 0)
                return pkg.TryFindResource(id);

            IResourceCollection     col     = pkg.GetCollection(collectionType);
            return col != null ? col.TryFindResource(id) : null;
        }

        public object ReadReference(BinaryReader reader, ResourceRequestResult request)
        {
            // The request value is used directly as the collection type index.
            return ReadReference(reader, (int)request);
        }

        public void ReadReferences<T> (BinaryReader reader, IList<T> list, int collectionType)
            where T : class
        {
            // Layout: an Int32 count, then that many entries in the ReadReference format.
            int                     count   = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                // Unresolved entries and objects not of type T are added as null, so the list
                // always grows by exactly count items.
                list.Add( ReadReference(reader, collectionType) as T );
            }
        }

        public void WriteReferencesBytes<T> (BinaryWriter writer, IList<T> objs)
            where T : class
        {
            if (objs == null)
            {
                // The literal 0 is an int, so this writes the same four-byte count that
                // ReadReferences reads with ReadInt32.
                writer.Write(0);
                return;
            }

            writer.Write(objs.Count);
            for (int i = 0; i < objs.Count; ++i)
            {
                WriteReferenceBytes (writer, objs[i]);
            }
        }

        public void WriteReferenceBytes(BinaryWriter writer, object obj, string id = null)
        {
            if (obj == null)
            {
                writer.Write( (byte)ResourceReferenceType.Null );
                return;
            }

            int     type = ResourcePackage.GuessResourceType(obj);
            // An unsupported type is written as a Null entry, so a count written by
            // WriteReferencesBytes still matches the entries.
            if (type < 0)
            {
                UnityEngine.Debug.LogWarning("Object \"" + id + "\" of type \"" +
                                 obj.GetType() + "\" is not a supported type of resource, skipping.");
                writer.Write( (byte)ResourceReferenceType.Null );
                return;
            }

            // A caller-supplied id is written as given; otherwise the id comes from the object
            // itself, and a null or empty result writes a Null entry.
            id              = id ?? UnityBinarySerialization.GetObjectId(obj);
            if (string.IsNullOrEmpty(id))
            {
                UnityEngine.Debug.LogWarning( "Unable to obtain resource id of object-type " + obj.GetType() + 
                                  ". Make sure to only serialize supported resource types." );
                writer.Write( (byte)ResourceReferenceType.Null );
                return;
            }

            // The package is the first one whose collection of the guessed type contains the
            // object; its name lets ReadReference find the package again through FindPackage.
            IResourcePackage    pkg = ContainsObject(obj, type);
            if (pkg != null)
            {
                // BinaryWriter writes strings with a length prefix, which ReadReference's
                // ReadString calls consume in the same order: package name, then id.
                writer.Write( (byte)ResourceReferenceType.FromPackage );
                writer.Write( pkg.PackageName );
                writer.Write( id );
            }
            else
            {
                // Embedded writes only the type byte; the reader takes it as no reference.
                writer.Write( (byte)ResourceReferenceType.Embedded );
            }
        }
        
    }
}
