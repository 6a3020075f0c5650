/*
 * XML-serializable object whose OnCreated and Clone take a source object, plus an OnCloned hook.
 */
using System;
using Rapid.Xml;

namespace Rapid.Unity
{
	public interface ICloneable : IObject, IXmlSerializable
	{
		void OnCreated(ICloneable source);
		void Clone(ICloneable source);
		void OnCloned();
	}
}
