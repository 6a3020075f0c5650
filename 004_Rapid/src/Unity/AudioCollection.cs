using Rapid;

namespace Rapid.Unity
{
	/// <summary>
	/// This class represents an audio effect collection.
	/// </summary>
	public sealed class AudioCollection : AudioEffectCollection { }
}
