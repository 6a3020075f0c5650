/*
 * Describes a nine-slice sprite: a texture plus Borders that give the pixel size of its fixed
 * edges, and turns them into UV coordinates for the nine cells of the grid. Every UV method
 * divides the border sizes by the texture size to get fractions of the 0..1 UV range, then picks
 * the corner, edge or centre cell named by a RectangleAnchor2. Each cell is a quad of four
 * vertices ordered (left, min v), (right, min v), (left, max v), (right, max v), the same order
 * CreateQuadTriangles indexes.
 */
using System;
using Rapid.Unity;
using UnityEngine;

namespace Rapid.Sprites
{
	// http://en.wikipedia.org/wiki/Nine-slice_scaling
	[Serializable]

	// <summary>
	// Apply this to any mesh that is based on a 9 scale grid sprite
	// </summary>

	public class Scale9Grid : ScriptableObject
	{
		public Material Material;
		/// <summary>
		/// Supplies the pixel size that turns Borders into UV fractions; it must be assigned before
		/// any UV method runs, because TextureSizeScale reads its width and height.
		/// </summary>
		public Texture2D Texture;
		/// <summary>
		/// Read as pixel sizes: xMin is the left border, xMax the right, yMin the border at v = 0
		/// and yMax the one at v = 1. Unity's Rect computes xMax and yMax as x + width and y +
		/// height, so the right and far borders come from those sums.
		/// </summary>
		public Rect Borders;

		/// <summary>
		/// Returns a new array of length size with every element set to fill, such as one color per
		/// mesh vertex; size 0 gives an empty array.
		/// </summary>
		public static Color32[] CreateColors(int size, Color32 fill)
		{
			Color32[] colors = new Color32[size];
			for (int i = 0; i < size; i++)
				colors[i] = fill;

			return colors;
		}

		public static Vector3[] CreateVectors(int size, Vector3 vector)
		{
			Vector3[] vector3s = new Vector3[size];
			for (int i = 0; i < size; i++)
				vector3s[i] = vector;

			return vector3s;
		}

		/// <summary>
		/// Builds the index list for quads stored as consecutive groups of four vertices, two
		/// triangles each, so the result has quads * 6 entries. For quads = 2 it returns 0,2,1,
		/// 1,2,3, 4,6,5, 5,6,7.
		/// </summary>
		public static int[] CreateQuadTriangles(int quads)
		{
			int vertices = 0;
			int[] triangles = new int[quads * 6];
			int index = 0;
			for (int i = 0; i < quads; i++)
			{
				// Offsets +0..+3 match the UV order of the Assign methods; the triangles 0-2-1 and
				// 1-2-3 share the 1-2 diagonal.
				triangles[index++] = vertices;
				triangles[index++] = vertices + 2;
				triangles[index++] = vertices + 1;

				triangles[index++] = vertices + 1;
				triangles[index++] = vertices + 2;
				triangles[index++] = vertices + 3;
				vertices += 4;
			}

			return triangles;
		}

		/// <summary>
		/// One texel in UV units, computed in double and narrowed to float; a 64 by 32 texture
		/// gives (0.015625, 0.03125).
		/// </summary>
		public Vector2 TextureSizeScale
		{
			get { return new Vector2((float)(1d / Texture.width), (float)(1d / Texture.height)); }
		}

