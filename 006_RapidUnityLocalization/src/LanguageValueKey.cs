/*
 * Pairs a language with a string value; SpriteLanguageDependent matches only LanguageExtended.
 */
using UnityEngine;

namespace Rapid.Unity.Localization
{
    [System.Serializable]
    public class LanguageValueKey
    {
        public SystemLanguage Language;
        public SystemLanguageExtended LanguageExtended;

        public string Value;
    }
}
