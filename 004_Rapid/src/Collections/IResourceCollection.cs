/*
 * Declares an untyped, object-based view of a named resource collection and a typed view that adds
 * lookup by string id on top of ICollection<T>. ResourceCollection<T> implements both over a
 * single list, so the object members and the typed members read and change the same items.
 */
using System;
using System.Collections.Generic;

namespace Rapid.Collections
{
	/// <summary>
	/// Untyped view of a named collection of resources, looked up by string id.
	/// </summary>
	public interface IResourceCollection
	{
		string Name {get;}
		Type ResourceType {get;}
		string ResourceTypeName {get;}
		/// <summary>
		/// Item count; ResourceCollection&lt;T&gt; returns the same value as Count.
		/// </summary>
		int ICount {get;}

		/// <summary>
		/// ResourceCollection&lt;T&gt; counts the items that are not null, leaving out Unity
		/// objects that have been destroyed.
		/// </summary>
		int GetValidResourcesCount();
		void RemoveResource(string id);
		void RemoveResource(object resource);

		void ListResources(ICollection<object> collection);
		void ListResources(ICollection<object> collection, ITypeChecker typeChecker);
		void SearchContains(string search, ICollection<object> matches);
		void SearchContains(string search, ICollection<object> matches, ITypeChecker typeChecker);

		object FindResource(string id);
		object TryFindResource(string id);
		object TryFindResource(string id, int startIndex);
		bool TryFindResource(string id, out object resource);
		string GetResourceId(object resource);
		object GetResource(int index);
		bool ContainsResource(object item);
		int IndexOfResource(object resource);
		void AddResource(object item);
	}

	/// <summary>
	/// Typed resource collection.
	/// </summary>
	public interface IResourceCollection<T> : IResourceCollection, ICollection<T>
	{
		T Find(string id);
		T TryFind(string id);
		bool TryFind(string id, out T resource);
		string GetId(T resource);
		/// <summary>
		/// ResourceCollection&lt;T&gt; falls back to DefaultPlaceholder when no item has the id.
		/// </summary>
		T this[string id] {get;}
		T DefaultPlaceholder {get;set;}
		void AddRange(ICollection<T> collection);
	}
}
