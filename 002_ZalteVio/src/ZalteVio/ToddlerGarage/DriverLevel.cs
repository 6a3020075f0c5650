/*
 * Places props, puddles, collidables and items on a rotating CylinderWorld road. Each spawn type
 * cycles round-robin through its own list of SpawnLines and picks a random point along the chosen
 * line. That point is projected onto the road collider by a raycast along -z, then moved by the
 * line's GroundOffset. Every spawned object is parented to the road, so it turns with it. Load
 * must run before any spawning, because the sprite sheets it resolves are read by the spawn
 * methods; Unload clears them again.
 */
using System.Collections.Generic;
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio.ToddlerGarage
{
	/// <summary>
	/// Segment between two scene transforms, used as a range of candidate spawn positions.
	/// </summary>
	[System.Serializable]
	public class SpawnLine
	{
		public Transform Point1;
		public Transform Point2;
		public float GroundOffset;

		/// <summary>
		/// Linear interpolation from Point1 to Point2 at a uniform random fraction in [0, 1].
		/// </summary>
		public Vector3 GetRandomSpawnPoint()
		{
			var p1 = Point1.position;
			return p1 + (Point2.position - p1) * Random.Range(0, 1f);
		}

		/// <summary>
		/// Same interpolation, but with the fraction drawn from [minPercent, maxPercent].
		/// </summary>
		public Vector3 GetRandomSpawnPoint(float minPercent, float maxPercent)
		{
			var p1 = Point1.position;
			return p1 + (Point2.position - p1) * Random.Range(minPercent, maxPercent);
		}

		public void DebugDraw(Color colr)
		{
			Debug.DrawLine(Point1.position, Point2.position, colr);
		}
	}

	public class DriverLevel : MonoExtended
	{
		/// <summary>
		/// Round-robin cursors start at -1 so that the first pre-increment selects index 0.
		/// </summary>
		private int _lastSpawn = -1;
		private int _lastItemSpawn = -1;
		private int _lastPuddleSpawn = -1;
		/// <summary>
		/// Counts regular-prop spawns between buoyancy props; compared with SpawnBuoyancyPropsRatio
		/// in SpawnProp.
		/// </summary>
		private int _spawnBuoyancyTicker;

		public string SpriteAtlas;
		public string SpriteAtlasBuoyancy;
		public string SpriteAtlasCollidable;
		public string[] OtherSpriteAtlases;

		public float SpawnRateScale = 1f;
		public bool SpawnsBirds = true;
		public bool SpawnsPuddles = true;
		public float PuddleSpawnInterval = 17f;

		public CylinderWorld Road;

		public List<SpawnLine> SpawnLines;
		public List<SpawnLine> ItemSpawnLines;
		public List<SpawnLine> PuddleSpawnLines;

		public PoolReference MudSplashPool;
		public PoolReference PropPoolCollidable;

		public SpriteSheet SpriteSheet { get; protected set; }
		public SpriteSheet SpriteSheetBuoyancy { get; protected set; }
		public SpriteSheet SpriteSheetCollidable { get; protected set; }

		public string GarageHousePath = string.Empty;

		public float HitDist = 1.4f;

		public int SpawnBuoyancyPropsRatio = 2;

		/// <summary>
		/// Pre-fills the road by spawning one prop per spawn line, then turning the road back by
		/// one interval, until 180 degrees are covered. With SpawnRateScale 1 the interval is 1.6,
		/// so the loop runs 113 times (112 × 1.6 = 179.2 is still below 180), adds 113 ×
		/// SpawnLines.Count objects to objs, and turns the road 180.8 degrees in all.
		/// </summary>
		public void WarmUp(List<IPooled> objs, PoolReference propPool, PoolReference buoyancyPool)
		{
			int lines = SpawnLines.Count;

			float spawned = 0;
			float spawnInterval = 1.6f / SpawnRateScale;

			while (spawned < 180f)
			{
				for (int i = 0; i < lines; i++) { objs.Add(SpawnProp(propPool, buoyancyPool)); }
				Road.Rotate(-spawnInterval);
				spawned += spawnInterval;
			}
		}

		/// <summary>
		/// The main atlas is always loaded. The buoyancy and collidable atlases load only when
		/// named, and their sheets stay null otherwise. That null is what SpawnProp and
		/// SpawnCollidable check to choose their behaviour.
		/// </summary>
		public void Load()
		{
			if (!ResourceDatabase.Current.LoadSpriteAtlas(SpriteAtlas))
				UnityEngine.Debug.LogWarning("Could not load sprite atlas " + SpriteAtlas);

			SpriteSheet = SpriteDatabase.Current.FindSheet(SpriteAtlas);

			if (!string.IsNullOrEmpty(SpriteAtlasBuoyancy))
			{
				if (!ResourceDatabase.Current.LoadSpriteAtlas(SpriteAtlasBuoyancy))
					UnityEngine.Debug.LogWarning("Could not load sprite atlas " + SpriteAtlasBuoyancy);

				SpriteSheetBuoyancy = SpriteDatabase.Current.FindSheet(SpriteAtlasBuoyancy);
			}

			if (!string.IsNullOrEmpty(SpriteAtlasCollidable))
			{
				if (!ResourceDatabase.Current.LoadSpriteAtlas(SpriteAtlasCollidable))
					UnityEngine.Debug.LogWarning("Could not load sprite atlas " + SpriteAtlasCollidable);

				SpriteSheetCollidable = SpriteDatabase.Current.FindSheet(SpriteAtlasCollidable);
			}

			// Results for these extra atlases are not checked, and no sheet is kept for them.
			foreach (var atlas in OtherSpriteAtlases)
			{
				ResourceDatabase.Current.LoadSpriteAtlas(atlas);
			}

			MudSplashPool.Initialize(null);

			// The collidable pool is only initialized when it has an Id.
			if (!string.IsNullOrEmpty(PropPoolCollidable.Id))
			{
				PropPoolCollidable.Initialize(null);
			}
		}

		/// <summary>
		/// Unloads textures only for atlases that can still be found. The buoyancy and collidable
		/// atlases are only tried when Load resolved their sheets. Afterwards all sheets are null,
		/// so Load must run again before spawning.
		/// </summary>
		public void Unload()
		{
			if (ResourceDatabase.Current.TryFindSpriteAtlas(SpriteAtlas) != null)
			{
				ResourceDatabase.Current.TryFindSpriteAtlas(SpriteAtlas).UnloadTextures();
			}

			if (SpriteSheetBuoyancy != null
				&& ResourceDatabase.Current.TryFindSpriteAtlas(SpriteAtlasBuoyancy) != null)
			{
				ResourceDatabase.Current.TryFindSpriteAtlas(SpriteAtlasBuoyancy).UnloadTextures();
			}

			if (SpriteSheetCollidable != null
				&& ResourceDatabase.Current.TryFindSpriteAtlas(SpriteAtlasCollidable) != null)
			{
				ResourceDatabase.Current.TryFindSpriteAtlas(SpriteAtlasCollidable).UnloadTextures();
			}

			foreach (var atlas in OtherSpriteAtlases)
			{
				if (ResourceDatabase.Current.TryFindSpriteAtlas(atlas) != null)
				{
					ResourceDatabase.Current.TryFindSpriteAtlas(atlas).UnloadTextures();
				}
			}

			SpriteSheet = null;
			SpriteSheetBuoyancy = null;
			SpriteSheetCollidable = null;
		}

		/// <summary>
		/// Without a buoyancy sheet, every call spawns a regular prop. With one, the ticker spawns
		/// buoyancy props until it reaches SpawnBuoyancyPropsRatio. With ratio 2, ticker values 0
		/// and 1 give buoyancy props and 2 gives a regular prop and resets, so the pattern is two
		/// buoyancy props, then one regular prop.
		/// </summary>
		public IPooled SpawnProp(PoolReference propPool, PoolReference buoyancyPool)
		{
			var spawnPoint = GetPropRandomSpawnSurfacePoint();
			IPooled obj = null;

			SpriteType props;

			if (SpriteSheetBuoyancy != null)
			{
				if (_spawnBuoyancyTicker++ >= SpawnBuoyancyPropsRatio)
				{
					_spawnBuoyancyTicker = 0;
					props = SpriteSheet.SpriteTypes[UnityEngine.Random.Range(0, SpriteSheet.SpriteTypes.Count)];
					obj = propPool.SpawnGet(spawnPoint);
				}
				else
				{
					obj = buoyancyPool.SpawnGet(spawnPoint);
					props = SpriteSheetBuoyancy.SpriteTypes[UnityEngine.Random.Range(0, SpriteSheetBuoyancy.SpriteTypes.Count)];
				}
			}
			else
			{
				props = SpriteSheet.SpriteTypes[UnityEngine.Random.Range(0, SpriteSheet.SpriteTypes.Count)];
				obj = propPool.SpawnGet(spawnPoint);
			}

			// The sprite type is set before Spawn and before parenting to the road.
			var sprite = obj.GetComponent<Rapid.Sprites.Sprite>();
			sprite.SetType(props);
			obj.Spawn();

			obj.transform.parent = Road.transform;

			// Only objects that are themselves PropBuoyancy get Init with the projected spawn
			// point.
			var buoyantObj = obj as PropBuoyancy;
			if (buoyantObj != null)
			{
				buoyantObj.Init(spawnPoint);
			}

			return obj;
		}

		/// <summary>
		/// Puddles share _lastPuddleSpawn with SpawnCollidable, so the two calls advance one common
		/// cursor over PuddleSpawnLines.
		/// </summary>
		public IPooled SpawnPuddle(PoolReference propPool)
		{
			//Pick a spawn spot
			if (++_lastPuddleSpawn >= PuddleSpawnLines.Count)
				_lastPuddleSpawn = 0;

			var spawnLine = PuddleSpawnLines[_lastPuddleSpawn];
			var spawnPoint = spawnLine.GetRandomSpawnPoint();

			var surfacePoint = GetSurfacePoint(spawnPoint);
			surfacePoint.z += spawnLine.GroundOffset;

			var obj = propPool.SpawnGet(surfacePoint);
			obj.Spawn();

			obj.transform.parent = Road.transform;
			// Points the object's local up axis along world +z, opposite to the projection
			// raycast.
			obj.transform.up = Vector3.forward;

			return obj;
		}

		/// <summary>
		/// Uses the puddle lines and puddle cursor. The sprite type comes from the collidable sheet
		/// when one was loaded; otherwise the prefab's own sprite is initialized.
		/// </summary>
		public IPooled SpawnCollidable(PoolReference propPool)
		{
			//Pick a spawn spot
			if (++_lastPuddleSpawn >= PuddleSpawnLines.Count)
				_lastPuddleSpawn = 0;

			var spawnLine = PuddleSpawnLines[_lastPuddleSpawn];
			var spawnPoint = spawnLine.GetRandomSpawnPoint();

			var surfacePoint = GetSurfacePoint(spawnPoint);
			surfacePoint.z += spawnLine.GroundOffset;

			var obj = propPool.SpawnGet(surfacePoint);

			var sprite = obj.GetComponent<Rapid.Sprites.Sprite>();
			if (SpriteSheetCollidable != null)
			{
				var prop = SpriteSheetCollidable.SpriteTypes
					[UnityEngine.Random.Range(0, SpriteSheetCollidable.SpriteTypes.Count)];
				sprite.SetType(prop);
			}
			else
			{
				sprite.TryInitialize();
			}

			obj.Spawn();

			obj.transform.parent = Road.transform;
			// Rotation is reset after parenting, so the collidable keeps world-aligned axes at
			// spawn time.
			obj.transform.rotation = Quaternion.identity;

			var buoyantObj = obj.GetComponent<PropBuoyancy>();
			if (buoyantObj != null)
			{
				buoyantObj.Init(surfacePoint);
			}

			return obj;
		}

		/// <summary>
		/// Items cycle through ItemSpawnLines with their own cursor and are oriented like puddles.
		/// No sprite type is set here.
		/// </summary>
		public IPooled SpawnItem(PoolReference itemPool)
		{
			//Pick a spawn spot
			if (++_lastItemSpawn >= ItemSpawnLines.Count)
				_lastItemSpawn = 0;

			var spawnLine = ItemSpawnLines[_lastItemSpawn];
			var spawnPoint = spawnLine.GetRandomSpawnPoint();

			var surfacePoint = GetSurfacePoint(spawnPoint);
			surfacePoint.z += spawnLine.GroundOffset;

			var obj = itemPool.SpawnGet(surfacePoint);

			obj.transform.parent = Road.transform;
			obj.transform.up = Vector3.forward;

			return obj;
		}

		/// <summary>
		/// Advances the prop cursor, picks a random point on that line, projects it onto the road,
		/// and adds the line's GroundOffset to z.
		/// </summary>
		public Vector3 GetPropRandomSpawnSurfacePoint()
		{
			//Pick a spawn spot
			if (++_lastSpawn >= SpawnLines.Count)
				_lastSpawn = 0;

			var spawnLine = SpawnLines[_lastSpawn];
			var spawnPoint = spawnLine.GetRandomSpawnPoint();

			var surfacePoint = GetSurfacePoint(spawnPoint);
			surfacePoint.z += spawnLine.GroundOffset;

			return surfacePoint;
		}

		/// <summary>
		/// Casts from the given point along -z for up to 5 units against the road collider only.
		/// With no collider, the input point is returned unchanged. On a miss, info stays default,
		/// so the result is (0, 0, 0).
		/// </summary>
		public Vector3 GetSurfacePoint(Vector3 from)
		{
			var collider = Road.Collider;
			if (collider == null)
				return from;

			RaycastHit info;
			collider.Raycast(new Ray(from, new Vector3(0, 0, -1)), out info, 5f); //Magic Number

			return info.point;
		}

		/// <summary>
		/// Editor gizmos: prop lines are drawn yellow, puddle lines red and item lines green.
		/// </summary>
		private void OnDrawGizmosSelected()
		{
			for (int i = 0; i < SpawnLines.Count; i++)
			{
				SpawnLines[i].DebugDraw(Color.yellow);
			}

			for (int i = 0; i < PuddleSpawnLines.Count; i++)
			{
				PuddleSpawnLines[i].DebugDraw(Color.red);
			}

			for (int i = 0; i < ItemSpawnLines.Count; i++)
			{
				ItemSpawnLines[i].DebugDraw(Color.green);
			}
		}
	}
}
