/*
 * When the object is enabled, picks a texture index on the first entry and gives the same index to
 * every other entry. Each entry writes its texture to all of its renderers, so separate groups of
 * renderers always show matching variants.
 */
using System;
using Rapid;
using Rapid.Unity;
using Rapid.Sprites;
using Rapid.Input;
using UnityEngine;

namespace ZalteVio.Movies
{
    public class RandomizeTextures : MonoBehaviour
    {
        [Serializable]
        public class RandomizeMaterialTextures
        {
            public Renderer[] Renderers;

            public Texture2D[] Textures;

            int CurrentIndex = 0;

            /// <summary>
            /// Picks an index with Random.Range's exclusive upper bound, which yields 0 up to
            /// Length-2. If the pick repeats the previous index it steps forward by one and wraps
            /// past the end. For example, a previous 1 and a roll of 1 give 2. Returns the final
            /// index so other entries can copy it.
            /// </summary>
            public int Randomzie()
            {
                int lastIndex = CurrentIndex;
                CurrentIndex = UnityEngine.Random.Range(0, Textures.Length - 1);
                if(lastIndex == CurrentIndex)
                {
                    CurrentIndex += 1;
                    if (CurrentIndex >= Textures.Length)
                    {
                        CurrentIndex = 0;
                    }
                }

                UpdateTextures();
                return CurrentIndex;
            }

            public void SetIndex(int index)
            {
                // Out-of-range indices clamp to the last texture. For example, 2 on a two-texture
                // entry becomes 1, so entries with fewer textures still show something.
                CurrentIndex = index < Textures.Length ? index : Textures.Length - 1;
                UpdateTextures();
            }

            public void UpdateTextures()
            {
                for(int i = 0; i < Renderers.Length; ++i)
                {
                var r = Renderers[i];
                    // Reading material gives each renderer its own material instance, so other
                    // users of the shared material keep their texture.
                    r.material.mainTexture = Textures[CurrentIndex];
                }
            }
        }

        public RandomizeMaterialTextures[] randomizers;

        private void OnEnable()
        {
            // -1 marks that no index has been picked yet, so only the first entry rolls and the
            // rest copy it.
            int index = -1;
            foreach(var r in randomizers)
            {
                if(index < 0)
                {
                    index = r.Randomzie();
                }
                else
                {
                    r.SetIndex(index);
                }
            }
        }
    }
}
