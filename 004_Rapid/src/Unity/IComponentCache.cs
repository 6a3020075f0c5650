/*
 * Holds a list of components, found by index, name, generic type or Type, with get-or-add variants
 * for the last three and interface lookups by generic or Type. ReCache, CallCacheOnComponents and
 * CallSpawnOnBehaviours act on the cached set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rapid.Unity
{
	public interface IComponentCache
	{
		List<Component> Components {get;}
		Component GetComponent(int index);
		Component FindComponent(string componentName);
		Component AddComponent(string componentName);
		Component FindOrAddComponent(string componentName);
		
		T GetComponent<T>() where T : Component;
		T GetOrAddComponent<T>() where T : Component;  
		T GetInterface<T>() where T : class;
		
		Component GetComponent(Type componentType);
		Component GetOrAddComponent(Type componentType);
		object GetInterface(Type interfaceType);
		
		void ReCache();
		void CallCacheOnComponents();
		void CallSpawnOnBehaviours();
	}
}
