/*
 * Chooses the font set for the active language: each LanguageFont lists the languages it serves
 * and named font groups with a font and size, and FindFont takes the first match in Fonts, or
 * DefaultFont. It isn't in LanguageDatabase's listener list; CurrentFont instead compares the
 * cached language with LanguageDatabase.CurrentLanguage on each read and reselects when they
 * differ, which is what TextMeshLanguageDependent relies on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rapid.Unity.Localization
{
    public class LanguageFontCollector : MonoBehaviour
    {
        [System.Serializable]
        public class LanguageFont
        {
            public SystemLanguage Language;
            public SystemLanguageExtended LanguageExtended;

            public List<SystemLanguage> Languages;
            public List<SystemLanguageExtended> LanguagesExtended;

            public List<FontGroup> FontGroups;

            /// <summary>
            /// Checks the single LanguageExtended field first, then the list, which must not be
            /// null.
            /// </summary>
            public bool Matches(SystemLanguageExtended language)
            {
                if (LanguageExtended == language)
                    return true;
                for (int i = 0; i < LanguagesExtended.Count; i++)
                {
                    if (LanguagesExtended[i] == language)
                        return true;
                }
                return false;
            }

            /// <summary>
            /// An empty name, or one with no match, falls back to the first group, so FontGroups
            /// needs at least one entry.
            /// </summary>
            public FontGroup Find(string groupName)
            {
                if (string.IsNullOrEmpty(groupName))
                    return FontGroups[0];
                for (int i = 0; i < FontGroups.Count; i++)
                {
                    if (FontGroups[i].GroupName == groupName)
                        return FontGroups[i];
                }
                return FontGroups[0];
            }
        }
        [System.Serializable]
        public class FontGroup
        {
            public string GroupName;
            public Font Font;
            public int FontSize;
        }

        public static LanguageFontCollector Current;
        public List<LanguageFont> Fonts;
        public LanguageFont DefaultFont;

        private LanguageFont _currentFont;
        public LanguageFont CurrentFont
        {
            get
            {
                if (_currentLanguage != LanguageDatabase.CurrentLanguage)
                {
                    OnLanguageChanged(LanguageDatabase.CurrentLanguage);
                }
                return _currentFont;
            }
        }
        private SystemLanguageExtended _currentLanguage = SystemLanguageExtended.Unknown;

        private void Awake()
        {
            Current = this;
            // DefaultFont is used until Start or the first CurrentFont read selects a font for the
            // language.
            _currentFont = DefaultFont;
        }
        void OnEnable()
        {
            Current = this;
        }
        void OnDisable()
        {
            Current = null;
        }

        void OnApplicationQuit()
        {
            Current = null;
        }

        /// <summary>
        /// Needs LanguageDatabase.Current to be set, so the database must be enabled before this
        /// Start runs.
        /// </summary>
        void Start()
        {
            OnLanguageChanged(LanguageDatabase.Current.Language);
        }

        private LanguageFont FindFont(SystemLanguageExtended lang)
        {
            for (int i = 0; i < Fonts.Count; i++)
            {
                LanguageFont font = Fonts[i];
                if (font.Matches(lang))
                {
                    return font;
                }
            }
            return DefaultFont;
        }

        public void OnLanguageChanged(SystemLanguageExtended language)
        {
            _currentLanguage = language;
            _currentFont = FindFont(language);
        }
    }
}
