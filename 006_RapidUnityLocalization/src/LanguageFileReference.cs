/*
 * Points to one language file and returns its text from the first source that is set: an assigned
 * TextAsset, then a Resources path, then a path under Application.dataPath.
 * LanguageDatabase.LoadFile uses ContainsOneLanguage and LanguageExtended to skip files for other
 * languages, and uses Name, which follows the same order, in parse error messages.
 */
using System;
using System.IO;
using UnityEngine;

namespace Rapid.Unity.Localization
{
    [Serializable]
    public class LanguageFileReference
    {
        public bool ContainsOneLanguage;
        public SystemLanguage Language;
        public SystemLanguageExtended LanguageExtended;

        public TextAsset TextAsset;
        public string ResourcePath;
        public string FileRelativePath;// relative to Assets folder

        public string Name
        {
            get
            {
                if (TextAsset != null)
                    return TextAsset.name;
                if (!string.IsNullOrEmpty(ResourcePath))
                    return ResourcePath;
                return FileRelativePath;
            }
        }

        /// <summary>
        /// Returns null when nothing is set, or when only a Resources path is set and nothing loads
        /// from it; a failed Resources load falls through to FileRelativePath.
        /// </summary>
        public string GetText()
        {
            if (TextAsset != null)
                return TextAsset.text;

            if (!string.IsNullOrEmpty(ResourcePath))
            {
                var textAsset = Resources.Load(ResourcePath, ResourcePackage.TextAssetType);
                if (textAsset != null)
                    return ((TextAsset)textAsset).text;
            }
            if (!string.IsNullOrEmpty(FileRelativePath))
            {
                string absoluteFilePath = Application.dataPath + "/" + FileRelativePath;
                StreamReader fileStream = null;
                try
                {
                    // The reader detects the encoding from a byte order mark; a missing directory
                    // is rethrown as a plain Exception carrying its message.
                    fileStream = new StreamReader(absoluteFilePath, true);
                }
                catch (DirectoryNotFoundException e)
                {
                    throw e.Message.Length > 0 ? new Exception(e.Message) : new Exception("Error loading xml file \"" + absoluteFilePath + "\", file not found!");
                }
                catch (Exception massiveFail)
                {
                    throw massiveFail;
                }

                string data = fileStream.ReadToEnd();
                fileStream.Close();
                fileStream = null;

                return data;
            }
            return null;
        }
    }
}
