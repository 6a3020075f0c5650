/*
 * Where a referenced resource comes from: none, a package, embedded data or a URL.
 */
using Rapid.IO;

namespace Rapid.Unity
{
	public enum ResourceReferenceType : byte
	{
		Null,
		FromPackage,
		Embedded,
		FromUrl
	}
}
