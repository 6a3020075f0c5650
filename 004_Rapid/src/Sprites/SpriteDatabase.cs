/*
 * Holds loaded sprite atlases and the sprite sheets and tile sheets they yield, answers lookups of
 * sprites, animations, atlases and materials by linear search, and keeps a table that maps each of
 * the 32 camera layers to a camera setting. Atlases are loaded by passing the database to
 * SpriteAtlasAsset.Load, whose returned count the logged loader reports as a sprite sheet for 1
 * and a tile sheet for any other positive count. InitializeAllCameras gathers settings from the
 * ResourceCollector or builds one per camera, then SetCameras fills the layer table; GetSetting
 * and GetCameraSetting read that state, so one of those two must run first. Through the
 * resource-collection interface the database is effectively read-only: its adding, removing,
 * indexing and enumerating members throw NotSupportedException. The static Current holds a shared
 * instance, and Dispose only sets it to null.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Rapid;
using Rapid.IO;
using Rapid.Xml;
using Rapid.Unity;
using Rapid.Collections;

namespace Rapid.Sprites
{
	public sealed class SpriteDatabase : IResourceCollection<SpriteType>
	{
		public static SpriteDatabase Current = null;

		public static void Dispose()
		{
			Current = null;
		}

		public static readonly Type SpriteDataType = typeof(SpriteType);
		
		private int _resolutionId = 0;

		private List<SpriteAtlasAsset> _spriteAtlases = new List<SpriteAtlasAsset>(32);

		public int ResolutionId
		{
			get { return _resolutionId; }
			set { _resolutionId = value; }
		}
		
		public List<SpriteAtlasAsset> SpriteAtlases
		{
			get { return _spriteAtlases; }
		}

		private List<SpriteTileSheet> _tileMaps = null;

		/// <summary>
		/// Stays null until SetCameras runs; after that it always holds exactly 32 entries, one per
		/// layer index 0 to 31.
		/// </summary>
		private List<SpriteCameraSetting> _cameraLayerLookup = null; //one per layer

		/// <summary>
		/// Assigned by SetCameras or InitializeAllCameras; GetSetting iterates it directly, so it
		/// must be set before GetSetting is called.
		/// </summary>
		private IList<SpriteCameraSetting> _cameraSettings = null;
		
		private List<SpriteSheet> _sheets;

		public List<SpriteSheet> Sheets
		{
			get { return _sheets; }
		}
		
		public List<SpriteTileSheet> TileMaps
		{
			get { return _tileMaps; }
		}

		public IList<SpriteCameraSetting> CameraSettings { get { return _cameraSettings; } }

		public SpriteDatabase()
		{
			_spriteAtlases = new List<SpriteAtlasAsset>(32);
			_tileMaps = new List<SpriteTileSheet>(8);
			_sheets = new List<SpriteSheet>(32);
		}
		
		/// <summary>
		/// Matches cameras by equality and returns the first setting whose ReferenceCamera is c, or
		/// null when no setting names that camera.
		/// </summary>
		internal SpriteCameraSetting GetSetting(Camera c)
		{
			for(int i=0; i<_cameraSettings.Count; i++)
			{
				var setting = _cameraSettings[i];
				if(setting.ReferenceCamera == c) { return setting; }
			}
			return null;
		}

		public SpriteCameraSetting GetCameraSetting(int layer)
		{
			// For example, layer 31 reads entry 31, while -1 or 32 both read entry 0.
			return _cameraLayerLookup[layer >= 0 && layer < 32 ? layer : 0]; //out of range layers fall back to layer 0
		}
		
		/// <summary>
		/// Resets all 32 layer entries to default settings and calls UpdateScale on every supplied
		/// setting. It then walks each camera's culling mask bit by bit and stores that camera's
		/// matching setting for each layer it renders. When several cameras with settings render
		/// the same layer, the camera that comes last in allCameras wins. Layers that no such
		/// camera renders keep the default setting.
		/// </summary>
		public void SetCameras(IList<SpriteCameraSetting> cameraSettings, Camera[] allCameras = null)
		{
			if(allCameras == null) allCameras = Camera.allCameras;

			_cameraLayerLookup = _cameraLayerLookup ?? new List<SpriteCameraSetting>(32);
			
			_cameraLayerLookup.Clear(); //keep allocation alive

			// Every entry is replaced by a new default object, so no setting from an earlier call
			// survives in the table.
			for(int i=0; i<32; i++) _cameraLayerLookup.Add(new SpriteCameraSetting());
			
			_cameraSettings = cameraSettings;
			
			for(int i=0; i<_cameraSettings.Count; i++) _cameraSettings[i].UpdateScale();
			
			//Cached camera settings by layer
			for(int i=0; i<allCameras.Length; i++)
			{
				var c = allCameras[i];

				var setting = GetSetting(c);

				var CameraLayerMaskSet = false;
				
				for(int j=0; j<32; j++)
				{
					if(!c.cullingMask.GetFlagAt(j)) continue; //is camera rendering layer j?
					
					// A camera without a matching setting still counts as rendering the layer, so
					// it suppresses the warning below but leaves the entry unchanged.
					if(setting != null) _cameraLayerLookup[j] = setting;

					CameraLayerMaskSet = true;
				}

				// Fires only when the camera renders no layer at all, for example a cullingMask of
				// 0. A camera with no matching setting leaves its layers at their current setting.
				if(!CameraLayerMaskSet) Debug.LogWarning("No sprite camera settings for camera \""+c.name+"\"");
			}
		}
		
		/// <summary>
		/// Settings from ResourceCollector.Current take priority. When that yields null, or there
		/// is no collector, one setting is built per camera in Camera.allCameras order. The same
		/// camera array is then passed to SetCameras.
		/// </summary>
		public void InitializeAllCameras()
		{
			var cameras = Camera.allCameras;
			var collector = ResourceCollector.Current;

			if(collector != null)
			{
				_cameraSettings = collector.SpriteCameraSettings;
			}
			
			if(_cameraSettings == null)
			{
				_cameraSettings = new List<SpriteCameraSetting>(32);
				
				for(int i=0; i<cameras.Length; i++)
				{
					var c = cameras[i];
					var com = c.GetComponent<SpriteCameraSettingComponent>();

					// A SpriteCameraSettingComponent on the camera supplies its own settings;
					// otherwise a new setting is built from the camera itself.
					if(com != null) _cameraSettings.Add(com.Settings);
					else _cameraSettings.Add(new SpriteCameraSetting(cameras[i]));
				}
			}

			SetCameras(_cameraSettings, cameras);
		}

		/// <summary>
		/// Runs before every batch load. In play mode a missing clock causes a RapidRuntime to be
		/// created; outside play mode it only logs a warning.
		/// </summary>
		private void CheckSystems()
		{
			if(RTime.Clock == null)
			{
				if(Application.isPlaying)
				{
					RapidRuntime.Create();
					
					Debug.Log("Rapid runtime created.");
				}
				else
				{
					Debug.LogWarning("No Rapid.Unity.RapidRuntime setup in scene, required for animations to work properly");
				}
			}
		}
		
		/// <summary>
		/// Loads every non-null atlas whatever its AutoLoad flag, and an exception from any atlas
		/// stops the loop and reaches the caller.
		/// </summary>
		public void LoadAtlases(IList<SpriteAtlasAsset> spriteAtlases)
		{
			CheckSystems();

			for(int i=0; i<spriteAtlases.Count; i++)
			{
				var atlas = spriteAtlases[i];
				
				//atlas maybe null
				if(atlas != null) LoadAtlas(atlas);
			}
		}
		
		public SpriteSheet TryFindSheet(string name)
		{
			for(int i=0; i<_sheets.Count; i++)
			{
				if(_sheets[i].Name == name) return _sheets[i];
			}
			return null;
		}
		
		/// <summary>
		/// Skips null atlases and atlases with AutoLoad off. An exception from one atlas is
		/// swallowed, so the remaining atlases are still loaded.
		/// </summary>
		public void TryLoadAtlases(IList<SpriteAtlasAsset> spriteAtlases, bool ignoreNonAuto = false)
		{
			CheckSystems();

			for(int i=0; i<spriteAtlases.Count; i++)
			{
				var atlas = spriteAtlases[i];

				//atlas maybe null
				if(atlas == null)
				{
					continue;
				}
				
				if(!atlas.AutoLoad) continue;

				try
				{
					LoadAtlas(atlas);					
				}
				catch(Exception) { }
			}
		}

		/// <summary>
		/// This is a lazy iterator, so nothing runs, not even CheckSystems, until the caller
		/// enumerates it. Each atlas is loaded as the caller advances, and each yielded pair
		/// carries a message and a flag.
		/// </summary>
		public IEnumerable<KeyValuePair<string, bool>> TryLoadAtlasesLogged(IList<SpriteAtlasAsset> spriteAtlases)
		{
			CheckSystems();

			for(int i=0; i<spriteAtlases.Count; i++)
			{
				var atlas = spriteAtlases[i];

				//atlas maybe null
				if(atlas == null)
				{
					yield return new KeyValuePair<string, bool>("Null atlas ignored", true);
					continue;
				}

				if(!atlas.AutoLoad)
				{
					var name = atlas.DefinitionFile != null ? atlas.DefinitionFile.name : atlas.Name;

					yield return new KeyValuePair<string, bool>("\"" + name + "\" is set to not auto load, and was ignored." , false);
					continue;
				}

				string log = "";
				bool logError = false;
				try
				{
					var loadCount = LoadAtlas(atlas);

					// For example, a count of 1 logs "Sprite Sheet" and a count of 2 logs "Tile
					// Sheet"; a count of 0 yields an empty message with a false flag.
					if(loadCount > 0)
						log = (loadCount == 1 ? "Sprite Sheet" : "Tile Sheet") + " \"" + atlas.Name + "\"";
				}
				catch(Exception e) { log = e.Message; logError = true; }

				yield return new KeyValuePair<string, bool>(log, logError);
			}
		}

		/// <summary>
		/// Only atlases already in SpriteAtlases are searched, by Id rather than Name.
		/// </summary>
		public int LoadAtlas(string id)
		{
			var index = _spriteAtlases.FindIndex( p => p.Id == id);

			if(index < 0)
				throw new Exception("No atlas \""+id+"\" found in memory!");

			return LoadAtlas(_spriteAtlases[index]);
		}

		public int LoadAtlas(SpriteAtlasAsset atlas)
		{
			if(atlas == null) throw new Exception("Null atlas.");
			
			return atlas.Load(this);
		}
		
		/// <summary>
		/// Clears material textures on each atlas but keeps the atlas list intact.
		/// </summary>
		public void ClearTextures()
		{
			for(int i=0; i<_spriteAtlases.Count; i++)
				_spriteAtlases[i].ClearMatTextures();
		}

		/// <summary>
		/// With remove set to false the entries stay in the list, so LoadAtlas(string) can still
		/// find them by Id.
		/// </summary>
		public void UnloadAll(bool remove = true)
		{
			for(int i=0; i<_spriteAtlases.Count; i++)
			{
				_spriteAtlases[i].UnloadTextures();
			}
			
			if(remove) _spriteAtlases.Clear();
		}

		public bool UnloadAtlas(SpriteAtlasAsset atlas, bool remove = true)
		{
			// Forwards the asset's name property to the string overload, which matches it against
			// each atlas's Name through FindAtlas.
			return UnloadAtlas(atlas.name, remove);
		}

		public bool UnloadAtlas(string atlas, bool remove = true)
		{
			var atlasAsset = FindAtlas(atlas);

			if(atlasAsset == null)
				return false;
			
			// FindAtlas has already returned an element of this list, so the index is never
			// negative here.
			var index = _spriteAtlases.IndexOf(atlasAsset);
			
			_spriteAtlases[index].UnloadTextures();

			if(remove) _spriteAtlases.RemoveAt(index);
			
			return true;
		}
		
		/// <summary>
		/// Builds a sheet bound to the atlas and named after it; the sheet is not added to Sheets
		/// here.
		/// </summary>
		internal SpriteSheet LoadSpriteSheetXml(XmlNode node, SpriteAtlasAsset atlas)
		{
			var sheet = new SpriteSheet();
			
			sheet.SpriteAtlas = atlas;
			
			sheet.FromXml(node, atlas.Name);
			
			return sheet;
		}
		
		internal SpriteTileSheet LoadSpriteTileMapXml(XmlNode node, SpriteAtlasAsset atlas)
		{
			var tileMap = new SpriteTileSheet();

			tileMap.SpriteAtlas = atlas;

			tileMap.FromXml(node, atlas.Name);
			
			return tileMap;
		}
		
		/// <summary>
		/// An out-of-range index returns null instead of throwing.
		/// </summary>
		public SpriteSheet GetSheet(int index)
		{
			return (index >= 0 && index < _sheets.Count) ? _sheets[index] : null;
		}
		
		public SpriteSheet FindSheet(string name)
		{
			for(int i=0; i<_sheets.Count; i++)
			{
				SpriteSheet sheet = _sheets[i];
				
				if(sheet.Name == name) return sheet;
			}
			
			return null;
		}

		public SpriteTileSheet FindTileMap(string name)
		{
			for(int i=0; i<_tileMaps.Count; i++)
			{
				SpriteTileSheet sheet = _tileMaps[i];
				
				if(sheet.Name == name) return sheet;
			}
			
			return null;
		}

		public bool SpriteExists(string id)
		{
			return (FindSprite(id) != null);
		}

		/// <summary>
		/// Sheets are searched in list order and the first match is returned. Sheets whose atlas is
		/// not loaded are skipped, so a sprite in an unloaded atlas reads as missing. When the
		/// sheet list is null, the editor gets one chance to initialize it through
		/// ResourceCollector before the method retries; otherwise it throws.
		/// </summary>
		public SpriteType FindSprite(string id)
		{
			if(_sheets == null)
			{
				//check editor
				if(Application.isEditor)
				{
					ResourceCollector.CheckInitialized();

					if(_sheets != null) return FindSprite(id);
				}

				throw new Exception("SpriteDatabase is not initialized.");
			}

			for(int i=0; i<_sheets.Count; i++)
			{
				var sheet = _sheets[i];

				if(!sheet.SpriteAtlas.IsLoaded) continue;

				var type = sheet.FindSpriteType(id);

				if(type != null) return type;
			}
			
			return null;
		}
		
		/// <summary>
		/// Unlike FindSprite, this also searches sheets whose atlas is not loaded. The warning is
		/// logged only in the editor.
		/// </summary>
		public SpriteAnimation FindAnimation(string id)
		{
			for(int i=0; i<_sheets.Count; i++)
			{
				var anim = _sheets[i].FindSpriteAnimation(id);
				
				if(anim != null) return anim;
			}
			
			if(Application.isEditor)
			{
				Debug.LogWarning("Couldn't find sprite animation type \""+id+"\".");
			}

			return null;
		}
		
		public SpriteAtlasAsset FindAtlas(string name)
		{
			for(int i=0; i<_spriteAtlases.Count; i++)
			{
				SpriteAtlasAsset sa = _spriteAtlases[i];
				if(sa.Name == name) return sa;
			}
			return null;
		}
		
		/// <summary>
		/// Atlas materials are checked first, in list order. When none matches, the lookup falls
		/// back to ResourceDatabase.Current. A null or empty name returns null at once.
		/// </summary>
		public Material FindMaterial(string name)
		{
			if(string.IsNullOrEmpty(name)) return null;
			
			for(int i=0; i<_spriteAtlases.Count; i++)
			{
				var sa = _spriteAtlases[i];
				
				var mat = sa.FindMaterial(name);
				
				if(mat!=null) return mat;
			}
			
			return ResourceDatabase.Current.TryFindMaterial(name);
		}
		
		public void SearchSprites(string searchString, bool ignoreCase, IList<SpriteType> result)
		{
			// The search string is lowercased once here, and each sheet receives the ignoreCase
			// flag for its own comparison.
			if(ignoreCase) searchString = searchString.ToLower();

			foreach(var sheet in _sheets)
			{
				sheet.SearchSprites(searchString, ignoreCase, result);
			}
		}

		/*** RESOURCE COLLECTION IMPLEMENTATION ***/

		public string Name { get { return "Sprites"; } }

		public Type ResourceType { get { return SpriteDataType; } }
		
		public string ResourceTypeName { get { return "spriteatlasasset"; } }
		
		public int GetValidResourcesCount() { throw new NotSupportedException(); }
		
		public void RemoveResource(string id) { throw new NotSupportedException(); }

		public void RemoveResource(object resource) { throw new NotSupportedException(); }

		/// <summary>
		/// Throws for an empty id or a missing sprite, whereas the TryFind members return null or
		/// false for a missing sprite.
		/// </summary>
		public SpriteType Find(string id)
		{
			if(string.IsNullOrEmpty(id)) throw new Exception("Null id string.");
			
			var r = FindSprite(id);
			
			if(r == null) throw new Exception("Couldn't find sprite \""+id+"\"");
			
			return r;
		}

		public SpriteType TryFind(string id) { return FindSprite(id); }
		
		public bool TryFind(string id, out SpriteType resource)
		{
			resource = FindSprite(id);
			
			return resource != null;
		}

		public string GetId(SpriteType resource)
		{
			return resource.Id;
		}

		public SpriteType this[string id] { get { return FindSprite(id); } }

		/// <summary>
		/// Always reads as null, and the setter throws.
		/// </summary>
		public SpriteType DefaultPlaceholder { get { return null; } set { throw new NotSupportedException(); } }

		/// <summary>
		/// Adds every sprite type of every sheet, including sheets whose atlas is not loaded.
		/// </summary>
		public void ListResources(ICollection<object> collection)
		{
			for(int i=0; i<_sheets.Count; i++)
			{
				var sheet = _sheets[i];
				var sl = sheet.SpriteTypes;
				for(int j=0; j<sl.Count; j++) collection.Add(sl[j]);
			}
		}

		public void ListResources(ICollection<object> collection, ITypeChecker typeChecker)
		{
			for(int i=0; i<_sheets.Count; i++)
			{
				var sheet = _sheets[i];
				var sl = sheet.SpriteTypes;
				for(int j=0; j<sl.Count; j++)
				{
					var s = sl[j];
					if(typeChecker.CheckTypeOf(s))
						collection.Add(s);
				}
			}
		}

		public void SearchContains(string search, ICollection<object> matches)
		{
			for(int i=0; i<_sheets.Count; i++)
			{
				var sheet = _sheets[i];
				var sl = sheet.SpriteTypes;
				for(int j=0; j<sl.Count; j++)
				{
					var s = sl[j];
					if(s.Id.ContainsAnyCase(search))
						matches.Add(s);
				}
			}
		}

		public void SearchContains(string search, ICollection<object> matches, ITypeChecker typeChecker)
		{
			for(int i=0; i<_sheets.Count; i++)
			{
				var sheet = _sheets[i];
				var sl = sheet.SpriteTypes;
				for(int j=0; j<sl.Count; j++)
				{
					var s = sl[j];
					if(GetId(s).ContainsAnyCase(search) && typeChecker.CheckTypeOf(s))
						 matches.Add(s);
				}
			}
		}

		#region IResourceCollection implementation

		public object FindResource(string id) { return Find(id); }

		public object TryFindResource(string id) { return FindSprite(id); }

		/// <summary>
		/// The first sheet whose name is a prefix of id decides the result, even if its ends-with
		/// lookup returns null. Later sheets are not tried, so with sheets "Hero" and "HeroB", the
		/// id "HeroBRun" is resolved by "Hero".
		/// </summary>
		public object TryFindResource(string id, int startIndex)
		{
			for(int i=0; i<_sheets.Count; i++)
			{
				if(id.StartsWith(_sheets[i].Name)) return _sheets[i].FindSpriteTypeEndsWith(id);
			}

			return null;
		}

		public bool TryFindResource(string id, out object resource)
		{
			resource = FindSprite(id);

			return resource != null;
		}

		public string GetResourceId(object resource) { return (resource as SpriteType).Id; }

		public object GetResource(int index) { throw new NotSupportedException(); }

		public bool ContainsResource(object item) { return Contains(item as SpriteType); }
		#endregion

		#region ICollection<SpriteType> implementation

		/// <summary>
		/// Looks the item up by its Id through FindSprite, so an item that is not present returns
		/// false.
		/// </summary>
		public bool Contains(SpriteType item) { return FindSprite(item.Id) == item; }

		public int IndexOfResource(object resource) { throw new NotSupportedException(); }

		public void AddResource(object item) { throw new NotSupportedException(); }

		public void Add(SpriteType item) { throw new NotSupportedException(); }

		public void AddRange(ICollection<SpriteType> collection) { throw new NotSupportedException(); }

		public void Clear() { throw new NotSupportedException(); }

		public void CopyTo(SpriteType[] array, int arrayIndex) { throw new NotSupportedException(); }

		public bool Remove(SpriteType item) { throw new NotSupportedException(); }

		/// <summary>
		/// Recomputed on every read; for example, sheets holding 10 and 5 sprite types give 15.
		/// </summary>
		public int Count
		{
			get
			{
				int i = 0;
				for(int j=0; j<_sheets.Count; j++) i+= _sheets[j].SpriteTypes.Count;
				return i;
			}
		}

		public int ICount { get { return Count; } }

		public bool IsReadOnly { get { return false; } }
		#endregion

		#region IEnumerable<SpriteType> implementation

		public IEnumerator<SpriteType> GetEnumerator() { throw new NotSupportedException(); }

		IEnumerator IEnumerable.GetEnumerator() { throw new NotSupportedException(); }
		#endregion
	}
}