		/// <summary>
		/// Returns one cell's UV rectangle. With a 64-pixel-wide texture, xMin 8 and xMax 16 give
		/// ltX 0.125 and rtX 0.25, so x0 = 0.125, x1 = 0.75, and the Top cell spans u 0.125 to
		/// 0.75.
		/// </summary>
		public Aabb2 GetUvs(RectangleAnchor2 part)
		{
			Vector2 texSizeScale = TextureSizeScale;
			float ltX = Borders.xMin * texSizeScale.x;
			float rtX = Borders.xMax * texSizeScale.x;
			float ltY = Borders.yMin * texSizeScale.y;
			float rtY = Borders.yMax * texSizeScale.y;

			float minX = 0f;
			float midX = 1f;
			float minY = 0f;
			float midY = 1f;

			float x0 = minX + ltX;
			float x1 = midX - rtX;
			float y0 = minY + ltY;
			float y1 = midY - rtY;

			// An anchor not listed in the switch returns this box as constructed, with Min and Max
			// never set.
			Aabb2 box = new Aabb2();

			switch (part)
			{
				case RectangleAnchor2.TopLeft:
					box.Min = new Vector2(minX, minY);
					box.Max = new Vector2(x0, y0);
					return box;

				case RectangleAnchor2.Top:
					box.Min = new Vector2(x0, minY);
					box.Max = new Vector2(x1, y0);
					return box;

				case RectangleAnchor2.TopRight:
					box.Min = new Vector2(x1, minY);
					box.Max = new Vector2(midX, y0);
					return box;

				case RectangleAnchor2.Left:
					box.Min = new Vector2(minX, y0);
					box.Max = new Vector2(x0, y1);
					return box;

				case RectangleAnchor2.Center:
					box.Min = new Vector2(x0, y0);
					box.Max = new Vector2(x1, y1);
					return box;

				case RectangleAnchor2.Right:
					box.Min = new Vector2(x1, y0);
					box.Max = new Vector2(midX, y1);
					return box;

				case RectangleAnchor2.BottomLeft:
					box.Min = new Vector2(minX, y1);
					box.Max = new Vector2(x0, midY);
					return box;

				case RectangleAnchor2.Bottom:
					box.Min = new Vector2(x0, y1);
					box.Max = new Vector2(x1, midY);
					return box;

				case RectangleAnchor2.BottomRight:
					box.Min = new Vector2(x1, y1);
					box.Max = new Vector2(midX, midY);
					return box;
			}

			return box;
		}

		/// <summary>
		/// Appends one cell's four UVs in quad vertex order, so calls for several parts in turn
		/// line up with CreateQuadTriangles over the same count. An anchor not in the switch
		/// appends nothing.
		/// </summary>
		public void AssignUvs(System.Collections.Generic.IList<Vector2> uvs, RectangleAnchor2 part)
		{
			Vector2 texSizeScale = TextureSizeScale;
			float ltX = Borders.xMin * texSizeScale.x;
			float rtX = Borders.xMax * texSizeScale.x;
			float ltY = Borders.yMin * texSizeScale.y;
			float rtY = Borders.yMax * texSizeScale.y;

			float minX = 0f;
			float midX = 1f;
			float minY = 0f;
			float midY = 1f;

			float x0 = minX + ltX;
			float x1 = midX - rtX;
			float y0 = minY + ltY;
			float y1 = midY - rtY;

			switch (part)
			{
				case RectangleAnchor2.TopLeft:
					uvs.Add(new Vector2(minX, minY));
					uvs.Add(new Vector2(x0, minY));
					uvs.Add(new Vector2(minX, y0));
					uvs.Add(new Vector2(x0, y0));
					break;
				case RectangleAnchor2.Top:
					uvs.Add(new Vector2(x0, minY));
					uvs.Add(new Vector2(x1, minY));
					uvs.Add(new Vector2(x0, y0));
					uvs.Add(new Vector2(x1, y0));
					break;
				case RectangleAnchor2.TopRight:
					uvs.Add(new Vector2(x1, minY));
					uvs.Add(new Vector2(midX, minY));
					uvs.Add(new Vector2(x1, y0));
					uvs.Add(new Vector2(midX, y0));
					break;
				case RectangleAnchor2.Left:
					uvs.Add(new Vector2(minX, y0));
					uvs.Add(new Vector2(x0, y0));
					uvs.Add(new Vector2(minX, y1));
					uvs.Add(new Vector2(x0, y1));
					break;
				case RectangleAnchor2.Center:
					uvs.Add(new Vector2(x0, y0));
					uvs.Add(new Vector2(x1, y0));
					uvs.Add(new Vector2(x0, y1));
					uvs.Add(new Vector2(x1, y1));
					break;
				case RectangleAnchor2.Right:
					uvs.Add(new Vector2(x1, y0));
					uvs.Add(new Vector2(midX, y0));
					uvs.Add(new Vector2(x1, y1));
					uvs.Add(new Vector2(midX, y1));
					break;
				case RectangleAnchor2.BottomLeft:
					uvs.Add(new Vector2(minX, y1));
					uvs.Add(new Vector2(x0, y1));
					uvs.Add(new Vector2(minX, midY));
					uvs.Add(new Vector2(x0, midY));
					break;
				case RectangleAnchor2.Bottom:
					uvs.Add(new Vector2(x0, y1));
					uvs.Add(new Vector2(x1, y1));
					uvs.Add(new Vector2(x0, midY));
					uvs.Add(new Vector2(x1, midY));
					break;
				case RectangleAnchor2.BottomRight:
					uvs.Add(new Vector2(x1, y1));
					uvs.Add(new Vector2(midX, y1));
					uvs.Add(new Vector2(x1, midY));
					uvs.Add(new Vector2(midX, midY));
					break;
			}
		}

