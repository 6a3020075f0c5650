using Rapid;
using Rapid.Xml;
using UnityEngine;

namespace Rapid.Unity {
	public struct Layer : IXmlSerializable {
		public int Index;
		/// <summary>
		/// Looked up from the current project layer table each time, so it follows renames.
		/// </summary>
		public string Name { get { return LayerMask.LayerToName(Index); } }

		public Layer(int index) {
			Index = index;
		}

		public Layer(string layerName) {
			Index = LayerMask.NameToLayer(layerName);
		}

		public void Deserialized() {

		}

		public XmlNode ToXml() {
			return new XmlNode("Layer", 
				new XmlAttribute("Name", LayerMask.LayerToName(Index)), 
				new XmlAttribute("Index", Index));
		}

		/// <summary>
		/// When a Name attribute is present, Index is looked up from that name; a name with no
		/// layer falls back to the Index attribute.
		/// </summary>
		public void FromXml(XmlNode node) {
			XmlAttribute attr = node.TryGetAttribute("Name");
			if (attr != null) {
				Index = LayerMask.NameToLayer(attr.Value);
				if (Index < 0) Index = node.TryGetAttributeInt("Index", 0);
			}
			else {
				Index = node.TryGetAttributeInt("Index", 0);
			}
		}
	}
}
