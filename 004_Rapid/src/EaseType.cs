/*
 * Names the Linear curve plus Quad, Cubic, Sine, Circ, Elastic and Bounce curves, each in in, out
 * and in-out forms.
 */
namespace Rapid {

	/// <summary>
	/// The easing curves EaseMath.Animate applies.
	/// </summary>
	public enum EaseType {
		Linear,
		QuadEaseIn,
		QuadEaseOut,
		QuadEaseInOut,
		CubicEaseIn,
		CubicEaseOut,
		CubicEaseInOut,
		SineEaseIn,
		SineEaseOut,
		SineEaseInOut,
		CircEaseIn,
		CircEaseOut,
		CircEaseInOut,
		ElasticEaseIn,
		ElasticEaseOut,
		ElasticEaseInOut,
		BounceEaseIn,
		BounceEaseOut,
		BounceEaseInOut
	}
}
