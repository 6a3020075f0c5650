/*
 * Maps a progress t through the easing curve that an EaseType selects, then scales the result
 * between start and end. Ease computes the eased fraction and Animate interpolates with it.
 * Elastic and bounce ease-in curves mirror their ease-out helper as 1 - f(1 - t). Their in-out
 * curves run each half at double speed and scale it by 0.5. t is not clamped, so Circ curves give
 * NaN past 1, where the square root gets a negative argument.
 */
using UnityEngine;

namespace Rapid {

	/// <summary>
	/// Easing curves over a percent t (0 to 1) from start to end.
	/// </summary>
	public static class EaseMath {

		public static float Animate(EaseType type, float t, float start, float end) {
			// Example: with SineEaseInOut, t 0.5, start 10 and end 20, Ease gives 0.5, so the
			// result is 15.
			return start + (end - start) * Ease(type, t);
		}

		public static float SineInOut(float t, float start, float end) {
			return Animate(EaseType.SineEaseInOut, t, start, end);
		}

		public static float CircInOut(float t, float start, float end) {
			return Animate(EaseType.CircEaseInOut, t, start, end);
		}

		/// <summary>
		/// A decaying swing that starts and ends at 0, for bounce effects over duration.
		/// </summary>
		public static float Punch(float t, float duration = 1f) {
			float p = t / duration;
			// Outside the open range (0, 1) of progress the swing is exactly 0.
			if (p <= 0f || p >= 1f) return 0f;
			// Example: t 1 and duration 2 give p 0.5, which yields 2^-5 × sin(10.47) ≈ 0.03125 ×
			// -0.866 ≈ -0.027.
			return Mathf.Pow(2f, -10f * p) * Mathf.Sin(p * (2f * Mathf.PI) / 0.3f);
		}

		/// <summary>
		/// The eased progress (0 at t 0, 1 at t 1) of the curve.
		/// </summary>
		public static float Ease(EaseType type, float t) {
			switch (type) {
				case EaseType.QuadEaseIn: return t * t;
				case EaseType.QuadEaseOut: return t * (2f - t);
				// Both branches give 0.5 at t 0.5, so the curve joins without a jump.
				case EaseType.QuadEaseInOut: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
				case EaseType.CubicEaseIn: return t * t * t;
				case EaseType.CubicEaseOut: { float u = t - 1f; return u * u * u + 1f; }
				case EaseType.CubicEaseInOut: { float u = 2f * t - 2f; return t < 0.5f ? 4f * t * t * t : 0.5f * u * u * u + 1f; }
				case EaseType.SineEaseIn: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
				case EaseType.SineEaseOut: return Mathf.Sin(t * Mathf.PI * 0.5f);
				case EaseType.SineEaseInOut: return 0.5f * (1f - Mathf.Cos(Mathf.PI * t));
				case EaseType.CircEaseIn: return 1f - Mathf.Sqrt(1f - t * t);
				case EaseType.CircEaseOut: { float u = t - 1f; return Mathf.Sqrt(1f - u * u); }
				case EaseType.CircEaseInOut: {
					float u = 2f * t;
					if (u < 1f) return 0.5f * (1f - Mathf.Sqrt(1f - u * u));
					u -= 2f;
					return 0.5f * (Mathf.Sqrt(1f - u * u) + 1f);
				}
				case EaseType.ElasticEaseIn: return 1f - ElasticOut(1f - t);
				case EaseType.ElasticEaseOut: return ElasticOut(t);
				// The first half maps t 0 to 0.5 onto the mirrored out-curve; the second half maps
				// 0.5 to 1 onto the plain one.
				case EaseType.ElasticEaseInOut: return t < 0.5f ? 0.5f * (1f - ElasticOut(1f - 2f * t)) : 0.5f * (1f + ElasticOut(2f * t - 1f));
				case EaseType.BounceEaseIn: return 1f - BounceOut(1f - t);
				case EaseType.BounceEaseOut: return BounceOut(t);
				case EaseType.BounceEaseInOut: return t < 0.5f ? 0.5f * (1f - BounceOut(1f - 2f * t)) : 0.5f * (1f + BounceOut(2f * t - 1f));
				// Linear, and any value not listed above, returns t unchanged.
				default: return t;
			}
		}

		static float ElasticOut(float t) {
			if (t <= 0f) return 0f;
			if (t >= 1f) return 1f;
			// Example: t 0.5 gives 0.03125 × sin(8.90) + 1 ≈ 0.03125 × 0.5 + 1 ≈ 1.016, which
			// overshoots 1 before settling.
			return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
		}

		static float BounceOut(float t) {
			// 7.5625 is 2.75 squared, so the first arc reaches exactly 1 at t = 1/2.75. Each later
			// arc is a smaller bounce that dips below 1.
			if (t < 1f / 2.75f) return 7.5625f * t * t;
			if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			// At t 1 the offset is 1/22, and 7.5625 × (1/22)² + 0.984375 = 0.015625 + 0.984375 =
			// 1.
			return 7.5625f * t * t + 0.984375f;
		}
	}
}
