/*
 * Scene-level manager that makes itself the static Current on Awake or OnEnable when none exists,
 * then builds the resource database, sprite database, physic material lookup and pool collector,
 * and loads the global resource packages. Disabling, destroying or quitting calls the static
 * Dispose. Dispose disposes the resource database and clears Current along with the singletons of
 * the pool, sprite database and audio collector. The static projectile hit and ricochet helpers go
 * through Current to the matching physic material or to the projectile lookup. CheckInitialized
 * lets other code find and initialize a collector in the scene when needed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Rapid.Sprites;

namespace Rapid.Unity
{
	[AddComponentMenu("Rapid/Managers/Resource Collector")]
	public class ResourceCollector : MonoBehaviour
	{
		public bool DebugMessages = true;
		public bool ThrowExceptions = true;
		/// <summary>
		/// When false, this class leaves PoolCollector.Current untouched during Initialize.
		/// </summary>
		[SerializeField]
		protected bool InitializePoolManager = true;

		/// <summary>
		/// The pool manager
		/// </summary>
		private PoolCollector _poolmanager = null;

		/// <summary>
		/// Only guards the dispose debug message; Initialize resets it, so the message appears once
		/// per initialize cycle.
		/// </summary>
		private bool _disposed = false;
		public static ResourceCollector Current = null;
		private static bool _initialized = false;
		/// <summary>
		/// Keyed by the PhysicMaterial's instance ID, filled by LinkPhysicMaterial and read by
		/// FindPhysicMaterialExtended.
		/// </summary>
		protected Dictionary<int, PhysicMaterialExtended> _physicMaterialLookup = null;

		[SerializeField]
		private bool _usePhysicsMaterialLookup = true;
		public bool InitializeAllResourceCollections = false;

		IResourceDatabase _resourceDatabase;

		[SerializeField]
		[HideInInspector]
		public List<Pool> Pools;
		[HideInInspector]
		[SerializeField]
		public List<ParticleEmitterExtended> ParticleEmitters;
		[HideInInspector]
		[SerializeField]
		public List<ShurikenExtended> ShurikenParticles;
		[SerializeField]
		[HideInInspector]
		public List<SpriteParticleEmitter> SpriteParticleEmitters;
		[SerializeField]
		[HideInInspector]
		public List<GameObject> Effects;
		[HideInInspector]
		[SerializeField]
		public List<PhysicMaterialExtended> PhysicMaterials;
		[SerializeField]
		public ProjectileLookup ProjectileLookup;
		[SerializeField]
		[HideInInspector]
		public List<ResourcePackageAsset> GlobalResources;
		[HideInInspector]
		[SerializeField]
		public List<Material> Materials;
		[HideInInspector]
		[SerializeField]
		public List<AnimationClip> Animations;
		[SerializeField]
		[HideInInspector]
		public List<AudioClip> AudioClips;
		[HideInInspector]
		[SerializeField]
		public List<Texture2D> Texture2Ds;
		[SerializeField]
		[HideInInspector]
		public List<Texture3D> Texture3Ds;
		[SerializeField]
		protected Texture2D DefaultTexture2D;
		[SerializeField]
		protected Material DefaultMaterial;
		[SerializeField]
		protected Shader DefaultShader;
		public PhysicMaterialExtended DefaultPhysicMaterial;

		public static void Dispose ()
		{
			// Current is captured before DisposeSingletons nulls it, so that instance can still be
			// disposed afterwards.
			ResourceCollector buffer = ResourceCollector.Current;

			if (Rapid.Unity.ResourceDatabase.Current != null)
				Rapid.Unity.ResourceDatabase.Current.Dispose ();

			DisposeSingletons ();

			// Dispose acts on whichever collector is Current, not on the instance that triggered
			// it.
			if (buffer != null)
				buffer.DisposeInstance ();
		}

		static void DisposeSingletons ()
		{
			ResourceCollector.Current = null;
			ResourceCollector._initialized = false;
			Rapid.Unity.ResourceDatabase.Current = null;
			PoolCollector.Current = null;
			SpriteDatabase.Current = null;
			AudioEffectCollector._current = null;
		}


		protected virtual void DisposeInstance ()
		{
			_poolmanager = null;
			_resourceDatabase = null;
			_physicMaterialLookup = null;

			// Runs the static reset again, so an instance disposed on its own still clears the
			// shared singletons.
			DisposeSingletons ();

			if (!_disposed && DebugMessages) {
				_disposed = true;

				// Any exception while building or printing the message is swallowed, so disposal
				// never fails because of logging.
				try {
					String typeName = GetType ().ToString ();
					Print (typeName + ".Dispose()");
				} catch {
				}
			}
		}

		private static void Print (string message)
		{
			ResourceCollector.Print (message, false);
		}

		private static void Print (string message, bool warning)
		{
            // Print only logs inside the editor.
            if (!UnityEngine.Application.isEditor)
                return;

			if (warning)
				Debug.LogWarning (message);
			else
				Debug.Log (message);
		}

		public static void CheckInitialized ()
		{
			if (ResourceCollector._initialized && ResourceCollector.Current != null)
				return;

			if (ResourceCollector.Current == null) {
				// When several collectors exist, the first object Unity returns is used.
				object[] objects = FindObjectsOfType (typeof(ResourceCollector));

				if (objects != null && objects.Length > 0)
					ResourceCollector.Current = (ResourceCollector)objects [0];
			}

			if (ResourceCollector.Current == null) {
				Debug.LogWarning ("Unable to locate ResourceManager");
				return;
			}

			ResourceCollector.Current.Initialize ();
		}

		public IResourceDatabase ResourceDatabase {
			get {
				return _resourceDatabase;
			}
		}

		public void LinkPhysicMaterial (PhysicMaterialExtended mat)
		{
			// The lookup dictionary exists only after Initialize has run in play mode with
			// _usePhysicsMaterialLookup on, so calling this earlier fails on the null dictionary.
			mat.InitializeProjectileLookup (ProjectileLookup);

			if (_usePhysicsMaterialLookup)
				_physicMaterialLookup.Add (mat.Material.GetInstanceID (), mat);
		}


		internal void Initialize ()
		{
			// Current and _initialized are set before the play-mode check, so outside play mode
			// the collector counts as initialized although nothing below was built.
			Current = this;
			ResourceCollector._initialized = true;
			this._disposed = false;

			if (DebugMessages)
				Print (this.GetType ().ToString () + ".Initialize()");

            if (!UnityEngine.Application.isLoadingLevel && !Application.isPlaying) {
                if (DebugMessages)
                    Print("Ignored initializing " + this.GetType().ToString() + " (application not running)");
                return;
            }

			if (DebugMessages)
				Print ("Initializing Resource Database");

			// The database must exist before AddPackageAssets below; subclasses choose its type
			// through CreateResourceDatabase.
			_resourceDatabase = CreateResourceDatabase();

            this.InitializeSprites();

			if (DebugMessages)
				Print ("Adding Physic Materials");

			if (_usePhysicsMaterialLookup)
				_physicMaterialLookup = new Dictionary<int, PhysicMaterialExtended> ();

			if (InitializePoolManager) {
				if (DebugMessages)
					Print ("Initializing PoolManager");
				_poolmanager = new PoolCollector ();
				PoolCollector.Current = _poolmanager;
			}

            _resourceDatabase.AddPackageAssets(GlobalResources);

            // In builds each package asset is destroyed once it has been handed to the database
            // and the list is emptied, so a later Initialize adds none; the editor keeps the list.
            if (!Application.isEditor)
            {
                for (int i = 0; i < GlobalResources.Count; i++)
                {
                    UnityEngine.Object.Destroy(GlobalResources[i]);
                    GlobalResources[i] = null;
                }
                GlobalResources.Clear();
            }

            if (DefaultPhysicMaterial != null)
                DefaultPhysicMaterial.Initialize();

            // PhysicMaterials and ProjectileLookup must be assigned, because they are used without
            // null checks.
            for (int i = 0; i < PhysicMaterials.Count; i++)
                PhysicMaterials[i].Initialize();

            ProjectileLookup.Initialize();

			if (DebugMessages)
				Print ("Done initializing " + this.GetType ().ToString ());
		}

        public void InitializeSprites()
        {
            Print("Initializing SpriteDatabase");

            // An existing sprite database is reused across Initialize calls and made the static
            // SpriteDatabase.Current.
            _spriteDatabase = _spriteDatabase ?? new Rapid.Sprites.SpriteDatabase();

            Rapid.Sprites.SpriteDatabase.Current = _spriteDatabase as Rapid.Sprites.SpriteDatabase;

            _spriteDatabase.ResolutionId = AtlasResolutionID;

            if (SpriteCameraSettings == null)
                SpriteCameraSettings = new List<SpriteCameraSetting>(2);

            // With no settings configured, a single entry for Camera.main is added; that camera is
            // null if no camera is tagged main.
            if (SpriteCameraSettings.Count <= 0)
                SpriteCameraSettings.Add(new SpriteCameraSetting(Camera.main));

            _spriteDatabase.SetCameras(SpriteCameraSettings, null);
        }

		private Rapid.Sprites.SpriteDatabase _spriteDatabase = null;
		public List< SpriteCameraSetting> SpriteCameraSettings = null;
		public int AtlasResolutionID = 0;

        protected virtual IResourceDatabase CreateResourceDatabase()
        {
            ResourceDatabase res = new ResourceDatabase();
            return res;
        }

		protected virtual void OnEnable ()
		{
			// Awake and OnEnable both take over only when no collector is current; because
			// OnDisable clears Current, enabling again reruns Initialize.
			if (ResourceCollector.Current != null)
				return;

			ResourceCollector.Current = this;
			this.Initialize ();
		}

		protected virtual void Awake ()
		{
			if (ResourceCollector.Current != null)
				return;

			ResourceCollector.Current = this;
			this.Initialize ();
		}

		protected virtual void OnDisable ()
		{
			Dispose ();
		}

		protected virtual void OnDestroy ()
		{
			Dispose ();
		}

		protected virtual void OnApplicationQuit ()
		{
			Dispose ();
		}

		public PhysicMaterialExtended FindPhysicMaterialExtended (PhysicMaterial sourceMat)
		{
			// Returns null when the lookup is off or not built yet, or when the material was never
			// linked.
			if (sourceMat == null || _physicMaterialLookup == null)
				return null;

			PhysicMaterialExtended buffer;
			_physicMaterialLookup.TryGetValue (sourceMat.GetInstanceID (), out buffer);

			return buffer;
		}

		public static void OnProjectileHit (ref RaycastHit hit, int bulletCode)
		{
			// Needs Current. Colliders whose material is not linked are ignored. The rotation
			// turns world up onto the surface normal.
			PhysicMaterialExtended matData = Current.FindPhysicMaterialExtended (hit.collider.sharedMaterial);

			if (matData == null)
				return;

			matData.OnProjectileHit (bulletCode, hit.point, Quaternion.FromToRotation (Vector3.up, hit.normal));
		}

		public static void OnRicochet (int projectileCode, ref RaycastHit hit)
		{
			// The three ricochet overloads all forward to the current collector's projectile
			// lookup and need Current to be set.
			Current.ProjectileLookup.OnRicochet (projectileCode, ref hit);
		}

		public static void OnRicochet (int projectileCode, Vector3 point, Vector3 normal)
		{
			Current.ProjectileLookup.OnRicochet (projectileCode, point, normal);
		}

		public static void OnRicochet (int projectileCode, Vector2 point, Vector2 normal)
		{
			Current.ProjectileLookup.OnRicochet (projectileCode, point, normal);
		}
	}
}
