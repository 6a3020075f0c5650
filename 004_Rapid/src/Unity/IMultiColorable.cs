/*
 * Object with an array of tint colors, a MaxTints count, and per-index get and set.
 */
using UnityEngine;

namespace Rapid.Unity
{
	public interface IMultiColorable : IObject
	{
		Color32[] Colors {get;}
		int MaxTints {get;}
		
		Color32 GetTint(int index);
		void SetTint(int index, Color32 tint);
	}
}