		/// <summary>
		/// Writes _uvs[startIndex] through _uvs[startIndex + 3], overwriting them; the array needs
		/// at least startIndex + 4 entries or an IndexOutOfRangeException is thrown.
		/// </summary>
		public void AssignUvs(Vector2[] _uvs, int startIndex, RectangleAnchor2 part)
		{
			Vector2 texSizeScale = TextureSizeScale;
			float ltX = Borders.xMin * texSizeScale.x;
			float rtX = Borders.xMax * texSizeScale.x;
			float ltY = Borders.yMin * texSizeScale.y;
			float rtY = Borders.yMax * texSizeScale.y;

			float minX = 0f;
			float midX = 1f;
			float minY = 0f;
			float midY = 1f;

			float x0 = minX + ltX;
			float x1 = midX - rtX;
			float y0 = minY + ltY;
			float y1 = midY - rtY;

			switch (part)
			{
				case RectangleAnchor2.TopLeft:
					_uvs[startIndex] = new Vector2(minX, minY);
					_uvs[startIndex + 1] = new Vector2(x0, minY);
					_uvs[startIndex + 2] = new Vector2(minX, y0);
					_uvs[startIndex + 3] = new Vector2(x0, y0);
					break;
				case RectangleAnchor2.Top:
					_uvs[startIndex] = new Vector2(x0, minY);
					_uvs[startIndex + 1] = new Vector2(x1, minY);
					_uvs[startIndex + 2] = new Vector2(x0, y0);
					_uvs[startIndex + 3] = new Vector2(x1, y0);
					break;
				case RectangleAnchor2.TopRight:
					_uvs[startIndex] = new Vector2(x1, minY);
					_uvs[startIndex + 1] = new Vector2(midX, minY);
					_uvs[startIndex + 2] = new Vector2(x1, y0);
					_uvs[startIndex + 3] = new Vector2(midX, y0);
					break;
				case RectangleAnchor2.Left:
					_uvs[startIndex] = new Vector2(minX, y0);
					_uvs[startIndex + 1] = new Vector2(x0, y0);
					_uvs[startIndex + 2] = new Vector2(minX, y1);
					_uvs[startIndex + 3] = new Vector2(x0, y1);
					break;
				case RectangleAnchor2.Center:
					_uvs[startIndex] = new Vector2(x0, y0);
					_uvs[startIndex + 1] = new Vector2(x1, y0);
					_uvs[startIndex + 2] = new Vector2(x0, y1);
					_uvs[startIndex + 3] = new Vector2(x1, y1);
					break;
				case RectangleAnchor2.Right:
					_uvs[startIndex] = new Vector2(x1, y0);
					_uvs[startIndex + 1] = new Vector2(midX, y0);
					_uvs[startIndex + 2] = new Vector2(x1, y1);
					_uvs[startIndex + 3] = new Vector2(midX, y1);
					break;
				case RectangleAnchor2.BottomLeft:
					_uvs[startIndex] = new Vector2(minX, y1);
					_uvs[startIndex + 1] = new Vector2(x0, y1);
					_uvs[startIndex + 2] = new Vector2(minX, midY);
					_uvs[startIndex + 3] = new Vector2(x0, midY);
					break;
				case RectangleAnchor2.Bottom:
					_uvs[startIndex] = new Vector2(x0, y1);
					_uvs[startIndex + 1] = new Vector2(x1, y1);
					_uvs[startIndex + 2] = new Vector2(x0, midY);
					_uvs[startIndex + 3] = new Vector2(x1, midY);
					break;
				case RectangleAnchor2.BottomRight:
					_uvs[startIndex] = new Vector2(x1, y1);
					_uvs[startIndex + 1] = new Vector2(midX, y1);
					_uvs[startIndex + 2] = new Vector2(x1, midY);
					_uvs[startIndex + 3] = new Vector2(midX, midY);
					break;
			}
		}

