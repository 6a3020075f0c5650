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
		/// When a Name attribute is present, Index is not changed by this method.
		/// </summary>
		public void FromXml(XmlNode node) {
			XmlAttribute attr = node.TryGetAttribute("Name");
			if (attr != null) {
				int layer = LayerMask.NameToLayer(attr.Value);
			}
			else {
				Index = node.TryGetAttributeInt("Index", 0);
			}
		}
	}
}
