/*
 * Holds one translated string with its id and a scale factor. The text parser in LanguageDatabase
 * fills it field by field through the parameterless constructor, while the XmlNode constructor
 * reads the child element named after LanguageDatabase.Current.LanguageString, throwing when that
 * child is missing, and takes its Scale attribute, defaulting to 1.
 */
using System;
using UnityEngine;
using Rapid.Xml;
using Rapid.IO;

namespace Rapid.Unity.Localization
{
    /// <summary>
    /// A complete text entry, exported/imported as Xml.
    /// </summary>
    public class TextEntry
    {
        public string Id { get; set; }
        public string Content = null;
        /// <summary>
        /// Multiplier for a text mesh's base character size; 1 leaves the size unchanged.
        /// </summary>
        public float Scale = 1.0f;

        public TextEntry()
        {
            Id = "";
            Scale = 1.0f;
        }
        public TextEntry(XmlNode node)
        {
            Id = "";
            Scale = 1.0f;
            FromXml(node);
        }

        public override string ToString()
        {
            return Id + " = " + Content;
        }

        public void FromXml(XmlNode node)
        {
            Content = "";
            Scale = 1.0f;
            var textEntryNode = node.TryFindChild(LanguageDatabase.Current.LanguageString);
            if (textEntryNode == null)
            {
                throw new Exception("No language content found for entry \"" + node.Name + "\"");
            }
            Content = textEntryNode.ValueString;
            Scale = textEntryNode.TryGetAttributeFloat("Scale", 1.0f);
        }
    }
}