		/// <summary>
		/// Fills indices 0..35 with all nine cells, so cell k occupies 4k..4k+3 (the centre, k = 4,
		/// is 16..19); it pairs with CreateQuadTriangles(9), which gives 54 indices.
		/// </summary>
		public void AssignAllUvs(Vector2[] _uvs)
		{
			// order is row by row

			Vector2 texSizeScale = TextureSizeScale;

			float ltX = Borders.xMin * texSizeScale.x;
			float rtX = Borders.xMax * texSizeScale.x;
			float ltY = Borders.yMin * texSizeScale.y;
			float rtY = Borders.yMax * texSizeScale.y;

			float minX = 0f;
			float midX = 1f;
			float minY = 0f;
			float midY = 1f;

			// Neighbouring cells share these cut values, so a row ending at y0 meets the next row
			// starting there with no gap.
			float x0 = minX + ltX;
			float x1 = midX - rtX;
			float y0 = minY + ltY;
			float y1 = midY - rtY;

			// top row
			// tl
			_uvs[0] = new Vector2(minX, minY);
			_uvs[1] = new Vector2(x0, minY);
			_uvs[2] = new Vector2(minX, y0);
			_uvs[3] = new Vector2(x0, y0);

			// t
			_uvs[4] = new Vector2(x0, minY);
			_uvs[5] = new Vector2(x1, minY);
			_uvs[6] = new Vector2(x0, y0);
			_uvs[7] = new Vector2(x1, y0);

			// tr
			_uvs[8] = new Vector2(x1, minY);
			_uvs[9] = new Vector2(midX, minY);
			_uvs[10] = new Vector2(x1, y0);
			_uvs[11] = new Vector2(midX, y0);

			// middle row
			// l
			_uvs[12] = new Vector2(minX, y0);
			_uvs[13] = new Vector2(x0, y0);
			_uvs[14] = new Vector2(minX, y1);
			_uvs[15] = new Vector2(x0, y1);

			// m
			_uvs[16] = new Vector2(x0, y0);
			_uvs[17] = new Vector2(x1, y0);
			_uvs[18] = new Vector2(x0, y1);
			_uvs[19] = new Vector2(x1, y1);

			// r
			_uvs[20] = new Vector2(x1, y0);
			_uvs[21] = new Vector2(midX, y0);
			_uvs[22] = new Vector2(x1, y1);
			_uvs[23] = new Vector2(midX, y1);

			// bottom row
			// bl
			_uvs[24] = new Vector2(minX, y1);
			_uvs[25] = new Vector2(x0, y1);
			_uvs[26] = new Vector2(minX, midY);
			_uvs[27] = new Vector2(x0, midY);

			// b
			_uvs[28] = new Vector2(x0, y1);
			_uvs[29] = new Vector2(x1, y1);
			_uvs[30] = new Vector2(x0, midY);
			_uvs[31] = new Vector2(x1, midY);

			// br
			_uvs[32] = new Vector2(x1, y1);
			_uvs[33] = new Vector2(midX, y1);
			_uvs[34] = new Vector2(x1, midY);
			_uvs[35] = new Vector2(midX, midY);
		}
	}
}
