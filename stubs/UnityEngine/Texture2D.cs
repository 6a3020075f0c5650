// Stand-in for the Unity engine (UnityEngine): Texture2D, keeping its pixels (PNG/JPG through StbImageSharp/StbImageWriteSharp). Only the members the project's code calls.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	/// <summary>
	/// Holds its pixels in a CPU-side Color32 array, rows bottom to top. LoadImage replaces the
	/// size, format and array, and PNG or JPG encoding flips the rows top-down for the image
	/// writer.
	/// </summary>
	public class Texture2D : Texture
	{
		int m_Width;
		int m_Height;
		// Rows bottom to top, as GetPixels32 returns them.
		Color32[] m_Pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }

		/// <summary>
		/// The mipmap and linear arguments are ignored here: no mip chain is built and no colour
		/// space is kept, while Unity uses both.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			m_Width = width;
			m_Height = height;
			this.format = format;
			filterMode = FilterMode.Bilinear;
			m_Pixels = new Color32[width * height];
		}

		public override int width { get { return m_Width; } }
		public override int height { get { return m_Height; } }
		public TextureFormat format { get; private set; }

		bool HasAlpha { get { return format == TextureFormat.ARGB32 || format == TextureFormat.RGBA32; } }

		// Formats without alpha read back opaque.
		Color32 Stored(Color32 c)
		{
			if (!HasAlpha) c.a = 255;
			return c;
		}

		public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }

		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			for (int i = 0; i < colors.Length; i++) m_Pixels[i] = Stored(colors[i]);
		}

		Color Texel(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Repeat)
			{
				x %= m_Width; if (x < 0) x += m_Width;
				y %= m_Height; if (y < 0) y += m_Height;
			}
			else
			{
				x = Mathf.Clamp(x, 0, m_Width - 1);
				y = Mathf.Clamp(y, 0, m_Height - 1);
			}
			return m_Pixels[y * m_Width + x];
		}

		// u, v in 0..1 from the lower left corner; texel centres at (i + 0.5) / size.
		public Color GetPixelBilinear(float u, float v)
		{
			if (m_Width == 0 || m_Height == 0) return new Color(0f, 0f, 0f, 0f);
			float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
			int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
			float tx = fx - x0, ty = fy - y0;
			Color bottom = Color.Lerp(Texel(x0, y0), Texel(x0 + 1, y0), tx);
			Color top = Color.Lerp(Texel(x0, y0 + 1), Texel(x0 + 1, y0 + 1), tx);
			return Color.Lerp(bottom, top, ty);
		}

		// Nothing is uploaded anywhere: the pixels are already in place.
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		// Nothing is rendered, so there is nothing to read back: the pixels stay as they are.
		public void ReadPixels(Rect source, int destX, int destY) { }

		public bool LoadImage(byte[] data)
		{
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			if (image == null) return false;
			m_Width = image.Width;
			m_Height = image.Height;
			bool alpha = image.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha || image.SourceComp == StbImageSharp.ColorComponents.GreyAlpha;
			// The format follows whether the decoded source had alpha, so an opaque PNG becomes
			// RGB24 here, while Unity loads every PNG as ARGB32.
			format = alpha ? TextureFormat.ARGB32 : TextureFormat.RGB24;
			m_Pixels = new Color32[m_Width * m_Height];
			byte[] d = image.Data;
			for (int y = 0; y < m_Height; y++)
			{
				int src = (m_Height - 1 - y) * m_Width * 4;
				for (int x = 0; x < m_Width; x++, src += 4)
					m_Pixels[y * m_Width + x] = new Color32(d[src], d[src + 1], d[src + 2], d[src + 3]);
			}
			return true;
		}

		byte[] TopDownBytes(int components)
		{
			byte[] d = new byte[m_Width * m_Height * components];
			int i = 0;
			for (int y = m_Height - 1; y >= 0; y--)
			{
				for (int x = 0; x < m_Width; x++)
				{
					Color32 c = m_Pixels[y * m_Width + x];
					d[i++] = c.r; d[i++] = c.g; d[i++] = c.b;
					if (components == 4) d[i++] = c.a;
				}
			}
			return d;
		}

		public byte[] EncodeToPNG()
		{
			int components = HasAlpha ? 4 : 3;
			using (MemoryStream ms = new MemoryStream())
			{
				new ImageWriter().WritePng(TopDownBytes(components), m_Width, m_Height,
					components == 4 ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, ms);
				return ms.ToArray();
			}
		}

		public byte[] EncodeToJPG()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				new ImageWriter().WriteJpg(TopDownBytes(3), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, 75);
				return ms.ToArray();
			}
		}

		internal override Object CloneAsset()
		{
			Texture2D c = (Texture2D)base.CloneAsset();
			c.m_Pixels = (Color32[])m_Pixels.Clone();
			return c;
		}
	}
}
