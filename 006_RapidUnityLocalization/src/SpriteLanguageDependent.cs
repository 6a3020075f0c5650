/*
 * Swaps a Rapid sprite's type to the value listed for the active language. The base class caches
 * the sprite and registers for language changes in Awake, Start applies the current language once,
 * and each change passes the result of GetValue to SetType.
 */
using System.Collections.Generic;
using UnityEngine;
using Rapid.Sprites;

namespace Rapid.Unity.Localization
{
    /// <summary>
    /// A sprite that updates its type with the value supplied for the current language
    /// </summary>
    [AddComponentMenu("Rapid/Localization/Sprite Language Dependent")]
    public class SpriteLanguageDependent : LanguageListener
    {
        public string DefaultSprite = "";

        private Rapid.Sprites.Sprite _sprite;
        public override void CacheComponents()
        {
            base.CacheComponents();
            _sprite = GetComponent<Rapid.Sprites.Sprite>();
        }

        void Start()
        {
            OnLanguageChanged(LanguageDatabase.CurrentLanguage);
        }

        public override void OnLanguageChanged(SystemLanguageExtended language)
        {
            _sprite.SetType(GetValue(language));
        }

        public List<LanguageValueKey> Entries;

        /// <summary>
        /// The first entry with a matching LanguageExtended wins; with none, DefaultSprite is
        /// returned.
        /// </summary>
        public string GetValue(SystemLanguageExtended language)
        {
            for (int i = 0; i < Entries.Count; i++)
            {
                LanguageValueKey entry = Entries[i];
                if (entry.LanguageExtended == language)
                    return entry.Value;
            }
            return DefaultSprite;
        }
    }
}
