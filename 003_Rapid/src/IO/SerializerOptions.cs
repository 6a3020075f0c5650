/*
 * Declares two bit-flag enums for serializer settings; their members combine with bitwise OR.
 */
using System;

namespace Rapid.IO
{
	[Flags]
	public enum SerializeFlags
	{	None = 0x00000000,
		Optional = 0x00000001,
		AttributeOnly = 0x00000002,
		Xml = 0x00000004,
		OverrideAttribute = 0x00000008,

		/// <summary>
		/// DefaultFlags equals None, so it sets no bits.
		/// </summary>
		DefaultFlags = None }

	[Flags]
	public enum SerializerOptions
	{
		None = 0,
		ThrowErrors = 1,
		CollectErrors = 2,
		SerializeAllPublic = 4,
		IncludeDefaultAttributes = 8,

		/// <summary>
		/// This sets values 2, 4 and 8, giving 14; AllOptions adds ThrowErrors, giving 15.
		/// </summary>
		DefaultOptions = CollectErrors | SerializeAllPublic | IncludeDefaultAttributes,
		SaveStateOptions = ThrowErrors,
		AllOptions = ThrowErrors | CollectErrors | SerializeAllPublic | IncludeDefaultAttributes
	}
}
