using System;

namespace Rapid.IO
{
	/// <summary>
	/// Leaves a field or property out of serialization.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class SerializeIgnoreAttribute : Attribute
	{
	}
}
