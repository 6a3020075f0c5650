using UnityEngine;

namespace Rapid.Unity
{
	/// <summary>
	/// Colour arithmetic on Color32 (channels clamped to 0..255) and colour interpolation.
	/// </summary>
	public static class ColorExtensions
	{
		/// <summary>
		/// a at t 0, b at t 1.
		/// </summary>
		public static Color32 Lerp(this float t, Color32 a, Color32 b) { return Color32.Lerp(a, b, t); }
		public static Color Lerp(float t, Color a, Color b) { return Color.Lerp(a, b, t); }

		public static Color32 GetMultiplyRgba(this Color32 c, float f)
		{
			return new Color32(Mathr.ClampByte((int)(c.r * f + 0.5f)), Mathr.ClampByte((int)(c.g * f + 0.5f)), Mathr.ClampByte((int)(c.b * f + 0.5f)), Mathr.ClampByte((int)(c.a * f + 0.5f)));
		}

		public static Color32 GetAddRgba(this Color32 a, Color32 b)
		{
			return new Color32(Mathr.ClampByte(a.r + b.r), Mathr.ClampByte(a.g + b.g), Mathr.ClampByte(a.b + b.b), Mathr.ClampByte(a.a + b.a));
		}

		/// <summary>
		/// Adds the colours, keeping a's alpha.
		/// </summary>
		public static Color32 GetAddRgb(this Color32 a, Color32 b)
		{
			return new Color32(Mathr.ClampByte(a.r + b.r), Mathr.ClampByte(a.g + b.g), Mathr.ClampByte(a.b + b.b), a.a);
		}

		/// <summary>
		/// Luminance from 0 to 1.
		/// </summary>
		public static float GrayScale(this Color32 c)
		{
			return (0.299f * c.r + 0.587f * c.g + 0.114f * c.b) / 255f;
		}

		/// <summary>
		/// The colour laid over bottom by its alpha.
		/// </summary>
		public static Color32 Blend(this Color32 top, Color32 bottom)
		{
			float ta = top.a / 255f;
			float ba = bottom.a / 255f * (1f - ta);
			float a = ta + ba;
			if (a <= 0f) return new Color32(0, 0, 0, 0);
			return new Color32(
				Mathr.ClampByte((int)((top.r * ta + bottom.r * ba) / a + 0.5f)),
				Mathr.ClampByte((int)((top.g * ta + bottom.g * ba) / a + 0.5f)),
				Mathr.ClampByte((int)((top.b * ta + bottom.b * ba) / a + 0.5f)),
				Mathr.ClampByte((int)(a * 255f + 0.5f)));
		}

		/// <summary>
		/// RGBA in one int, r in the highest byte.
		/// </summary>
		public static int PackColor(this Color32 c)
		{
			return (c.r << 24) | (c.g << 16) | (c.b << 8) | c.a;
		}

		/// <summary>
		/// Whether r, g and b each differ by at most tolerance.
		/// </summary>
		public static bool EqualsRgb(this Color32 a, Color32 b, int tolerance)
		{
			return Mathr.Abs(a.r - b.r) <= tolerance && Mathr.Abs(a.g - b.g) <= tolerance && Mathr.Abs(a.b - b.b) <= tolerance;
		}

		/// <summary>
		/// The summed difference of r, g and b.
		/// </summary>
		public static int GetDiffSumRgb(this Color32 a, Color32 b)
		{
			return Mathr.Abs(a.r - b.r) + Mathr.Abs(a.g - b.g) + Mathr.Abs(a.b - b.b);
		}

		/// <summary>
		/// a moved towards b by amount (0 keeps a, 255 gives b), all four channels.
		/// </summary>
		public static Color32 BlendLinear(this Color32 a, Color32 b, byte amount)
		{
			return new Color32((byte)(a.r + (b.r - a.r) * amount / 255), (byte)(a.g + (b.g - a.g) * amount / 255), (byte)(a.b + (b.b - a.b) * amount / 255), (byte)(a.a + (b.a - a.a) * amount / 255));
		}

		public static Color32 UnpackColor(this int packed)
		{
			return new Color32((byte)(packed >> 24), (byte)(packed >> 16), (byte)(packed >> 8), (byte)packed);
		}
	}
}
