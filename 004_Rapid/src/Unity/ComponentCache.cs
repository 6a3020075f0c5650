/*
 * Caches the components of its GameObject in a list, filled in Awake and refreshed by ReCache, and
 * answers type, name and interface lookups by scanning that list in order. Generic lookups rebuild
 * a null list; the Type and string overloads do not, so they need Awake or ReCache to have run.
 * AddComponent<T> and the GetOrAdd/FindOrAdd methods append what they add; AddComponent(Type) and
 * AddComponent(string) do not.
 */
using System;
using System.Collections.Generic;
using Rapid.IO;
using UnityEngine;

namespace Rapid.Unity
{
	[AddComponentMenu("Rapid/Generic/Component Cache")]

	public class ComponentCache : MonoBehaviour, IComponentCache
	{
		#region Variables

		List<Component> _components;

		#endregion

		#region Static Functions

		/// <summary>
		/// Walks type's BaseType chain, so it matches the type and its base classes but never
		/// interfaces; a Transform passes when baseType is Component.
		/// </summary>
		public static bool Inherits(Type baseType, Type type)
		{
			if (baseType == type)
				return true;

			type = type.BaseType;
			while (type != null)
			{
				if (baseType == type)
					return true;

				type = type.BaseType;
			}

			return false;
		}

		#endregion

		#region Properties

		[SerializeIgnore]
		[HideInInspector]
		public List<Component> Components
		{
			get { return _components; }
			protected set { _components = value; }
		}

		#endregion

		#region Functions

		protected virtual void Awake()
		{
			Component[] components = gameObject.GetComponents();
			Components = new List<Component>(components);
		}

		/// <summary>
		/// Reuses an existing list instance, so code holding the list from Components sees the
		/// refreshed contents.
		/// </summary>
		public void ReCache()
		{
			Component[] components = gameObject.GetComponents();
			if (Components == null)
				Components = new List<Component>(components);
			else
			{
				Components.Clear();
				Components.AddRange(components);
			}
		}

		public Component GetComponent(int index)
		{
			return Components[index];
		}

		/// <summary>
		/// Returns the first cached component whose class is componentType or derives from it, or
		/// null.
		/// </summary>
		public Component GetComponent(Type componentType)
		{
			for (int i = 0; i < Components.Count; i++)
			{
				Component c = Components[i];
				Type type = c.GetType();
				if (Inherits(componentType, type))
					return c;
			}

			return null;
		}

		public Component GetOrAddComponent(Type componentType)
		{
			// A component added here is also put into the cache, so a later lookup finds it.
			return GetComponent(componentType) ?? Cache(gameObject.AddComponent(componentType));
		}

		/// <summary>
		/// A null result from AddComponent is returned without being cached.
		/// </summary>
		Component Cache(Component added)
		{
			if (added != null)
				Components.Add(added);
			return added;
		}

		/// <summary>
		/// The result is not appended to the list; lookups find it only after ReCache.
		/// </summary>
		public Component AddComponent(Type componentType)
		{
			return gameObject.AddComponent(componentType);
		}

		/// <summary>
		/// Exact match on Type.Name, the class name without namespace; subclasses do not match.
		/// </summary>
		public Component FindComponent(string componentName)
		{
			for (int i = 0; i < Components.Count; i++)
			{
				Component c = Components[i];
				if ((c.GetType()).Name == componentName)
					return c;
			}

			return null;
		}

		public Component FindOrAddComponent(string componentName)
		{
			// Same as above: the added component joins the cache.
			return FindComponent(componentName) ?? Cache(gameObject.AddComponent(componentName));
		}

		public Component AddComponent(string componentName)
		{
			return gameObject.AddComponent(componentName);
		}

		/// <summary>
		/// Finds a component by class or by an interface it implements.
		/// </summary>
		public object GetInterface(Type interfaceType)
		{
			for (int i = 0; i < Components.Count; i++)
			{
				Component c = Components[i];
				if (interfaceType.IsAssignableFrom(c.GetType()))
					return (object)c;
			}

			return null;
		}

		/// <summary>
		/// The as cast lets a cached subclass of T satisfy the lookup before anything is added.
		/// </summary>
		public T GetOrAddComponent<T>() where T : Component
		{
			if (Components == null)
				ReCache();

			// search existing components for one that matches T
			for (int i = 0; i < Components.Count; i++)
			{
				T c = Components[i] as T;
				if (c != null)
					return c;
			}

			// As in the Type overload, the new component is appended so later generic lookups see
			// it.
			T newComponent = gameObject.AddComponent<T>();
			Components.Add(newComponent);
			return newComponent;
		}

		public T AddComponent<T>() where T : Component
		{
			T newComponent = gameObject.AddComponent<T>();
			Components.Add(newComponent);
			return newComponent;
		}

		public T GetComponent<T>() where T : Component
		{
			if (Components == null)
				ReCache();

			for (int i = 0; i < Components.Count; i++)
			{
				T c = Components[i] as T;
				if (c != null)
					return c;
			}

			return default(T);
		}

		/// <summary>
		/// The "as" cast matches implemented interfaces, like the Type overload.
		/// </summary>
		public T GetInterface<T>() where T : class
		{
			if (Components == null)
				ReCache();

			for (int i = 0; i < Components.Count; i++)
			{
				T c = Components[i] as T;
				if (c != null)
					return c;
			}

			return default(T);
		}

		public void GetInterfaces<T>(List<T> list) where T : class
		{
			if (Components == null)
				ReCache();

			for (int i = 0; i < Components.Count; i++)
			{
				T c = Components[i] as T;
				if (c != null)
					list.Add(c);
			}
		}

		/// <summary>
		/// Calls CacheComponents on each cached IComponent in list order; the list must already
		/// exist.
		/// </summary>
		public void CallCacheOnComponents()
		{
			List<Component> _components = this.Components;
			for (int i = 0; i < _components.Count; i++)
			{
				IComponent ic = _components[i] as IComponent;
				if (ic == null)
					continue;

				ic.CacheComponents();
			}
		}

		public void CallSpawnOnBehaviours()
		{
			List<Component> _components = this.Components;
			for (int i = 0; i < _components.Count; i++)
			{
				IBehaviour ic = _components[i] as IBehaviour;
				if (ic == null)
					continue;

				ic.OnSpawn();
			}
		}

		#endregion
	}
}
