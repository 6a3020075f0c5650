/*
 * Gives Unity textures and Color32 grids a shared toolkit: creating point-filtered ARGB32
 * textures, copying pixels between textures and grids, sampling, resizing, layering and packing
 * colours, and loading image files from disk. Most operations work on an IGrid2<Color32> taken
 * from a texture through ToMap, because GetPixels32 gives a flat row-major array starting at the
 * bottom row. Methods that end in SetPixels32 without Apply leave the upload to the GPU to the
 * caller. ToTexture, GetPixels and RotateTexture180 call Apply themselves. The loaders are lazy
 * iterators built on TryLoadTexture, which turns any missing, unreadable or undecodable file into
 * null.
 */
using Rapid;
using Rapid.Collections;
using Rapid.IO;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Rapid.Unity
{
    public static class ImageExtensions
    {
        #region COMBINE

        /// <summary>
        /// Combines two alpha values by the chosen mode; any mode value not listed falls through to
        /// the constant. Because byte operands are promoted to int, Sum computes 200 + 100 = 300
        /// without wrapping, and ClampByte receives that full value.
        /// </summary>
        public static byte BlendAlphas(byte a, byte b, AlphaBlendMode blend, byte constant = 255)
        {
            switch (blend)
            {
                case AlphaBlendMode.Constant:

                    return constant;

                case AlphaBlendMode.Min:

                    return a < b ? a : b;

                case AlphaBlendMode.Max:

                    return a > b ? a : b;

                case AlphaBlendMode.Sum:

                    return Mathr.ClampByte(a + b);

                case AlphaBlendMode.Medium:

                    return Mathr.ClampByte((short)Mathr.MediumValue(a, b));

                case AlphaBlendMode.Difference:

                    return Mathr.ClampByte(Mathr.Difference(a, b));

                case AlphaBlendMode.Multiply:

                    return Mathr.MulBytes(a, b);
            }

            // Reached only for enum values that none of the cases handle.
            return constant;
        }

        #endregion

        #region PIXEL INDEXING

        /// <summary>
        /// Row-major flat index matching the layout of GetPixels32: with a width of 10, the point
        /// (3, 2) maps to 2 * 10 + 3 = 23.
        /// </summary>
        public static int GetTextureArrayIndex(Point2 p, int textureWidth)
        {
            return p.y * textureWidth + p.x;
        }

        #endregion

        #region CREATE

        public static Texture2D CreateImage(Point2 size)
        {
            return CreateImage(size.x, size.y);
        }
        public static Texture2D CreateImage(Point2 size, string name)
        {
            return CreateImage(size.x, size.y, name);
        }
        /// <summary>
        /// The last constructor argument makes the texture linear, and mipmaps are off. Point
        /// filtering with clamping keeps each texel crisp and stops edge samples from wrapping to
        /// the opposite side.
        /// </summary>
        public static Texture2D CreateImage(int width, int height)
        {
            Texture2D tex = new Texture2D(width, height, TextureFormat.ARGB32, false, true);

            tex.filterMode = FilterMode.Point;
            tex.anisoLevel = 0;
            tex.wrapMode = TextureWrapMode.Clamp;
            return tex;
        }
        /// <summary>
        /// Same setup as the unnamed overload, with the name assigned before the sampling settings.
        /// </summary>
        public static Texture2D CreateImage(int width, int height, string name)
        {
            Texture2D tex = new Texture2D(width, height, TextureFormat.ARGB32, false, true);
            tex.name = name;

            tex.filterMode = FilterMode.Point;
            tex.anisoLevel = 0;
            tex.wrapMode = TextureWrapMode.Clamp;
            return tex;
        }

        public static Rapid.Collections.IGrid2<Color32> CreateMap(Point2 size)
        {
            return Grid2.CreateGrid<Color32>(size);
        }

        #endregion

        #region SIZE/MAP

        public static Point2 GetSize(this Texture texture)
        {
            return new Point2(texture.width, texture.height);
        }

        /// <summary>
        /// Sets every pixel to the colour (Apply uploads it).
        /// </summary>
        public static void Clear(this Texture2D texture, Color32 color)
        {
            // A full-size array is allocated on every call so one SetPixels32 can overwrite every
            // texel at once.
            Color32[] pixels = new Color32[texture.width * texture.height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = color;
            texture.SetPixels32(pixels);
        }

        /// <summary>
        /// The texture's pixels as a grid, row by row from the bottom as GetPixels32 gives them.
        /// </summary>
        public static Rapid.Collections.IGrid2<Color32> ToMap(this Texture2D texture)
        {
            return Grid2.CreateGrid<Color32>(texture.GetSize(), texture.GetPixels32());
        }

        #endregion

        #region COMPILE

        /// <summary>
        /// Returns null instead of a texture when the grid has zero width or height. Otherwise it
        /// copies the grid's flat element array as is and calls Apply, so the result is ready to
        /// use.
        /// </summary>
        public static Texture2D ToTexture(this IGrid2<Color32> map)
        {
            if (map.Size.x == 0 || map.Size.y == 0) return null;
            Texture2D tex = CreateImage(map.Size);
            tex.SetPixels32(map.Elements);
            tex.Apply();

            return tex;
        }
        public static bool SavePngToFile(this Rapid.Collections.IGrid2<Color32> map, string path, bool overwrite)
        {
            return map.ToTexture().SavePngToFile(path, overwrite);
        }
        /// <summary>
        /// False, writing nothing, when the file exists and overwrite is off.
        /// </summary>
        public static bool SavePngToFile(this Texture2D texture, string path, bool overwrite)
        {
            // When overwrite is true, WriteAllBytes replaces any existing file completely.
            if (!overwrite && File.Exists(path)) return false;
            File.WriteAllBytes(path, texture.EncodeToPNG());
            return true;
        }

        #endregion

        #region GET PIXELS

        public static Texture2D GetPixels(this Texture2D texture, Rect area)
        {
            return texture.GetPixels(area.GetPointRect());
        }
        public static Texture2D GetPixels(this Texture2D texture, Rapid.PointRect2 rect)
        {
            return texture.ToMap().GetPixels(rect.Min, rect.Max);
        }
        public static Texture2D GetPixels(this Texture2D texture, Point2 min, Point2 max)
        {
            return texture.ToMap().GetPixels(min, max);
        }
        public static Texture2D GetPixels(this Rapid.Collections.IGrid2<Color32> map, Rapid.PointRect2 rect)
        {
            return map.GetPixels(rect.Min, rect.Max);
        }
        /// <summary>
        /// Copies the block that starts at min into a new, applied texture. Its size is max - min,
        /// clamped to between 1 and the map's size, so max is exclusive. For example, min (2,2) and
        /// max (10,6) on an 8-wide map give dif (8,4), which yields an 8×4 texture. A dif of zero
        /// or less still produces one pixel.
        /// </summary>
        public static Texture2D GetPixels(this Rapid.Collections.IGrid2<Color32> map, Point2 min, Point2 max)
        {
            Point2 dif = max - min;
            int width = Mathr.Max(1, Mathr.Min(map.Width, dif.x));
            int height = Mathr.Max(1, Mathr.Min(map.Height, dif.y));
            Texture2D texture = CreateImage(width, height);
            // Each texture pixel p is read from the grid at min + p, so the source block starts at
            // min and not at the origin.
            map.Write(texture, min);
            texture.Apply();
            return texture;
        }

        #endregion

        #region WRITE/READ

        /// <summary>
        /// Writes the specified Grid to the specified texture.
        /// </summary>
        public static void Write(this Rapid.Collections.IGrid2<Color32> grid, Texture2D target)
        {
            // The loops run over the target's size, so the grid must cover at least that area.
            Point2 size = target.GetSize();
            var colors = target.ToMap();
            for (Point2 p = Point2.Zero; p.y < size.y; p.y++)
                for (p.x = 0; p.x < size.x; p.x++)
                    colors.Set(p, grid.Get(p));
            target.SetPixels32(colors.Elements);
        }
        /// <summary>
        /// Writes the specified Grid's values, starting at the specified offset, into the specified texture.
        /// </summary>
        public static void Write(this Rapid.Collections.IGrid2<Color32> grid, Texture2D target, Point2 gridOffset)
        {
            Point2 size = target.GetSize();
            // Builds a fresh map instead of reading the target, because every pixel is overwritten
            // anyway. The caller must call Apply to upload the result.
            var colors = CreateMap(target.GetSize());
            for (Point2 p = Point2.Zero; p.y < size.y; p.y++)
                for (p.x = 0; p.x < size.x; p.x++)
                    colors.Set(p, grid.Get(gridOffset + p));
            target.SetPixels32(colors.Elements);
        }
        /// <summary>
        /// Read the values of the texture into the specified grid.
        /// </summary>
        public static void Read(this Rapid.Collections.IGrid2<Color32> grid, Texture2D source)
        {
            // Walks the texture's full size and writes each pixel to the same point in the grid,
            // so the grid must be at least as large as the texture.
            Point2 size = source.GetSize();
            var colors = source.ToMap();
            for (Point2 p = Point2.Zero; p.y < size.y; p.y++)
                for (p.x = 0; p.x < size.x; p.x++)
                    grid.Set(p, colors.Get(p));
        }
        /// <summary>
        /// Read the values of the texture into the specified grid relative to the specified offset.
        /// </summary>
        public static void Read(this Rapid.Collections.IGrid2<Color32> grid, Texture2D target, Point2 gridOffset)
        {
            // Texture pixel p lands at gridOffset + p, so the grid must hold the texture's whole
            // area starting from that offset.
            Point2 size = target.GetSize();
            var colors = target.ToMap();
            for (Point2 p = Point2.Zero; p.y < size.y; p.y++)
                for (p.x = 0; p.x < size.x; p.x++)
                    grid.Set(gridOffset + p, colors.Get(p));
        }

        #endregion

        #region TRANSFORM

        /// <summary>
        /// Rotates a texture by 180degrees clockwise.
        /// </summary>
        public static void RotateTexture180(this Texture2D texture)
        {
            // Reversing the row-major array flips both the row order and the order within each
            // row, which is a 180-degree turn. The texture's width and height stay the same.
            Color32[] colors = texture.GetPixels32();
            System.Array.Reverse(colors);
            texture.SetPixels32(colors);
            texture.Apply();
        }

        #endregion

        #region ANALYZE

        /// <summary>
        /// Both corners are inclusive. min starts at 255 and max at 0, so an empty area (areaMin
        /// beyond areaMax) returns exactly those values. After each row the scan stops early once
        /// the full 0–255 range has been seen, because later pixels cannot widen it.
        /// </summary>
        public static void GetMinMaxAlpha(this Rapid.Collections.IGrid2<Color32> map, Point2 areaMin, Point2 areaMax, out byte min, out byte max)
        {
            min = 255;
            max = 0;
            for (Point2 p = areaMin; p.y <= areaMax.y; p.y++)
            {
                for (p.x = areaMin.x; p.x <= areaMax.x; p.x++)
                {
                    byte alpha = map[p].a;
                    min = alpha < min ? alpha : min;
                    max = alpha > max ? alpha : max;
                }
                //the full range has been found, no need to search further
                if (min == 0 && max == 255) return;
            }
        }

        /// <summary>
        /// Averages RGB over an inclusive rectangle and counts only pixels whose alpha is strictly
        /// greater than the threshold. A threshold of 0 therefore skips only fully transparent
        /// pixels. If no pixel qualifies, the sum stays zero and the result is opaque black. The
        /// alpha of the result is always 255.
        /// </summary>
        public static Color32 GetAvarageRgbInMapArea(this Rapid.Collections.IGrid2<Color32> map, Point2 min, Point2 max, int alphaThreshold)
        {
            int count = 0;
            Point4 sum = Point4.Zero;
            for (Point2 p = min; p.y <= max.y; p.y++)
            {
                for (p.x = min.x; p.x <= max.x; p.x++)
                {
                    Color32 col = map.Get(p);
                    if (col.a > alphaThreshold)
                    {
                        sum.x += col.r;
                        sum.y += col.g;
                        sum.z += col.b;
                        count++;
                    }
                }
            }
            // The division is guarded because an area with no qualifying pixels leaves count at
            // zero.
            if (count > 0) sum /= count;
            return new Color32(Mathr.ClampByte(sum.x), Mathr.ClampByte(sum.y), Mathr.ClampByte(sum.z), 255);
        }
        /// <summary>
        /// Same average, but a pixel also has to be true in searchSpace. The mask is read at the
        /// same points as the map, so it must cover the whole area.
        /// </summary>
        public static Color32 GetAvarageRgbInMapArea(this Rapid.Collections.IGrid2<Color32> map, Point2 min, Point2 max, Rapid.Collections.IGrid2<bool> searchSpace, int alphaThreshold)
        {
            int count = 0;
            Point4 sum = Point4.Zero;
            for (Point2 p = min; p.y <= max.y; p.y++)
            {
                for (p.x = min.x; p.x <= max.x; p.x++)
                {
                    Color32 col = map.Get(p);
                    if (col.a > alphaThreshold && searchSpace.Get(p))
                    {
                        sum.x += col.r;
                        sum.y += col.g;
                        sum.z += col.b;
                        count++;
                    }
                }
            }
            if (count > 0) sum /= count;
            return new Color32(Mathr.ClampByte(sum.x), Mathr.ClampByte(sum.y), Mathr.ClampByte(sum.z), 255);
        }

        #endregion

        #region MERGE

        /// <summary>
        /// u and v are normalized coordinates. Multiplying by the size and subtracting half a texel
        /// moves them to texel centres: with a width of 4, u = 0.5 becomes 1.5. texel comes from
        /// the Point2 built from those floats, and ratio is the fraction left after that
        /// conversion, which is used as the blend weight.
        /// </summary>
        public static Color32 GetBilinear(this Rapid.Collections.IGrid2<Color32> map, float u, float v, TextureWrapMode wrapMode)
        {
            u = u * map.Width - 0.5f;
            v = v * map.Height - 0.5f;
            Point2 texel = new Point2(u, v);
            Vector2 ratio = new Vector2(u - texel.x, v - texel.y);
            Vector2 invRatio = Vector2.one - ratio;

            Color32 topLeft, topRight, bottomLeft, bottomRight;
            // Only Repeat wraps the neighbour lookups. Every other wrap mode uses clamped lookups.
            if (wrapMode == TextureWrapMode.Repeat)
            {
                topLeft = map.GetRepeated(texel);
                topRight = map.GetRepeated(texel.x + 1, texel.y);
                bottomLeft = map.GetRepeated(texel.x, texel.y + 1);
                bottomRight = map.GetRepeated(texel.x + 1, texel.y + 1);
            }
            else
            {
                topLeft = map.GetClamped(texel);
                topRight = map.GetClamped(texel.x + 1, texel.y);
                bottomLeft = map.GetClamped(texel.x, texel.y + 1);
                bottomRight = map.GetClamped(texel.x + 1, texel.y + 1);
            }

            // The row at texel.y is mixed horizontally with weights invRatio.x and ratio.x. The
            // row at texel.y + 1 gets the same horizontal mix in the return line. The two rows are
            // then mixed vertically with invRatio.y and ratio.y.
            Color32 top = topLeft.GetMultiplyRgba(invRatio.x).GetAddRgba(topRight.GetMultiplyRgba(ratio.x));
            Color32 right = bottomRight.GetMultiplyRgba(ratio.x);
            return top.GetMultiplyRgba(invRatio.y).GetAddRgba(bottomLeft.GetMultiplyRgba(invRatio.x).GetAddRgba(right).GetMultiplyRgba(ratio.y));
        }
        /// <summary>
        /// Only Bilinear and Point are handled. Any other filter mode, such as Trilinear, returns
        /// null.
        /// </summary>
        public static Rapid.Collections.IGrid2<Color32> GetResizedMap(this Rapid.Collections.IGrid2<Color32> source, Point2 newSize, FilterMode filter)
        {
            switch (filter)
            {
                case FilterMode.Bilinear:

                    return source.GetResizedMapBilinear(newSize);

                case FilterMode.Point:

                    return source.GetResizedMapNearestNeighbor(newSize);
            }

            return null;
        }
        /// <summary>
        /// Each output pixel samples the source at u = x / newWidth. For a new width of 4 that
        /// gives u = 0, 0.25, 0.5 and 0.75. Sampling always clamps, so after the half-texel shift
        /// the first column reads the clamped edge texel instead of wrapping around.
        /// </summary>
        public static Rapid.Collections.IGrid2<Color32> GetResizedMapBilinear(this Rapid.Collections.IGrid2<Color32> source, Point2 newSize)
        {
            Rapid.Collections.IGrid2<Color32> result = CreateMap(newSize);

            // newSize components must be non-zero, or the steps divide by zero.
            Vector2 texelStep = new Vector2(1.0f / newSize.x, 1.0f / newSize.y);

            for (int y = 0; y < newSize.y; y++)
            {
                float v = y * texelStep.y;

                for (int x = 0; x < newSize.x; x++)
                {
                    float u = x * texelStep.x;
                    result.Set(x, y, source.GetBilinear(u, v, TextureWrapMode.Clamp));
                }
            }
            return result;
        }
        public static Rapid.Collections.IGrid2<Color32> GetResizedMapNearestNeighbor(this Rapid.Collections.IGrid2<Color32> source, Point2 newSize)
        {
            Rapid.Collections.IGrid2<Color32> result = CreateMap(newSize);

            int srcWidth = source.Width;
            int srcHeight = source.Height;

            // A 16.16 fixed-point step from one output pixel to the next in the source. With a
            // source width of 4 and a new width of 2, the step is (4 << 16) / 2 + 1 = 131073, so x
            // = 0 reads column 0 and x = 1 reads column 131073 >> 16 = 2.
            int invPixelWidth = ((srcWidth << 16) / newSize.x) + 1;
            int invPixelHeight = ((srcHeight << 16) / newSize.y) + 1;

            int srcInvPixelStep = 0;

            for (int y = 0; y < newSize.y; y++)
            {
                // The whole row shares one source row, taken from the integer part of the
                // accumulated vertical step.
                int srcY = srcInvPixelStep >> 16;
                int srcInvPixelX = 0;

                for (int x = 0; x < newSize.x; x++)
                {
                    result.Set(x, y, source.Get(srcInvPixelX >> 16, srcY));
                    srcInvPixelX += invPixelWidth;
                }
                srcInvPixelStep += invPixelHeight;
            }
            return result;
        }

        /// <summary>
        /// Derives a tangent-space normal map from the source's grayscale gradient, where strength
        /// scales the height differences. Each pixel compares its left and right neighbours and its
        /// upper and lower neighbours, read through GetSafe.
        /// </summary>
        public static Rapid.Collections.IGrid2<Color32> GenerateNormalMap(this Rapid.Collections.IGrid2<Color32> source, float strength)
        {
            Rapid.Collections.IGrid2<Color32> normalMap = CreateMap(source.Size);

            float val_r;
            float val_l;
            float val_u;
            float val_d;

            float _x;
            float _y;

            for (int y = 0; y < normalMap.Height; y++)
            {
                for (int x = 0; x < normalMap.Width; x++)
                {
                    val_l = source.GetSafe(x - 1, y).GrayScale() * strength;
                    val_r = source.GetSafe(x + 1, y).GrayScale() * strength;
                    val_u = source.GetSafe(x, y - 1).GrayScale() * strength;
                    val_d = source.GetSafe(x, y + 1).GrayScale() * strength;
                    // The difference is shifted by 1 and halved, so a flat area gives 0.5. For
                    // example, left 0.6 and right 0.2 give (0.4 + 1) * 0.5 = 0.7.
                    _x = (val_l - val_r + 1f) * 0.5f;
                    _y = (val_u - val_d + 1f) * 0.5f;

                    // The vertical slope is stored in both green and alpha, red holds the
                    // horizontal slope, and blue is fixed at 255.
                    byte alpha = _y.PercentToByte();
                    normalMap.Set(x, y, new Color32(_x.PercentToByte(), alpha, 255, alpha));
                }
            }
            return normalMap;
        }

        #endregion

        #region ADD/BLEND

        /// <summary>
        /// Both textures are converted to grids first. The result has the size of a, so b must be
        /// at least that large.
        /// </summary>
        public static Rapid.Collections.IGrid2<Color32> AddTextures(Texture2D a, Texture2D b, AlphaBlendMode blend, byte alphaConstant)
        {
            return GetAddImages(a.ToMap(), b.ToMap(), blend, alphaConstant);
        }
        public static Rapid.Collections.IGrid2<Color32> GetAddImages(Rapid.Collections.IGrid2<Color32> a, Rapid.Collections.IGrid2<Color32> b, AlphaBlendMode blend, byte alphaConstant)
        {
            Rapid.Collections.IGrid2<Color32> result = CreateMap(a.Size);
            AddImages(a, b, blend, alphaConstant, result);
            return result;
        }
        /// <summary>
        /// Loops over a's size and writes to result, so b and result must cover that area. RGB
        /// comes from GetAddRgb. The alpha returned by that call is then combined with b's alpha
        /// through BlendAlphas, using alphaConstant for the Constant mode and as the fallback.
        /// </summary>
        public static void AddImages(Rapid.Collections.IGrid2<Color32> a, Rapid.Collections.IGrid2<Color32> b, AlphaBlendMode blend, byte alphaConstant, IGrid2<Color32> result)
        {
            for (Point2 p = Point2.Zero; p.y < a.Height; p.y++)
            {
                for (p.x = 0; p.x < a.Width; p.x++)
                {
                    Color32 col = b.Get(p);
                    Color32 add = a.Get(p).GetAddRgb(col);
                    add.a = BlendAlphas(add.a, col.a, blend, alphaConstant);
                    result.Set(p, add);
                }
            }
        }

        public static Rapid.Collections.IGrid2<Color32> GetBlendImages(Rapid.Collections.IGrid2<Color32> topLayer, Rapid.Collections.IGrid2<Color32> baseLayer)
        {
            Rapid.Collections.IGrid2<Color32> result = CreateMap(topLayer.Size);
            BlendImages(topLayer, baseLayer, result);
            return result;
        }

        /// <summary>
        /// Composites topLayer over baseLayer within topLayer's size. A transparent top pixel takes
        /// the base pixel whole, including its alpha. An opaque top pixel, or a top over a fully
        /// transparent base, stays unchanged. Only a partial alpha over a visible base goes through
        /// Blend.
        /// </summary>
        public static void BlendImages(Rapid.Collections.IGrid2<Color32> topLayer, Rapid.Collections.IGrid2<Color32> baseLayer, Rapid.Collections.IGrid2<Color32> result)
        {
            for (Point2 p = Point2.Zero; p.y < topLayer.Height; p.y++)
                for (p.x = 0; p.x < topLayer.Width; p.x++)
                {
                    Color32 bottom = baseLayer.Get(p);
                    Color32 top = topLayer.Get(p);
                    if (top.a == 0) top = bottom;
                    else if (top.a < 255 && bottom.a > 0)
                    {
                        top = top.Blend(bottom);
                    }
                    result.Set(p, top);
                }
        }

        /// <summary>
        /// Draws the region areaStart to areaEnd (end exclusive) of the overlay onto the grid at
        /// gridOffset. The offset and both corners are clamped to their own grids first.
        /// </summary>
        public static void WriteOverlay(this Rapid.Collections.IGrid2<Color32> grid, Rapid.Collections.IGrid2<Color32> overlay, Point2 gridOffset, Point2 areaStart, Point2 areaEnd)
        {
            grid.Clamp(ref gridOffset);
            overlay.Clamp(ref areaStart);
            overlay.Clamp(ref areaEnd);

            // For example, on a grid 10 wide with gridOffset.x = 7, an area 5 wide is cut down to
            // 3 columns.
            Point2 overlaySize = areaEnd - areaStart;
            // The copied size is capped at the grid space left after the offset.
            if (overlaySize.x > grid.Width - gridOffset.x)
                overlaySize.x = grid.Width - gridOffset.x;
            if (overlaySize.y > grid.Height - gridOffset.y)
                overlaySize.y = grid.Height - gridOffset.y;

            Point2 tStart = areaStart;
            Point2 tEnd = gridOffset + overlaySize;
            for (Point2 p = gridOffset; p.y < tEnd.y; p.y++, tStart.y++)
            {
                // Each row is resolved to flat indices once, and then i0 and i1 step along the
                // row. This relies on both grids storing rows contiguously.
                int i0 = grid.ToIndex(p);
                int i1 = overlay.ToIndex(tStart);
                for (int i = 0; i < overlaySize.x; i++)
                {
                    // A fully transparent overlay pixel leaves the grid untouched, a fully opaque
                    // one replaces it, and anything in between is blended over the existing
                    // colour.
                    switch (overlay[i1].a)
                    {
                        case 0:
                            //nothing to draw here
                            break;
                        case 255:
                            //just write the overlay color to grid point
                            grid[i0] = overlay[i1];
                            break;
                        default:
                            //blend overlay and grid color together and write result to grid
                            Color32 gridCol = grid[i0];
                            grid[i0] = overlay[i1].Blend(gridCol);
                            break;
                    }
                    i0++;
                    i1++;
                }
            }
        }

        #endregion

        #region LOAD TEXTURES

        /// <summary>
        /// With no extensions given, jpg and png files are searched, recursively by default.
        /// </summary>
        public static IEnumerable<Texture2D> LoadTextures(DirectoryInfo directory, bool recursive = true)
        {
            return LoadTextures(directory, recursive, new string[] { "jpg", "png" });
        }
        /// <summary>
        /// Because this is an iterator, the directory search runs only when enumeration begins, and
        /// it runs again on each new enumeration. A file that matches more than one extension
        /// pattern is listed once per pattern. Files that fail to load are left out.
        /// </summary>
        public static IEnumerable<Texture2D> LoadTextures(
            DirectoryInfo directory, bool recursive, IEnumerable<string> allowedExtensions,
            TextureFormat format = TextureFormat.ARGB32,
            FilterMode filter = FilterMode.Bilinear,
            TextureWrapMode wrap = TextureWrapMode.Clamp,
            bool mipmap = false,
            bool linear = true,
            bool stripExtension = true)
        {
            List<FileInfo> files = new List<FileInfo>();
            foreach (var extension in allowedExtensions)
                files.AddRange(directory.GetFiles("*." + extension, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));

            int count = files.Count;
            if (count > 0)
            {
                foreach (var tex in LoadTextures(files, format, filter, wrap, mipmap, linear, stripExtension))
                    yield return tex;
            }
        }
        /// <summary>
        /// Convenience overload for jpg and png files that prefixes each texture's name with its
        /// folder path relative to relativeDirectory.
        /// </summary>
        public static IEnumerable<Texture2D> LoadTextures(
            DirectoryInfo directory, DirectoryInfo relativeDirectory,
            string separator, bool recursive = true)
        {
            return LoadTextures(directory, relativeDirectory, separator, recursive, new string[] {
							"jpg", "png" });
        }
        /// <summary>
        /// Collects the files the same way as the non-relative overload, then passes them to the
        /// file-list overload that builds names from relative paths.
        /// </summary>
        public static IEnumerable<Texture2D> LoadTextures(
            DirectoryInfo directory, DirectoryInfo relativeDirectory,
            string separator, bool recursive, IEnumerable<string> allowedExtensions,
            TextureFormat format = TextureFormat.ARGB32,
            FilterMode filter = FilterMode.Bilinear,
            TextureWrapMode wrap = TextureWrapMode.Clamp,
            bool mipmap = false,
            bool linear = true,
            bool stripExtension = true)
        {
            List<FileInfo> files = new List<FileInfo>();
            foreach (var extension in allowedExtensions)
                files.AddRange(directory.GetFiles("*." + extension, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));

            int count = files.Count;
            if (count > 0)
            {
                foreach (var tex in LoadTextures(files, relativeDirectory, separator, format, filter, wrap, mipmap, linear, stripExtension))
                    yield return tex;
            }
        }
        /// <summary>
        /// Files are loaded one at a time as the sequence is enumerated. Missing files and files
        /// that cannot be decoded are skipped without any error.
        /// </summary>
        public static IEnumerable<Texture2D> LoadTextures(
            IEnumerable<FileInfo> files,
            TextureFormat format = TextureFormat.ARGB32,
            FilterMode filter = FilterMode.Bilinear,
            TextureWrapMode wrap = TextureWrapMode.Clamp,
            bool mipmap = false,
            bool linear = true,
            bool stripExtension = true)
        {
            foreach (var f in files)
            {
                Texture2D tex = TryLoadTexture(f, format, filter, wrap, mipmap, linear, stripExtension);
                if (tex != null)
                    yield return tex;
            }
        }
        /// <summary>
        /// Unlike the plain file-list overload, this one defaults to Point filtering.
        /// </summary>
        public static IEnumerable<Texture2D> LoadTextures(
            IEnumerable<FileInfo> files, DirectoryInfo relativeDirectory,
            string separator, 
            TextureFormat format = TextureFormat.ARGB32,
            FilterMode filter = FilterMode.Point,
            TextureWrapMode wrap = TextureWrapMode.Clamp,
            bool mipmap = false,
            bool linear = true,
            bool stripExtension = true)
        {
            foreach (var f in files)
            {
                Texture2D tex = TryLoadTexture(f, format, filter, wrap, mipmap, linear, stripExtension);
                if(tex != null)
                {
                    // The relative path is only used when it is longer than one character. For
                    // example, "/a/b" with the separator "-" turns a texture named "tex" into
                    // "a-b-tex".
                    string relPath = relativeDirectory.GetPathTo(f.Directory);
                    if (!string.IsNullOrEmpty(relPath) && relPath.Length > 1)
                    {
                        /*[relativeDirectory]/../NOTchild/child1/child2/tex2*/
                        /*NOTchild-child1-child2-tex2*/
                        //remove leading slash
                        string parentAssetDir = relPath.Substring(1).Replace("/", separator).Replace("\\", separator);
                        tex.name = parentAssetDir + separator + tex.name;
                        
                    }
                    yield return tex;
                }
            }
        }

        /// <summary>
        /// Loads with point filtering, clamping, no mipmaps, linear colour and the extension
        /// stripped from the name.
        /// </summary>
        public static Texture2D TryLoadTexture(string path)
        {
            return TryLoadTexture(new FileInfo(path), TextureFormat.ARGB32, FilterMode.Point, TextureWrapMode.Clamp, false, true, true);
        }
        /// <summary>
        /// Returns null if the file is null or missing, if decoding fails, or if any exception is
        /// thrown while reading.
        /// </summary>
        public static Texture2D TryLoadTexture(FileInfo file,
            TextureFormat format = TextureFormat.ARGB32,
            FilterMode filter = FilterMode.Point,
            TextureWrapMode wrap = TextureWrapMode.Clamp,
            bool mipmap = false,
            bool linear = true,
            bool stripExtension = true)
        {
            if (file == null || !file.Exists) return null;


            try
            {
                using (FileStream fs = new FileStream(file.FullName, System.IO.FileMode.Open))
                {
                    byte[] bytes = new byte[fs.Length];
                    // Read may return fewer bytes than requested, so the loop keeps reading at the
                    // advancing offset until it returns 0.
                    for (int read, offset = 0; (read = fs.Read(bytes, offset, bytes.Length - offset)) > 0; offset += read) { }
                    fs.Close();

                    // The 2×2 size is only a placeholder, because LoadImage replaces the texture's
                    // size with that of the decoded image.
                    Texture2D tex = new Texture2D(2, 2, format, mipmap, linear)
                    {
                        filterMode = filter,
                        wrapMode = wrap,
                        anisoLevel = 0
                    };

                    // The name is set before decoding, but a texture that fails to decode is
                    // discarded and null is returned.
                    tex.name = stripExtension ? Path.GetFileNameWithoutExtension(file.Name) : file.Name;
                    if (!tex.LoadImage(bytes)) return null;
                    bytes = null;
                    return tex;
                }
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #region TEXTURE COMPILATION

        /// <summary>
        /// Allocates an int grid the size of the image and fills it with one packed value per
        /// pixel.
        /// </summary>
        public static Rapid.Collections.IGrid2<int> CompileImage(this Texture2D image)
        {
            Rapid.Collections.IGrid2<int> result = Grid2.CreateGrid<int>(image.GetSize());
            image.CompileImage(result);
            return result;
        }
        /// <summary>
        /// Packs a texture's color into an integer.
        /// The 8bit RGBA per texel is stored in a int32.
        /// </summary>
        public static void CompileImage(this Texture2D image, Rapid.Collections.IGrid2<int> target)
        {
            Point2 size = image.GetSize();
            // The target is resized only when its size differs from the image's.
            if (target.Size != size) target.SetSize(size);

            Color32[] pixels = image.GetPixels32();
            for (Point2 p = Point2.Zero; p.y < size.y; p.y++)
                for (p.x = 0; p.x < size.x; p.x++)
                    target[p] = pixels[p.y * image.width + p.x].PackColor();
        }
        /// <summary>
        /// Unpacks map into texture.
        /// </summary>
        public static void DecompileImage(this Texture2D image, Rapid.Collections.IGrid2<int> source)
        {
            // Starts from the texture's current pixels, so any texels outside the source grid's
            // area keep their values. The source must fit within the texture's width and height.
            // The caller has to call Apply.
            Color32[] pixels = image.GetPixels32();
            Point2 size = source.Size;

            for (Point2 p = Point2.Zero; p.y < size.y; p.y++)
                for (p.x = 0; p.x < size.x; p.x++)
                {                    
                    pixels[GetTextureArrayIndex(p, image.width)] = source[p].UnpackColor();
                }
            image.SetPixels32(pixels);
        }

        #endregion
    }
}
