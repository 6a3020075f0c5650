/*
 * Contract for converting an object to and from an XmlNode.
 */
using Rapid;

namespace Rapid.Xml
{
	public interface IXmlSerializable
	{
		void Deserialized();
		XmlNode ToXml();
		void FromXml(XmlNode node);
	}
}
