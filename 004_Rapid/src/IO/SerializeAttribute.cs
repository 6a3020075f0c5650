using System;

namespace Rapid.IO
{
	/// <summary>
	/// Marks a field or property for serialization, with flags and an optional default value.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class SerializeAttribute : Attribute
	{
		public SerializeFlags Flags { get; private set; }
		public object DefaultValue { get; private set; }

		public SerializeAttribute()
			: this(SerializeFlags.DefaultFlags, null)
		{ }

		public SerializeAttribute(SerializeFlags flags)
			: this(flags, null)
		{ }

		public SerializeAttribute(SerializeFlags flags, object defaultValue)
		{
			Flags = flags;
			DefaultValue = defaultValue;
		}
	}
}
