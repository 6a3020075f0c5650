/*
 * Describes a cloneable component tied to a GameObject, with a component cache, typed lookups,
 * reference loading and unloading, and XML state save and load.
 */
using System;
using Rapid.IO;
using Rapid.Xml;
using UnityEngine;

namespace Rapid.Unity
{
	public interface IComponent : ICloneable
	{
		GameObject gameObject {get;}
		IComponentCache ComponentCache {get;}
		void CacheComponents();
		T GetComponent<T>() where T : Component;
		T GetOrAddComponent<T>() where T : Component;
		T GetInterface<T>() where T : class;
		
		void LoadReferences(object sender);
		void UnloadReferences();
		
		XmlNode SaveStateXml();
		void LoadStateXml(XmlNode node);
	}
}
