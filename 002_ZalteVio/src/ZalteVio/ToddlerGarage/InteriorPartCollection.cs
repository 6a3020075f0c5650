/*
 * Per-part-type set of interior variations and icons, kept in parallel lists indexed by variation.
 * Load builds one Pool per variation, tagging every pooled instance with its index and its prefab.
 * It also builds two inactive icon clones per icon slot. GetPart and SpawnPart draw from those
 * pools by index, and Unload destroys both the pools and the clones. Load must run before the
 * other methods, because they use the lists it creates.
 */
using System.Collections.Generic;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using UnityEngine;

namespace ZalteVio.ToddlerGarage
{
	[System.Serializable]
	public class InteriorPartCollection
	{
		//Prefabs
		public InteriorPartId Id;
		/// <summary>
		/// Variation index is the key shared by Icons, IconOffsets, IconScales, VariationPools and
		/// both icon instance lists.
		/// </summary>
		public List<InteriorPart> Variations;
		public List<GameObject> Icons;
		public List<string> IconSprites;
		public List<Vector2> IconOffsets;
		public List<float> IconScales;

		public List<Pool> VariationPools { get; private set; }
		public List<GameObject> IconInstances { get; private set; }
		public List<InteriorPart> IconInstances2 { get; private set; }

		public void Load(Vector2 iconMaxSize)
		{
			//Variations
			VariationPools = VariationPools ?? new List<Pool>(8);
			// Pools are cleared on each Load, so calling it again rebuilds them rather than
			// appending.
			VariationPools.Clear();

			for (int i = 0; i < Variations.Count; i++)
			{
				if (Variations[i] == null)
				{
					UnityEngine.Debug.LogWarning("No interior variations for index " + i);
					// A null entry is kept as a null pool so that later indices still line up with
					// Variations.
					VariationPools.Add(null);
					continue;
				}

				Variations[i].CarIndex = i;
				var pool = new Pool(
					Variations[i].gameObject, 4, 2,
					false, false, false, string.Empty,
					true, true, HideFlags.DontSave);
				VariationPools.Add(pool);

				// Every pre-created instance is tagged with its variation index and prefab,
				// because the pool creates clones that do not share the prefab's CarIndex.
				var objs = VariationPools[i].GetAllObjects();
				for (int j = 0; j < objs.Count; j++)
				{
					var cstm = objs[j] as InteriorPart;
					cstm.CarIndex = i;
					cstm.Prefab = Variations[i];
				}
			}

			//Icons
			IconInstances = IconInstances ?? new List<GameObject>(8);
			IconInstances2 = IconInstances2 ?? new List<InteriorPart>(8);
			IconInstances.Clear();
			IconInstances2.Clear();

			// Each icon slot i reads IconOffsets[i] and IconScales[i]. A null icon falls back to
			// Variations[i], so these lists must be at least as long as Icons.
			if (Icons != null && Icons.Count != 0)
			{
				for (int i = 0; i < Icons.Count; i++)
				{
					GameObject obj = Icons[i];
					if (obj == null)
					{
						IconInstances.Add(CloneCentered(
							Variations[i].gameObject, IconOffsets[i], IconScales[i]));
						// This second clone is kept as an InteriorPart and tagged with the slot
						// index.
						IconInstances2.Add(CloneCentered(
							Variations[i].gameObject,
							IconOffsets[i], IconScales[i]).GetComponent<InteriorPart>());
						IconInstances2[i].CarIndex = i;
					}
					else
					{
						IconInstances.Add(CloneCentered(
							obj.gameObject, IconOffsets[i], IconScales[i]));
						IconInstances2.Add(CloneCentered(
							obj.gameObject, IconOffsets[i],
							IconScales[i]).GetComponent<InteriorPart>());
						IconInstances2[i].CarIndex = i;
					}
				}
			}
		}

		/// <summary>
		/// Null pools left by Load are skipped. The icon lists are used without a null check, so
		/// Load must have run first.
		/// </summary>
		public void Unload()
		{
			if (VariationPools != null)
			{
				for (int i = 0; i < VariationPools.Count; i++)
				{
					if (VariationPools[i] == null) { continue; }
					VariationPools[i].Destroy();
				}

				VariationPools.Clear();
			}

			for (int i = 0; i < IconInstances.Count; i++)
			{
				Object.Destroy(IconInstances[i]);
			}
			IconInstances.Clear();

			for (int i = 0; i < IconInstances2.Count; i++)
			{
				Object.Destroy(IconInstances2[i].gameObject);
			}
			IconInstances2.Clear();
		}

		/// <summary>
		/// Takes an instance from the variation's pool and puts it under root. It first sets the
		/// world position to the prefab's world position, then scales the resulting local position
		/// and adds offset. With root at the origin (unrotated, scale 1), a prefab at (1, 2, 0),
		/// scale 2 and offset (0, 0, -1), the result is local (2, 4, -1).
		/// </summary>
		public InteriorPart GetPart(int index, Transform root, float scale, Vector3 offset)
		{
			var obj = VariationPools[index].GetObject();
			var part = obj.GetComponent<InteriorPart>();

			part.transform.parent = root;
			part.transform.position = VariationPools[index].PrefabTransform.position;
			part.transform.localScale = Vector3.one;
			part.transform.localPosition = (part.transform.localPosition * scale) + offset;

			return part;
		}

		/// <summary>
		/// Uses scale 1 and records the spawned part in the caller's list, which then owns tracking
		/// it.
		/// </summary>
		public void SpawnPart(int index, Transform root, Vector3 offset, List<InteriorPart> activeParts)
		{
			var part = GetPart(index, root, 1f, offset);
			part.Spawn();
			activeParts.Add(part);
		}

		/// <summary>
		/// Clones obj, destroys every Control found recursively, leaves the clone inactive, shifts
		/// it by offset, and sets x and y scale to scale with z kept at 1.
		/// </summary>
		private GameObject CloneCentered(GameObject obj, Vector2 offset, float scale)
		{
			var go = (GameObject)Object.Instantiate(obj);
			var items = go.GetInterfacesRecursive<Control>();
			while (items.Count > 0) { Object.Destroy(items[0]); items.RemoveAt(0); }

			go.SetActive(false);

			var t = go.transform;
			t.localPosition += (Vector3)offset;
			t.localScale = new Vector3(scale, scale, 1f);

			return go;
		}
	}
}
