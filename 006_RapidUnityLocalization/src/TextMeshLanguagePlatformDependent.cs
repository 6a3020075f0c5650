/*
 * Works like the base text mesh, except that the entry id can depend on the running platform: the
 * first item in Entries whose Platform equals Application.platform supplies the id, and EntryID is
 * used only when none matches. GetText and UpdateText make that choice the same way.
 */
using System;
using UnityEngine;

namespace Rapid.Unity.Localization
{
    public class TextMeshLanguagePlatformDependent : TextMeshLanguageDependent
    {
        [Serializable]
        public class Entry
        {
            public RuntimePlatform Platform;
            public string Id;
        }
        /// <summary>
        /// Searched in order on each update; for a platform listed twice, its first item is used.
        /// </summary>
        public Entry[] Entries;

        public override string GetText()
        {
            var platform = Application.platform;
            for (int i = 0; i < Entries.Length; i++)
            {
                if (Entries[i].Platform == platform)
                {
                    return LanguageDatabase.Current.TryGetText(Entries[i].Id, DefaultText);
                }
            }
            return LanguageDatabase.Current.TryGetText(EntryID, DefaultText);
        }
        /// <summary>
        /// Like the base method, this calls UpdateTextBounds afterwards.
        /// </summary>
        public override void UpdateText()
        {
            var platform = Application.platform;
            for (int i = 0; i < Entries.Length; i++)
            {
                if (Entries[i].Platform == platform)
                {
                    var entry = LanguageDatabase.Current.TryFindEntry(Entries[i].Id);

                    // When the platform entry's id has no text, DefaultText is shown; EntryID is
                    // not tried as a second choice.
                    if (entry != null)
                    {
                        _textMesh.characterSize = _originalScale * entry.Scale;
                        _textMesh.text = entry.Content;
                    }
                    else
                    {
                        _textMesh.characterSize = _originalScale;
                        _textMesh.text = DefaultText;
                    }
                    UpdateTextBounds();
                    return;
                }
            }
            var lastEntry = LanguageDatabase.Current.TryFindEntry(EntryID);
            if (lastEntry != null)
            {
                _textMesh.characterSize = _originalScale * lastEntry.Scale;
                _textMesh.text = lastEntry.Content;
            }
            else
            {
                _textMesh.characterSize = _originalScale;
                _textMesh.text = DefaultText;
            }
            UpdateTextBounds();
        }
    }
}
