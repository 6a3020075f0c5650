/*
 * Keeps resources in a List<T> in insertion order and finds them by id through an
 * IResourceIdLookup<T>, which gives a Unity object's name or an IResource's Id. Id lookups scan
 * from index 0, so with duplicate ids the earliest item wins. The object-based IResourceCollection
 * members cast their arguments with "as T", so a value of another type reaches the list code as
 * null. Adding does not check for nulls or duplicates.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rapid.Collections
{
	/// <summary>
	/// Tells the id of a resource, so a collection can look its items up by id.
	/// </summary>
	public interface IResourceIdLookup<T>
	{
		string GetId(T resource);
	}

	/// <summary>
	/// Id of a Unity object is its name.
	/// </summary>
	public sealed class UnityResourceIdLookup<T> : IResourceIdLookup<T> where T : UnityEngine.Object
	{
		public string GetId(T resource) { return resource != null ? resource.name : null; }
	}

	/// <summary>
	/// Id of a Rapid resource is its IResource.Id.
	/// </summary>
	public sealed class RapidResourceIdLookup<T> : IResourceIdLookup<T> where T : class, IResource
	{
		public string GetId(T resource) { return resource != null ? resource.Id : null; }
	}

	/// <summary>
	/// List of resources looked up linearly by id; the first match in list order wins.
	/// </summary>
	public class ResourceCollection<T> : IResourceCollection<T>, IList<T> where T : class
	{
		private readonly List<T> _items;
		private readonly IResourceIdLookup<T> _lookup;
		private readonly string _name;

		public ResourceCollection(string name, int capacity, IResourceIdLookup<T> lookup)
		{
			_name = name;
			// A negative capacity becomes 0, which List<T> accepts instead of throwing
			// ArgumentOutOfRangeException.
			_items = new List<T>(Math.Max(capacity, 0));
			_lookup = lookup;
		}

		public string Name { get { return _name; } }
		public Type ResourceType { get { return typeof(T); } }
		/// <summary>
		/// Lower-cased short type name, for example a T of Texture2D gives "texture2d".
		/// </summary>
		public string ResourceTypeName { get { return typeof(T).Name.ToLowerInvariant(); } }
		public int ICount { get { return _items.Count; } }
		public int Count { get { return _items.Count; } }
		public bool IsReadOnly { get { return false; } }
		public T DefaultPlaceholder { get; set; }

		public T this[int index] { get { return _items[index]; } set { _items[index] = value; } }
		/// <summary>
		/// Returns null only when the id is missing and no DefaultPlaceholder has been set.
		/// </summary>
		public T this[string id] { get { return TryFind(id) ?? DefaultPlaceholder; } }

		/// <summary>
		/// A Unity object counts only while it is not destroyed.
		/// </summary>
		static bool IsValid(T item)
		{
			// ReferenceEquals skips Unity's overloaded ==, so a destroyed object still takes the
			// first branch; returning o then uses Unity's bool conversion, which is false once the
			// object is destroyed.
			UnityEngine.Object o = item as UnityEngine.Object;
			if (!ReferenceEquals(o, null)) return o;
			return item != null;
		}

		public int GetValidResourcesCount()
		{
			int n = 0;
			for (int i = 0; i < _items.Count; i++) if (IsValid(_items[i])) n++;
			return n;
		}

		public string GetId(T resource) { return _lookup.GetId(resource); }

		public int IndexOf(string id)
		{
			for (int i = 0; i < _items.Count; i++)
			{
				// Null items are skipped before their id is read. The == is an ordinal,
				// case-sensitive string compare.
				if (_items[i] != null && GetId(_items[i]) == id) return i;
			}
			return -1;
		}

		public T Find(string id)
		{
			// Unlike TryFind, a null or empty id and a missing resource both throw, and the
			// message names this collection.
			if (string.IsNullOrEmpty(id)) throw new Exception("Null id string.");
			T r = TryFind(id);
			if (r == null) throw new Exception("Couldn't find resource \"" + id + "\" in " + _name);
			return r;
		}

		public T TryFind(string id)
		{
			int i = IndexOf(id);
			return i >= 0 ? _items[i] : null;
		}

		public bool TryFind(string id, out T resource)
		{
			resource = TryFind(id);
			return resource != null;
		}

		public int IndexOf(T item) { return _items.IndexOf(item); }
		public void Insert(int index, T item) { _items.Insert(index, item); }
		public void RemoveAt(int index) { _items.RemoveAt(index); }
		public void Add(T item) { _items.Add(item); }
		public void AddRange(ICollection<T> collection) { _items.AddRange(collection); }
		/// <summary>
		/// An object that is not a T is added as null, because "as" yields null for it.
		/// </summary>
		public void AddResource(object item) { _items.Add(item as T); }
		public void Clear() { _items.Clear(); }
		public bool Contains(T item) { return _items.Contains(item); }
		/// <summary>
		/// False for null or a value of another type, even when the list holds null entries.
		/// </summary>
		public bool ContainsResource(object item) { T t = item as T; return t != null && _items.Contains(t); }
		public void CopyTo(T[] array, int arrayIndex) { _items.CopyTo(array, arrayIndex); }
		public bool Remove(T item) { return _items.Remove(item); }
		/// <summary>
		/// A value of another type becomes null, so this gives the index of the first null entry,
		/// or -1 if there is none.
		/// </summary>
		public int IndexOfResource(object resource) { return _items.IndexOf(resource as T); }
		public object GetResource(int index) { return _items[index]; }
		public string GetResourceId(object resource) { return GetId(resource as T); }

		public void RemoveResource(string id)
		{
			int i = IndexOf(id);
			// Removes only the first item with the id; later duplicates stay.
			if (i >= 0) _items.RemoveAt(i);
		}

		public void RemoveResource(object resource) { _items.Remove(resource as T); }

		public object FindResource(string id) { return Find(id); }
		public object TryFindResource(string id) { return TryFind(id); }

		public object TryFindResource(string id, int startIndex)
		{
			// startIndex is passed only to StringTools.Match. The scan itself always starts at
			// list index 0.
			for (int i = 0; i < _items.Count; i++)
			{
				if (_items[i] != null && StringTools.Match(id, startIndex, GetId(_items[i]))) return _items[i];
			}
			return null;
		}

		public bool TryFindResource(string id, out object resource)
		{
			resource = TryFind(id);
			return resource != null;
		}

		public void ListResources(ICollection<object> collection)
		{
			for (int i = 0; i < _items.Count; i++) collection.Add(_items[i]);
		}

		public void ListResources(ICollection<object> collection, ITypeChecker typeChecker)
		{
			for (int i = 0; i < _items.Count; i++)
			{
				if (typeChecker.CheckTypeOf(_items[i])) collection.Add(_items[i]);
			}
		}

		public void SearchContains(string search, ICollection<object> matches)
		{
			for (int i = 0; i < _items.Count; i++)
			{
				string id = GetId(_items[i]);
				// With the two shown lookups, null items have a null id and are skipped here.
				if (id != null && id.ContainsAnyCase(search)) matches.Add(_items[i]);
			}
		}

		public void SearchContains(string search, ICollection<object> matches, ITypeChecker typeChecker)
		{
			for (int i = 0; i < _items.Count; i++)
			{
				string id = GetId(_items[i]);
				if (id != null && id.ContainsAnyCase(search) && typeChecker.CheckTypeOf(_items[i])) matches.Add(_items[i]);
			}
		}

		/// <summary>
		/// Hands out the list's own enumerator, so adding or removing items during a foreach throws
		/// InvalidOperationException.
		/// </summary>
		public IEnumerator<T> GetEnumerator() { return _items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return _items.GetEnumerator(); }
	}
}
