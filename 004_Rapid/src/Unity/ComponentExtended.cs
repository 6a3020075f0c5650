/*
 * Base MonoBehaviour that caches its transform and a ComponentCache and routes component lookups
 * through that cache. Placement properties read and write the cached transform, and bounds fall
 * back from renderer to collider to a zero-size box at the position. Spawning activates the object
 * and then asks the cache to call spawn on its behaviours, while DeSpawn only deactivates. Saved
 * state is the world position in XML or binary; the remaining hooks are empty virtuals for
 * subclasses.
 */
using System.IO;
using Rapid.Xml;
using UnityEngine;

namespace Rapid.Unity
{
	/// <summary>
	/// Base behaviour of the framework: cached transform and components, active state, placement,
	/// spawning and XML/binary state.
	/// </summary>
	public class ComponentExtended : MonoBehaviour, IBehaviour
	{
		[System.NonSerialized]
		protected Transform _transform;

		[System.NonSerialized]
		protected ComponentCache _cache;

		[System.NonSerialized]
		protected GameObject _prefab;

		public Transform CachedTransform
		{
			get
			{
				// Fetched on first use, so the property also works before Awake has cached it.
				if (_transform == null) _transform = transform;
				return _transform;
			}
		}

		public IComponentCache ComponentCache
		{
			get
			{
				// Adds a ComponentCache to the object when it has none, so reading this property
				// can change the object.
				if (_cache == null) _cache = gameObject.GetOrAddComponent<ComponentCache>();
				return _cache;
			}
		}

		/// <summary>
		/// The object this one was created from (set by OnCreated).
		/// </summary>
		public virtual GameObject Prefab
		{
			get { return _prefab; }
		}

		public string Name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public string UniqueName
		{
			// The name with the instance id appended, e.g. "Enemy" and id 1234 give "Enemy1234",
			// which keeps equally named objects apart.
			get { return Name + GetInstanceID(); }
		}

		public bool Active
		{
			get { return gameObject.activeSelf; }
			set { SetActive(value); }
		}

		public virtual int Layer
		{
			get { return gameObject.layer; }
			set { gameObject.layer = value; }
		}

		public virtual new Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		/// <summary>
		/// The first camera that renders this object's layer, or null.
		/// </summary>
		public Camera AppropriateCamera
		{
			get
			{
				// Cameras are tested in the order Camera.allCameras returns them, not sorted by
				// depth.
				Camera[] cameras = Camera.allCameras;
				for (int i = 0; i < cameras.Length; i++)
				{
					if (Mask.GetFlagAt(cameras[i].cullingMask, gameObject.layer)) return cameras[i];
				}
				return null;
			}
		}

		public Vector2 Position2
		{
			get { return CachedTransform.position; }
			set { CachedTransform.SetPosition(value); }
		}

		public Vector3 Position3
		{
			get { return CachedTransform.position; }
			set { CachedTransform.position = value; }
		}

		public Quaternion Rotation
		{
			get { return CachedTransform.rotation; }
			set { CachedTransform.rotation = value; }
		}

		public float RotationZ
		{
			get { return CachedTransform.eulerAngles.z; }
			// Only the z Euler angle is replaced; x and y are written back as read.
			set { Vector3 e = CachedTransform.eulerAngles; e.z = value; CachedTransform.eulerAngles = e; }
		}

		public virtual Vector2 Center2
		{
			get { return Bounds2.Center; }
		}

		public virtual Vector3 Center3
		{
			get { return Bounds3.center; }
		}

		public virtual Aabb2 Bounds2
		{
			// Derived from Bounds3, so this and Center2 also follow the renderer, then collider,
			// then position fallback.
			get { return Bounds3.Bounds2(); }
		}

		public virtual Bounds Bounds3
		{
			get
			{
				Renderer r = renderer;
				if (r != null) return r.bounds;
				Collider c = collider;
				if (c != null) return c.bounds;
				// Neither renderer nor collider: a zero-size box at the world position.
				return new Bounds(Position3, Vector3.zero);
			}
		}

		protected virtual void Awake()
		{
			CacheComponents();
		}

		public virtual void CacheComponents()
		{
			_transform = transform;
			_cache = gameObject.GetOrAddComponent<ComponentCache>();
		}

		public T GetOrAddComponent<T>() where T : Component
		{
			return ComponentCache.GetOrAddComponent<T>();
		}

		public T GetInterface<T>() where T : class
		{
			return ComponentCache.GetInterface<T>();
		}

		public bool IsInMask(int mask)
		{
			return gameObject.LayerInMask(mask);
		}

		public virtual void SetActive(bool active)
		{
			gameObject.SetActive(active);
		}

		#region Spawning

		public virtual void Spawn()
		{
			// The object is activated before the behaviours are told to spawn, so they run on an
			// active object.
			SetActive(true);
			ComponentCache.CallSpawnOnBehaviours();
		}

		public virtual void Spawn(Vector2 position)
		{
			Position2 = position;
			Spawn();
		}

		public virtual void Spawn(Vector3 position)
		{
			Position3 = position;
			Spawn();
		}

		public virtual void Spawn(float delay)
		{
			// Unity calls the parameterless Spawn by name after delay seconds, so position is not
			// changed.
			Invoke("Spawn", delay);
		}

		public virtual void DeSpawn()
		{
			SetActive(false);
		}

		public virtual void OnSpawn()
		{ }

		#endregion

		#region Cloning and references

		public virtual void OnCreated(ICloneable source)
		{
			// Only a Component source records a prefab; any other source leaves the previous
			// prefab in place.
			Component c = source as Component;
			if (c != null) _prefab = c.gameObject;
		}

		public virtual void Clone(ICloneable source)
		{ }

		public virtual void OnCloned()
		{ }

		public virtual void LoadReferences(object sender)
		{ }

		public virtual void UnloadReferences()
		{ }

		#endregion

		#region Serialization

		public virtual void Deserialized()
		{ }

		public virtual XmlNode ToXml()
		{
			return new XmlNode(GetType().Name);
		}

		public virtual void FromXml(XmlNode node)
		{ }

		/// <summary>
		/// The state node carries the position (Pool.Load places the object from it).
		/// </summary>
		public virtual XmlNode SaveStateXml()
		{
			XmlNode node = new XmlNode(GetType().Name);
			// The world position, which LoadStateXml reads back from the same attribute.
			node.CreateAttribute("Position").SetVector3(Position3);
			return node;
		}

		public virtual void LoadStateXml(XmlNode node)
		{
			XmlAttribute attribute = node.TryGetAttribute("Position");
			// Without a Position attribute the object stays where it is.
			if (attribute != null) Position3 = attribute.GetVector3();
		}

		public virtual void WriteBytes(BinaryWriter writer)
		{
			// ReadBytes must consume exactly what this writes in the same order; overrides that
			// add fields need to keep both sides matching.
			writer.Write(Position3);
		}

		public virtual void ReadBytes(BinaryReader reader)
		{
			Position3 = reader.ReadVector3();
		}

		#endregion
	}
}
