/*
 * Object with a tint color and an opacity given as a byte or a percentage.
 */
using UnityEngine;

namespace Rapid.Unity
{
	public interface IColorable : IObject
	{
		Color32 Tint {get;set;}
		byte Opacity {get;set;}
		float OpacityPercent {get;set;}
	}
}
