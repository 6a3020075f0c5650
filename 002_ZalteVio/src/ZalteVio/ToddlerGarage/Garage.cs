/*
 * Asset describing one garage: background, car prefabs, part collections, interiors, sprite
 * atlases, engine and radio audio, and steering settings. Load loads the atlases, instantiates the
 * background under the given root, builds each part collection's pools and creates inactive
 * interior instances. Unload reverses this: it destroys the background, pools and interior
 * instances and unloads atlas textures. SpawnCarParts asks every collection to spawn its parts for
 * one car index. The editor context commands rebuild Parts from the CarPart components found in
 * the car prefabs and fill icon names.
 */
using UnityEngine;
using Rapid.Unity;
using System.Collections.Generic;
using Rapid.Sprites;

namespace ZalteVio.ToddlerGarage
{
    public class Garage : ScriptableObject
    {
        public string PrefId = string.Empty;
        public string CarName = string.Empty;
        public GameObject GarageBg;
        public GameObject[] Cars;

        public List<CarPartCollection> Parts;

        public GameObject CarIcon;
        public string CarIconSprite;
        public float CarIconScale = 1.0f;

        public GameObject[] Interiors;
        /// <summary>
        /// Filled by Load with one inactive instance per Interiors entry, at the same index, and
        /// set to null by Unload.
        /// </summary>
        public GameObject[] InteriorInstances { get; protected set; }
        public string[] InteriorIcons;
        public GameObject InteriorIcon;
        public string InteriorIconSprite;
        public float InteriorIconScale = 1.0f;

        public string[] SpriteAtlases;
        public string[] InteriorSpriteAtlases;
        private GameObject _backgroundInstance;


        public AudioClip EngineSlowClip;
        public AudioClip EngineFastClip;

        public AudioClip[] RadioMelodies;

        public SteeringWheelMode SteerMode;
        public float SteerToAngle = -10f;
        public float SteeringWheelRadiusMax = 480.0f;

        public void Load(Vector2 iconMaxSize, Transform garageRoot)
        {
            LoadSprites();

            LoadBackground(garageRoot);

            for (int n = 0; n < InteriorSpriteAtlases.Length; ++n)
            {
                // Atlas names are looked up with every "_bytes" substring removed. Unload applies
                // the same change, so the names it searches for match the ones loaded here.
                ResourceDatabase.Current.LoadSpriteAtlas(InteriorSpriteAtlases[n].Replace("_bytes", string.Empty));
            }

            for (int n = 0; n < Parts.Count; ++n)
            {
                Parts[n].Load();
            }

            InteriorInstances = new GameObject[Interiors.Length];
            for (int n = 0; n < Interiors.Length; ++n)
            {
                var instance = (GameObject)GameObject.Instantiate(Interiors[n]);
                // Appends the index as two digits, so the third interior's clone name ends in
                // "02".
                instance.name = instance.name + n.ToString("00");
                instance.SetActive(false);
                InteriorInstances[n] = instance;
            }
        }

        public void LoadBackground(Transform garageRoot)
        {
            _backgroundInstance = (GameObject)GameObject.Instantiate(GarageBg);
            var t = _backgroundInstance.transform;
            t.parent = garageRoot;
            // The prefab's own local position is reapplied relative to garageRoot, with scale
            // reset to one.
            t.localPosition = GarageBg.transform.localPosition;
            t.localScale = Vector3.one;
            var spriteEdits = t.GetComponentsInChildren<SpriteEdit>();
            for (int i = 0; i < spriteEdits.Length; ++i)
            {
                spriteEdits[i].TryInitialize();
            }
        }

        public void LoadSprites()
        {
            for (int n = 0; n < SpriteAtlases.Length; ++n)
            {
                ResourceDatabase.Current.LoadSpriteAtlas(SpriteAtlases[n].Replace("_bytes", string.Empty));
            }
        }

        public void Unload()
        {
            // Unload covers what UnloadBackground and UnloadSprites do, and also releases the part
            // pools, the interior instances and the interior atlases.
            GameObject.Destroy(_backgroundInstance);
            _backgroundInstance = null;

            for (int n = 0; n < Parts.Count; ++n)
            {
                Parts[n].Unload();
            }

            // Assumes Load has run. If InteriorInstances is still null, this loop throws a
            // NullReferenceException.
            for (int n = 0; n < InteriorInstances.Length; ++n)
            {
                GameObject.Destroy(InteriorInstances[n]);
            }
            InteriorInstances = null;
            

            for (int n = 0; n < SpriteAtlases.Length; ++n)
            {
                // An atlas that can no longer be found is skipped rather than unloaded.
                if (ResourceDatabase.Current.TryFindSpriteAtlas(SpriteAtlases[n].Replace("_bytes", string.Empty)))
                {
                    ResourceDatabase.Current.TryFindSpriteAtlas(SpriteAtlases[n].Replace("_bytes", string.Empty)).UnloadTextures();
                }
            }

            for (int n = 0; n < InteriorSpriteAtlases.Length; ++n)
            {
                if (ResourceDatabase.Current.TryFindSpriteAtlas(InteriorSpriteAtlases[n].Replace("_bytes", string.Empty)))
                {
                    ResourceDatabase.Current.TryFindSpriteAtlas(InteriorSpriteAtlases[n].Replace("_bytes", string.Empty)).UnloadTextures();
                }
            }
        }

