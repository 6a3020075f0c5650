using System.Collections.Generic;
using Rapid.Xml;
using UnityEngine;

namespace Rapid.Input
{
    public partial class InputDeviceInfo
    {
        /// <summary>
        /// Reads Id and Icon from the node's attributes and one InputInfo from each child
        /// (attributes InputName, Text, and the optional KeyCode, AltText and Icon).
        /// </summary>
        public void FromXml(XmlNode node)
        {
            Id = node.TryGetAttributeString("Id", "");
            Icon = node.TryGetAttributeString("Icon", "");
            Inputs = new List<InputInfo>(node.Count);
            for (int i = 0; i < node.Count; i++)
            {
                XmlNode child = node[i];
                InputInfo info = new InputInfo();
                info.InputName = child.GetAttribute("InputName").Value;
                info.Text = child.GetAttribute("Text").Value;
                XmlAttribute keyCode = child.TryGetAttribute("KeyCode");
                if (keyCode != null) info.KeyCode = Enum<KeyCode>.Parse(keyCode.Value);
                info.AltText = child.TryGetAttributeString("AltText", info.AltText);
                info.Icon = child.TryGetAttributeString("Icon", info.Icon);
                Inputs.Add(info);
            }
        }
    }
}
