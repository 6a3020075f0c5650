using System.Collections.Generic;
using UnityEngine;

namespace Rapid.Unity
{
	/// <summary>
	/// Component lookups on GameObjects by class or interface, and layer tests.
	/// </summary>
	public static class GameObjectExtensions
	{
		public static T GetOrAddComponent<T>(this GameObject go) where T : Component
		{
			T c = go.GetComponent<T>();
			if (c == null) c = go.AddComponent<T>();
			return c;
		}

		/// <summary>
		/// All components of the object.
		/// </summary>
		public static Component[] GetComponents(this GameObject go)
		{
			return go.GetComponents<Component>();
		}

		/// <summary>
		/// The first component that is (or implements) T, or null.
		/// </summary>
		public static T GetInheritedType<T>(this GameObject go) where T : class
		{
			Component[] components = go.GetComponents<Component>();
			for (int i = 0; i < components.Length; i++)
			{
				T c = components[i] as T;
				if (c != null) return c;
			}
			return null;
		}

		/// <summary>
		/// Every component that is (or implements) T.
		/// </summary>
		public static List<T> GetInterfaces<T>(this GameObject go) where T : class
		{
			List<T> list = new List<T>();
			Component[] components = go.GetComponents<Component>();
			for (int i = 0; i < components.Length; i++)
			{
				T c = components[i] as T;
				if (c != null) list.Add(c);
			}
			return list;
		}

		/// <summary>
		/// The T components of the object and of all its children, depth first.
		/// </summary>
		public static List<T> GetComponentsRecursive<T>(this GameObject go) where T : Component
		{
			List<T> list = new List<T>();
			AddComponentsRecursive(go.transform, list);
			return list;
		}

		static void AddComponentsRecursive<T>(Transform t, List<T> list) where T : Component
		{
			list.AddRange(t.GetComponents<T>());
			for (int i = 0; i < t.childCount; i++)
				AddComponentsRecursive(t.GetChild(i), list);
		}

		/// <summary>
		/// Every component of the object and of all its children, depth first, that is (or implements) T.
		/// </summary>
		public static List<T> GetInterfacesRecursive<T>(this GameObject go) where T : class
		{
			List<T> list = go.GetInterfaces<T>();
			for (int i = 0; i < go.transform.childCount; i++)
				list.AddRange(go.transform.GetChild(i).gameObject.GetInterfacesRecursive<T>());
			return list;
		}

		/// <summary>
		/// The world bounds around the renderers of the object and its children; an empty box at the object
		/// when it has none.
		/// </summary>
		public static Bounds GetRendererBoundsInChildren(this GameObject go, bool includeInactive)
		{
			Renderer[] renderers = go.GetComponentsInChildren<Renderer>(includeInactive);
			if (renderers.Length == 0) return new Bounds(go.transform.position, Vector3.zero);
			Bounds b = renderers[0].bounds;
			for (int i = 1; i < renderers.Length; i++)
			{
				Bounds r = renderers[i].bounds;
				b.SetMinMax(Vector3.Min(b.min, r.min), Vector3.Max(b.max, r.max));
			}
			return b;
		}

		public static bool LayerInMask(this GameObject go, int mask)
		{
			return mask.GetFlagAt(go.layer);
		}
	}
}
