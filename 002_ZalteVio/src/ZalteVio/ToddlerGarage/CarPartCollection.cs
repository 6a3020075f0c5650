/*
 * Holds, for one part kind, a template CarPart for each car index, plus optional extra placement
 * templates, and turns them into object pools. Load builds one pool per Variations entry. It keeps
 * a null slot where a template is missing, so pool indices stay aligned with car indices, and it
 * stamps each pooled copy with its car index and prefab. GetPart takes a copy from a pool and
 * places it under a root at a template's position. SpawnPart uses GetPart to spawn either one copy
 * or one copy per placement. Unload destroys the pools.
 */
using Rapid.Unity;
using System.Collections.Generic;

namespace ZalteVio.ToddlerGarage
{
    [System.Serializable]
    public class CarPartVariations
    {
        public List<CarPart> Variations;
    }

    [System.Serializable]
    public class CarPartCollection
    {
        public CarPartId Id;

        // index of list is car index
        public List<CarPart> Variations;

        // index of list is car index
        public List<CarPartVariations> ExtraVariations;

        public List<float> UiScales;

        public List<string> IconSprites;

        public List<Pool> VariationPools { get; private set; }

        public void Load()
        {
            VariationPools = VariationPools ?? new List<Pool>(8);
            VariationPools.Clear();
            for (int n = 0; n < Variations.Count; ++n)
            {
                if (Variations[n] == null)
                {
                    UnityEngine.Debug.LogWarning("No variations for index " + n);
                    VariationPools.Add(null);
                    continue;
                }
                // The second count argument is 6 instead of 2 whenever any extra variations exist.
                var pool = new Pool(Variations[n].gameObject, 8, ExtraVariations.Count > 0 ? 6 : 2, false, false, false, string.Empty, false, true);
                VariationPools.Add(pool);

                var parts = pool.GetAllObjects();
                for (int part = 0; part < parts.Count; ++part)
                {
                    // Stamping only reaches the copies the pool has already created. GetPart sets
                    // CarIndex again on every take.
                    var carPart = parts[part] as CarPart;
                    carPart.CarIndex = n;
                    carPart.Prefab = Variations[n];
                    carPart.CanDrop = true;
                }
            }
        }

        public void Unload()
        {
            if (VariationPools == null) return;

            for (int n = 0; n < VariationPools.Count; ++n)
            {
                // Skips the null placeholders that Load adds for missing templates.
                if (VariationPools[n] == null) continue;
                VariationPools[n].Destroy();
            }
            VariationPools.Clear();
        }

        /// <summary>
        /// Takes a pooled copy for car index and places it. extraIndex -1 uses the prefab's own
        /// position; 0 uses Variations[index]'s position; n &gt; 0 uses
        /// ExtraVariations[index].Variations[n-1].
        /// </summary>
        public CarPart GetPart(int index, int extraIndex, UnityEngine.Transform root)
        {
            // Load must have run first. A null pool slot at index throws a NullReferenceException
            // here.
            var carPart = VariationPools[index].GetObject().GetComponent<CarPart>();
            carPart.CarIndex = index;

            var t = carPart.transform;
            t.parent = root;
            // Scale is reset to one after reparenting, so a copy taken from the pool starts at
            // unit local scale.
            t.localScale = UnityEngine.Vector3.one;

            if (extraIndex < 0)
            {
                // With no extra placement, the copy takes the prefab's own world position and is
                // always droppable.
                t.position = VariationPools[index].PrefabTransform.position;
                carPart.PositionIndex = -1;
                carPart.CanDrop = true;
            }
            else
            {
                var extra = ExtraVariations[index];
                // Position 0 reads Variations[index], the template of the requested
                // car.
                var var = extraIndex == 0 ? Variations[index] : extra.Variations[extraIndex - 1];
                t.position = var.gameObject.GetComponent<UnityEngine.Transform>().position;
                carPart.PositionIndex = extraIndex;
                // CanDrop comes from the template of the chosen placement, so extra templates can
                // forbid dropping.
                carPart.CanDrop = var.CanDrop;
            }

            return carPart;
        }

        public void SpawnPart(int index, UnityEngine.Transform root, List<CarPart> activeParts)
        {
            // Without extras, one copy is spawned. With extras, one copy is spawned at position 0
            // plus one per extra template. Example: 4 extra wheel templates for a car give 5
            // copies with PositionIndex 0 to 4.
            if (ExtraVariations == null || ExtraVariations.Count <= 0)
            {
                var carPart = GetPart(index, -1, root);
                carPart.Spawn();
                activeParts.Add(carPart);
                return;
            }
            {
                var carPart = GetPart(index, 0, root);
                carPart.Spawn();
                activeParts.Add(carPart);
            }
            // When ExtraVariations is non-empty, the entry for this car index must be non-null and
            // must have a list.
            var vars = ExtraVariations[index].Variations;
            for (int n = 0; n < vars.Count; ++n)
            {
                var carPart = GetPart(index, n + 1, root);
                carPart.Spawn();
                activeParts.Add(carPart);
            }
        }

    }
}
