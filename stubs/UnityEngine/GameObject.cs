// Stand-in for the Unity engine (UnityEngine): GameObject. Only the members the project's code calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true;
		int _layer;
		string _tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Engine.RegisterGameObject(this);
			_transform = (Transform)AddComponentRaw(typeof(Transform));
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!_activeSelf || _destroyed) return false;
				Transform p = _transform._parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			Engine.RefreshActive(this);
		}

		public int layer
		{
			get { return _layer; }
			// Any int is kept as the layer here, unlike Unity, which accepts only layers 0 to 31
			// and logs an error for any other value.
			set { _layer = value; }
		}

		public string tag
		{
			get { return _tag; }
			// Any string is accepted as a tag in this stub and null becomes "Untagged", unlike
			// Unity, which rejects a tag that is not defined in its tag manager.
			set { _tag = value ?? "Untagged"; }
		}

		/// <summary>
		/// A tag that is not defined just gives false here, unlike Unity, which logs an error for
		/// it.
		/// </summary>
		public bool CompareTag(string tag) { return _tag == tag; }

		// Adds a component without Awake/OnEnable (used by the constructor and Instantiate).
		internal Component AddComponentRaw(Type type)
		{
			GameObject prev = Engine._constructingOwner;
			Engine._constructingOwner = this;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			finally { Engine._constructingOwner = prev; }
			c._gameObject = this;
			_components.Add(c);
			Engine.RegisterComponent(c);
			return c;
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			}
			Component c = AddComponentRaw(componentType);
			FillSerialized(c);
			Engine.ComponentAdded(c);
			return c;
		}

		// As Unity's serializer does for a new script: null serialized arrays, lists and [Serializable]
		// class fields get empty instances.
		internal static void FillSerialized(object owner, int depth = 0)
		{
			if (depth > 7)
				return;
			for (Type t = owner.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			{
				foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					// Engine.Serialized leaves only serializable field types: arrays, lists, [Serializable] classes.
					if (!Engine.Serialized(f) || f.IsInitOnly || f.GetValue(owner) != null)
						continue;
					Type ft = f.FieldType;
					if (ft.IsArray)
						f.SetValue(owner, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
						f.SetValue(owner, Activator.CreateInstance(ft));
					else if (ft.IsClass && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						object value = Activator.CreateInstance(ft);
						f.SetValue(owner, value);
						FillSerialized(value, depth + 1);
					}
				}
			}
		}

		public T AddComponent<T>() where T : Component { return (T)(object)AddComponent(typeof(T)); }

		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
				if (!c._destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(string type)
		{
			foreach (Component c in _components)
				if (!c._destroyed && c.GetType().Name == type) return c;
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> r = new List<Component>();
			foreach (Component c in _components)
				if (!c._destroyed && type.IsInstanceOfType(c)) r.Add(c);
			return r.ToArray();
		}

		public T[] GetComponents<T>() where T : Component { return Engine.CastArray<T>(GetComponents(typeof(T))); }

		public Component GetComponentInChildren(Type type)
		{
			if (!activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform t in _transform._children)
			{
				c = t.gameObject.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component { return (T)(object)GetComponentInChildren(typeof(T)); }

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> r = new List<Component>();
			CollectInChildren(type, includeInactive, r);
			return r.ToArray();
		}

		internal void CollectInChildren(Type type, bool includeInactive, List<Component> r)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in _components)
				if (!c._destroyed && type.IsInstanceOfType(c)) r.Add(c);
			foreach (Transform t in _transform._children) t.gameObject.CollectInChildren(type, includeInactive, r);
		}

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return Engine.CastArray<T>(GetComponentsInChildren(typeof(T), includeInactive));
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool got = Engine.SendMessageTo(this, methodName, value);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go._transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t._parent;
					ok = t != null && t.gameObject.name == parts[i];
				}
				if (ok && rooted && t._parent != null) ok = false;
				if (ok) return go;
			}
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			MeshFilter mf = go.AddComponent<MeshFilter>();
			mf.sharedMesh = new Mesh { name = type.ToString() };
			// Every primitive gets unit-cube bounds in this stub, while Unity's plane mesh spans
			// 10 by 10 units.
			mf.sharedMesh.bounds = new Bounds(Vector3.zero, Vector3.one);
			go.AddComponent<MeshRenderer>();
			// Every primitive but a capsule gets a BoxCollider in this stub, unlike Unity, which
			// gives a sphere a SphereCollider and a plane or quad a MeshCollider.
			if (type == PrimitiveType.Capsule) go.AddComponent<CapsuleCollider>();
			else go.AddComponent<BoxCollider>();
			return go;
		}

		internal override void DestroyNow() { Engine.DestroyGameObject(this); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}
}
