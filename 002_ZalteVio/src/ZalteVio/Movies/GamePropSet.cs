/*
 * Groups pooled prop prefabs under one Name and builds a pool reference for each in Initialize. It
 * then spawns a randomly chosen prop at a given position, avoiding the same index twice in a row.
 * Initialize must run before SpawnRandomProp, which reads the filled _propRefs list.
 */
using UnityEngine;
using System;
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Input;
using System.Collections.Generic;

namespace ZalteVio.Movies
{
	[Serializable]
	public class GamePropSet
	{
		public string Name = string.Empty;
		public List<PooledObject> PropTypes;
		
		readonly List<PoolReference> _propRefs = new List<PoolReference>();
		int _lastRandom = -1;
		
		public void Initialize()
		{
			for(int i = 0;i < PropTypes.Count;i++)
			{
				PooledObject pooled = PropTypes[i];
				PoolReference prop = new PoolReference() { Id = pooled.Name };
				prop.Initialize();
				
				foreach(IPooled obj in prop.PoolHandle.GetAllObjects())
				{
					InitObj(obj);
				}
				
				_propRefs.Add(prop);
			}
		}
		
		/// <summary>
		/// Initializes the SpriteEdit on the pooled object and on its first child only, when either
		/// is present.
		/// </summary>
		void InitObj(IPooled obj)
		{
			SpriteEdit spriteEdit = obj.GetComponent<SpriteEdit>();
			
			if(spriteEdit != null)
			{
                spriteEdit.Initialize();
			}
			
			if(obj.transform.childCount > 0)
			{
                SpriteEdit childEdit = obj.transform.GetChild(0).GetComponent<SpriteEdit>();
				
				if(childEdit != null)
				{
                    childEdit.Initialize();
				}
			}
		}
		
		public IPooled SpawnRandomProp(Vector3 pos)
		{
			// The int overload of Random.Range excludes its maximum, so this draw covers 0 to
			// Count-2 and the last entry is reached only through the bump below.
			int rand = UnityEngine.Random.Range(0, _propRefs.Count - 1);
			
			// A repeat moves the pick one index up. For example, with three props and a last pick
			// of 1, a draw of 1 becomes 2.
			if(rand == _lastRandom && _propRefs.Count > 1)
			{
				rand ++;
			}
			
			_lastRandom = rand;

			return _propRefs[rand].SpawnGet(pos);
		}
	}
}
