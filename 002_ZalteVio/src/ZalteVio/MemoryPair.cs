/*
 * Spawns two cards from a pool at the given positions and gives both the same pair sprite. It
 * links each card to this pair and parents both under the given transform. GotPair becomes true
 * once both are face up, and SetInactive returns both to the pool.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ZalteVio
{
	[Serializable]
	public class MemoryPair
	{
		public MemoryCard Card1, Card2;

		public MemoryPair(string sprite, Rapid.Unity.PoolReference obj, Vector3 pos1, Vector3 pos2, Transform parent)
		{
			Card1 = obj.SpawnGet<MemoryCard>(pos1, Quaternion.identity);
			Card1.PairImage.SetType(sprite);
			Card1.SetPair(this);
			Card1.transform.parent = parent;

			Card2 = obj.SpawnGet<MemoryCard>(pos2, Quaternion.identity);
			Card2.PairImage.SetType(Card1.PairImage.SpriteType);
			Card2.SetPair(this);
			Card2.transform.parent = parent;
		}

		public bool GotPair
		{
			get { return Card1.Flipped && Card2.Flipped; }
		}

		public void SetInactive()
		{
			Card1.DeSpawn();
			Card2.DeSpawn();
		}
	}
}
