using UnityEngine;

namespace Rapid.Unity
{
	/// <summary>
	/// This class is deprecated, <see cref="ComponentExtended"/> should be used instead.
	/// </summary>
	[AddComponentMenu("Rapid/Generic/Mono Extended (Deprecated: use ComponentExtended)")]
	public class MonoExtended : ComponentExtended { }
}
