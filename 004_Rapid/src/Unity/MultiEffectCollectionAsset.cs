using UnityEngine;

namespace Rapid.Unity
{
	/// <summary>
	/// An asset holding multi effects; a resource package adds each to its effects.
	/// </summary>
	public class MultiEffectCollectionAsset : ScriptableObject
	{
		public MultiEffect[] Effects;
	}
}
