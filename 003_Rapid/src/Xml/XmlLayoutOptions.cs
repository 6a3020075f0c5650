using System;

using Rapid;
using Rapid.IO;

namespace Rapid.Xml
{
	/// <summary>
	/// Specifies options to configure a layout of an <see cref="XmlNode"/> binary
	/// data summary or representation on disk.
	/// </summary>
	[Flags]
	public enum XmlLayoutOptions : byte
	{
		None = 0,
		/// <summary>
		/// Auto is 1|2 = 3. C# allows a member to refer to members declared after it.
		/// </summary>
		Auto = CascadeAttributes | SortAttributes,
		CascadeAttributes = 1,
		SortAttributes = 2,
		SeparateChildren = 4,
		SortChildren = 8,
	}
}
