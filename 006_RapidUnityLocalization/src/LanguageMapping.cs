using System;

namespace Rapid.Unity.Localization
{
    /// <summary>
    /// Maps a language to the language whose text is used when no entry exists for it
    /// </summary>
    [Serializable]
    public struct LanguageMapping
    {
        /// <summary>
        /// Only the first mapping whose Source matches the current language is used.
        /// </summary>
        public SystemLanguageExtended Source;
        public SystemLanguageExtended ReplaceWith;
    }
}