        public void UnloadBackground()
        {
            GameObject.Destroy(_backgroundInstance);
            _backgroundInstance = null;
        }

        public void UnloadSprites()
        {
            for (int n = 0; n < SpriteAtlases.Length; ++n)
            {
                if (ResourceDatabase.Current.TryFindSpriteAtlas(SpriteAtlases[n].Replace("_bytes", string.Empty)))
                {
                    ResourceDatabase.Current.TryFindSpriteAtlas(SpriteAtlases[n].Replace("_bytes", string.Empty)).UnloadTextures();
                }
            }
        }


        public CarPartCollection GetCarPartCollection(CarPartId id)
        {
            for (int n = 0; n < Parts.Count; ++n)
            {
                // Null entries are skipped, and the first collection with a matching Id wins.
                // Returns null when no collection matches.
                if (Parts[n] == null) continue;
                if (Parts[n].Id == id) return Parts[n];
            }
            return null;
        }

        public void SpawnCarParts(int index, Transform root, List<CarPart> activeParts)
        {
            for (int n = 0; n < Parts.Count; ++n)
            {
                // Every collection must hold a pool for this car index, because no collection is
                // skipped here.
                Parts[n].SpawnPart(index, root, activeParts);
            }
        }

        /// <summary>
        /// Pads the list up to cap with defVal and never shrinks it.
        /// </summary>
        private static void ExpandList<T>(List<T> list, int cap, T defVal)
        {
            while (list.Count < cap)
            {
                list.Add(defVal);
            }
        }


        [ContextMenu("AutoSetExteriorVariations")]
        public void AutoSetExteriorVariations()
        {
            // Rebuilds from scratch. Each new collection's lists are padded to Cars.Length, so
            // list position n always refers to Cars[n].
            Parts.Clear();
            for (int n = 0; n < Cars.Length; ++n)
            {
                var car = Cars[n];
                if (car == null) continue;

                var list = car.GetComponentsRecursive<CarPart>();
                for (int i = 0; i < list.Count; ++i)
                {
                    var comp = list[i];
                    var collection = GetCarPartCollection(comp.Id);
                    if (collection == null)
                    {
                        collection = new CarPartCollection();
                        collection.Id = comp.Id;
                        collection.Variations = new List<CarPart>(8);
                        collection.UiScales = new List<float>(8);
                        ExpandList(collection.Variations, Cars.Length, null);
                        ExpandList(collection.UiScales, Cars.Length, 0.5f);

                        collection.IconSprites = collection.IconSprites ?? new List<string>(8);
                        ExpandList(collection.IconSprites, Cars.Length, string.Empty);

                        Parts.Add(collection);
                    }
                    var sprite = comp.gameObject.GetComponent<SpriteEdit>();
                    if (sprite == null)
                    {
                        var spriteParentTransform = comp.gameObject.GetComponent<Transform>();
                        if (spriteParentTransform.childCount > 0)
                        {
                            // When the part has no SpriteEdit of its own, only its first child is
                            // checked.
                            sprite = spriteParentTransform.GetChild(0).GetComponent<SpriteEdit>();
                        }
                    }
                    if (sprite != null)
                    {
                        collection.IconSprites[n] = sprite.spriteTypeID;
                        // Fits the larger sprite side into 150 units and never scales up. Example:
                        // a 300x200 sprite gives 0.5, while a 100x80 sprite gives 1.5, which is
                        // capped at 1.0.
                        collection.UiScales[n] = Rapid.Mathr.Min(150.0f / Rapid.Mathr.Max(sprite.Width, sprite.Height), 1.0f);
                    }
                    if (comp.Id == CarPartId.Wheels)
                    {
                        // The first wheel found on a car becomes Variations[n], and later wheels
                        // are appended to ExtraVariations[n] in the order found. This matches
                        // GetPart reading ExtraVariations[index].Variations[extraIndex-1].
                        if (collection.Variations[n] != null)
                        {
                            collection.ExtraVariations = collection.ExtraVariations ?? new List<CarPartVariations>(8);
                            ExpandList(collection.ExtraVariations, Cars.Length, null);

                            collection.ExtraVariations[n] = collection.ExtraVariations[n] ?? new CarPartVariations();
                            collection.ExtraVariations[n].Variations = collection.ExtraVariations[n].Variations ?? new List<CarPart>(8);
                            collection.ExtraVariations[n].Variations.Add(comp);
                        }
                        else
                        {
                            collection.Variations[n] = comp;
                        }
                    }
                    else
                    {
                        // For other kinds, a later component with the same Id overwrites an
                        // earlier one for this car.
                        collection.Variations[n] = comp;
                    }
                }
            }
        }

        [ContextMenu("AutoSetIcons")]
        public void AutoSetIcons()
        {
            for (int n = 0; n < Parts.Count; ++n)
            {
                var part = Parts[n];
                if (part == null) continue;
                
                ExpandList(part.IconSprites, Cars.Length, string.Empty);
                
                for (int s = 0; s < Cars.Length; ++s)
                {
                    // Enum Ids concatenate by name. Example: Id Wheels, CarName "Van" and s 0 give
                    // "Icons.Exterior.Wheels.Van_01". UiScales are reset to 0.5, replacing values
                    // set by AutoSetExteriorVariations.
                    part.IconSprites[s] = "Icons.Exterior." + part.Id + "." + CarName + "_" + (s + 1).ToString("00");
                    part.UiScales[s] = 0.5f;
                }
            }
        }
    }
}
