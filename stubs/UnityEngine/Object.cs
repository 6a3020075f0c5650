// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object. Only the members the project's code calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		internal int _instanceId = ++_nextId;
		internal bool _destroyed;
		internal bool _destroyQueued;
		string _name = "";

		public virtual string name
		{
			get { return _name; }
			set { _name = value ?? ""; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return _instanceId; }

		public override int GetHashCode() { return _instanceId; }

		// A destroyed object equals null; otherwise only itself.
		public override bool Equals(object other)
		{
			if (ReferenceEquals(this, other)) return true;
			return other == null && _destroyed;
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }

		public static implicit operator bool(Object o) { return Alive(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool aa = Alive(a), bb = Alive(b);
			if (!aa || !bb) return aa == bb;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// Copy used by Instantiate for objects that are neither GameObjects nor components.
		internal virtual Object CloneAsset()
		{
			Object c = (Object)MemberwiseClone();
			c._instanceId = ++_nextId;
			c._destroyQueued = false;
			return c;
		}

		// Called when the object is really destroyed (end of frame or DestroyImmediate).
		internal virtual void DestroyNow() { _destroyed = true; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			Engine.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (!Alive(obj)) return;
			obj.DestroyNow();
		}

		// No level is loaded in the stand-in (the player only reports Engine.RequestedLevel): nothing to keep.
		public static void DontDestroyOnLoad(Object target)
		{
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Instantiate(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Instantiate(original, position, rotation);
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = Engine.FindObjects(type, false);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return Engine.FindObjects(type, false);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.CastArray<T>(Engine.FindObjects(typeof(T), false));
		}
	}
}
