/*
 * Checks Rapid's 2D geometry (axis-aligned boxes, line, ray and circle intersection, a 2×2 matrix,
 * a quadrilateral mapping, and rect and Bezier helpers) and its image tools, which resize, blend,
 * overlay, pack, cut, save and load pixel grids and textures. Each case uses small inputs whose
 * answers can be worked out by hand. Map wraps a row-ordered Color32 array as an IGrid2. File
 * tests write to unique temporary paths and delete them in finally blocks.
 */
using System;
using System.IO;
using Rapid;
using Rapid.Collections;
using Rapid.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // 2D geometry and image tools (004_Rapid).
    public class Rapid004GeometryTests
    {
        static readonly Color32 Red = new Color32(255, 0, 0, 255);
        static readonly Color32 Blue = new Color32(0, 0, 255, 255);
        /// <summary>
        /// Fully transparent black, so blending it over a pixel leaves that pixel unchanged.
        /// </summary>
        static readonly Color32 Clear = new Color32(0, 0, 0, 0);

        [Fact]
        public void Aabb2_IntersectsAndCollides()
        {
            var a = new Aabb2(new Vector2(-1, -1), new Vector2(1, 1));
            var b = new Aabb2(new Vector2(0.5f, -0.5f), new Vector2(2.5f, 1.5f));
            // a spans −1 to 1 and b spans 0.5 to 2.5 in x and −0.5 to 1.5 in y, so they overlap.
            Assert.True(Aabb2.Intersect(a, b));
            // Boxes that only touch at the corner (1, 1) still count as intersecting.
            Assert.True(a.Intersects(new Aabb2(new Vector2(1, 1), new Vector2(2, 2))));
            Assert.False(Aabb2.Intersect(a, new Aabb2(new Vector2(3, 0), new Vector2(4, 1))));
            // Passing (2.5, 0) for the first box, more than the 2-unit gap between x 1 and x 3,
            // makes the boxes meet.
            Assert.True(Aabb2.Intersect(a, new Aabb2(new Vector2(3, 0), new Vector2(4, 1)), new Vector2(2.5f, 0), Vector2.zero));

            Vector2 pa, pb, normal;
            float depth = Aabb2.Collide(a, b, out pa, out pb, out normal);
            // The overlap is 0.5 in x and 1.5 in y, so the smaller x overlap is chosen; it comes
            // back negative as a depth, with the normal pointing along +x from a to b.
            Assert.Equal(-0.5f, depth, 5);
            Assert.Equal(new Vector2(1, 0), normal);
            Assert.Equal(new Vector2(1, 0.5f), pa);
            Assert.Equal(new Vector2(0.5f, 0), pb);

            float gap = Aabb2.Collide(Vector2.zero, Vector2.one, new Vector2(0, 5), Vector2.one, out pa, out pb, out normal);
            // 3 = 5 − 1 − 1, so here the vectors act as centre and half-size, and a positive
            // result is the gap between the boxes, along +y.
            Assert.Equal(3f, gap, 5);
            Assert.Equal(new Vector2(0, 1), normal);
        }

        [Fact]
        public void Aabb2_GrowsOverPointsAndCircles()
        {
            var box = new Aabb2(new Vector2(1, 2), new Vector2(1, 2));
            // The circle reaches down to (−1, −1), while its top corner (1, 1) is already inside,
            // so only the minimum moves.
            box.Grow(new Circle2(new Vector2(0, 0), 1f));
            Assert.Equal(new Vector2(-1, -1), box.Min);
            Assert.Equal(new Vector2(1, 2), box.Max);
            Assert.Equal(new Vector2(0, 0.5f), box.Center);
            Assert.True(box.Contains(new Vector2(0.5f, 1.5f)));
            Assert.False(box.Contains(new Vector2(2, 0)));
            Assert.Equal(new PointRect2(new Point2(-1, -1), new Point2(1, 2)).Min, box.PointRect.Min);
            // Max is centre plus half the size, (0.5 + 0.5, 0.75 + 0.75), with z dropped.
            Assert.Equal(new Vector2(1, 1.5f), new Bounds(new Vector3(0.5f, 0.75f, 9), new Vector3(1, 1.5f, 3)).Bounds2().Max);
        }

        [Fact]
        public void Aabb2_ResizeKeepsTheAnchoredSides()
        {
            var box = new Aabb2(new Vector2(0, 0), new Vector2(2, 2));
            // Anchored top-left, the left side x 0 and the top y 2 stay where they are, so the box
            // grows right and down.
            box.Resize(new Vector2(4, 4), RectangleAnchor2.TopLeft);
            Assert.Equal(new Vector2(0, -2), box.Min);
            Assert.Equal(new Vector2(4, 2), box.Max);

            box = new Aabb2(new Vector2(0, 0), new Vector2(2, 2));
            // Anchored at the bottom, y 0 stays and the top moves to 3.
            box.ResizeY(3, RectangleAnchor2.Bottom);
            Assert.Equal(new Vector2(0, 0), box.Min);
            Assert.Equal(new Vector2(2, 3), box.Max);
        }

        [Fact]
        public void Radians2_RandomDeviantStaysNearTheVector()
        {
            var v = new Vector2(3, 4);
            // With zero deviation the vector comes back unchanged.
            Assert.Equal(v, Radians2.RandomDeviant(v, 0f));
            for (int i = 0; i < 20; i++)
            {
                Vector2 d = Radians2.RandomDeviant(v, 0.01f);
                Assert.Equal(5f, d.magnitude, 4);
                // |v|² is 25, so a dot product above 24 keeps the angle under about 16 degrees
                // while the length stays 5; the loop repeats because the result is random.
                Assert.True(Vector2.Dot(d, v) > 24f);
            }
        }

        [Fact]
        public void LineMath_SegmentsLinesAndRaysIntersect()
        {
            Vector2 hit;
            Assert.Equal(LineIntersection.Intersected, LineMath.LineSegmentsIntersect(new Vector2(0, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0), out hit));
            Assert.Equal(new Vector2(1, 1), hit);
            Assert.Equal(LineIntersection.Parallel, LineMath.LineSegmentsIntersect(Vector2.zero, Vector2.right, Vector2.up, new Vector2(1, 1), out hit));
            Assert.Equal(LineIntersection.None, LineMath.LineSegmentsIntersect(Vector2.zero, Vector2.right, new Vector2(3, -1), new Vector2(3, 1), out hit));
            // Segments that do not meet set hit to zero.
            Assert.Equal(Vector2.zero, hit);

            // As infinite lines the same two cross at x = 3.
            Assert.Equal(LineIntersection.Intersected, LineMath.LineIntersect(Vector2.zero, Vector2.right, new Vector2(3, -1), new Vector2(3, 1), out hit));
            Assert.Equal(new Vector2(3, 0), hit);
            Assert.Equal(LineIntersection.Intersected, LineMath.LineIntersect(Vector2.zero, Vector2.right, new Vector2(3, -1), new Vector2(3, 1), false, true, out hit));
            // With the first flag also on, the same lines report None, since the crossing at x 3
            // lies beyond the first segment's end at x 1.
            Assert.Equal(LineIntersection.None, LineMath.LineIntersect(Vector2.zero, Vector2.right, new Vector2(3, -1), new Vector2(3, 1), true, true, out hit));

            // x 1 lies half way along the segment from (0, 0) to (2, 0), so the result is the
            // fraction 0.5.
            Assert.Equal(0.5f, LineMath.LineIntersect2(Vector2.zero, new Vector2(2, 0), new Vector2(1, -1), new Vector2(1, 1)), 5);
        }

        [Fact]
        public void LineMath_NearestPointsAndDistances()
        {
            Assert.Equal(4f, LineMath.PointToLineDistanceSquared(new Vector2(1, 2), Vector2.zero, new Vector2(2, 0)), 5);
            // (−1, 1) lies before the segment's start, so the distance is taken to (0, 0): 1² + 1²
            // = 2, not the 1 an endless line would give.
            Assert.Equal(2f, LineMath.PointToLineDistanceSquared(new Vector2(-1, 1), Vector2.zero, new Vector2(2, 0)), 5);
            // Projecting (10, 10) gives t = 70/25 = 2.8, which is clamped to the end point (3, 4).
            Assert.Equal(new Vector2(3, 4), LineMath.NearestPointOnLine(new Vector2(10, 10), Vector2.zero, new Vector2(3, 4)));
            // A point behind the ray's start maps to the start, while the infinite version
            // projects onto the line behind it, giving (−5, 0).
            Assert.Equal(Vector2.zero, LineMath.NearestPointOnRay(new Vector2(-5, 1), Vector2.zero, Vector2.right));
            Assert.Equal(new Vector2(-5, 0), LineMath.NearestPointOnRayInfinite(new Vector2(-5, 1), Vector2.zero, Vector2.right));
            // The sign tells the side: above a rightward line is positive and below is negative.
            Assert.True(LineMath.IsLeft2(new Vector2(1, 1), Vector2.zero, Vector2.right) > 0);
            Assert.True(LineMath.IsLeft2(new Vector2(1, -1), Vector2.zero, Vector2.right) < 0);
        }

        [Fact]
        public void LineMath_ClipsToRectsAndCircles()
        {
            Vector2 a = new Vector2(-1, 1), b = new Vector2(3, 1);
            // The segment along y 1 is cut to the box's x range 0 to 2, updating both ends through
            // ref.
            Assert.Equal(2, LineMath.LineRectClip(Vector2.zero, new Vector2(2, 2), ref a, ref b));
            Assert.Equal(new Vector2(0, 1), a);
            Assert.Equal(new Vector2(2, 1), b);

            a = new Vector2(-1, 5);
            b = new Vector2(3, 5);
            Assert.False(LineMath.LineRectClip(new Rect(0, 0, 2, 2), ref a, ref b));

            Vector2 first, second;
            // The two hits are at x ±1, and the order is not checked, hence Abs.
            Assert.Equal(2, LineMath.LineSegmentCircleIntersect(new Vector2(-2, 0), new Vector2(2, 0), Vector2.zero, 1f, out first, out second));
            Assert.Equal(1f, Mathr.Abs(first.x), 4);
            Assert.Equal(1f, Mathr.Abs(second.x), 4);
            Assert.False(LineMath.LineSegmentCircleIntersect(new Vector2(-2, 3), new Vector2(2, 3), Vector2.zero, 1f));
            // A segment beyond the circle misses it, though its line runs through the centre.
            Assert.False(LineMath.LineSegmentCircleIntersect(new Vector2(2, 0), new Vector2(4, 0), Vector2.zero, 1f));
        }

        [Fact]
        public void Matrix2x2_InvertsAndRejectsSingular()
        {
            var m = new Matrix2x2(new Vector2(2, 1), new Vector2(1, 1));
            // m has determinant 2 − 1 = 1 and inverse rows (1, −1) and (−1, 2), so the product
            // must be the identity within the tolerance.
            var product = m * m.Inverse;
            Assert.Equal(1f, product.row0.x, 5);
            Assert.Equal(0f, product.row0.y, 5);
            Assert.Equal(0f, product.row1.x, 5);
            Assert.Equal(1f, product.row1.y, 5);
            var singular = new Matrix2x2(new Vector2(1, 2), new Vector2(2, 4));
            // The rows (1, 2) and (2, 4) give a determinant of 0, so Invert throws.
            Assert.Throws<Exception>(() => singular.Invert());
        }

        [Fact]
        public void Quadrilateral_MapsUnitPointsOntoItsCorners()
        {
            var quad = new Quadrilateral(0f);
            quad.Create(Vector2.zero, new Vector2(4, 0), new Vector2(4, 2), new Vector2(0, 2));
            // Unit (0.5, 0.5) maps to the middle of the 4 × 2 rectangle, (2, 1).
            Vector2 centre = quad.Interpolate(new Vector2(0.5f, 0.5f));
            Assert.Equal(2f, centre.x, 4);
            Assert.Equal(1f, centre.y, 4);
            Assert.True(quad.IsInsideQuad(new Vector2(3, 1)));
            Assert.False(quad.IsInsideQuad(new Vector2(5, 1)));
        }

        [Fact]
        public void VMath_RectTestsAndCurves()
        {
            // A point on the max corner counts as inside.
            Assert.True(VMath.PointInsideRect2(new Vector2(1, 1), Vector2.zero, new Vector2(1, 1)));
            Assert.False(VMath.PointInsideRect2(new Vector2(1.1f, 1), Vector2.zero, new Vector2(1, 1)));
            Assert.True(VMath.RectIntersectsRect2(Vector2.zero, Vector2.one, new Vector2(1, 1), new Vector2(2, 2)));
            Assert.False(VMath.RectIntersectsRect2(Vector2.zero, Vector2.one, new Vector2(1.5f, 0), new Vector2(2, 2)));
            // At t 0.5 a cubic curve is (P0 + 3P1 + 3P2 + P3) / 8: x = (12 + 4) / 8 = 2 and y = (6
            // + 6) / 8 = 1.5.
            Assert.Equal(new Vector2(2, 1.5f), VMath.CubicBezierCurve(Vector2.zero, new Vector2(0, 2), new Vector2(4, 2), new Vector2(4, 0), 0.5f));
            // At t 0.5 a quadratic curve is (P0 + 2P1 + P2) / 4: x = (4 + 4) / 4 = 2 and y = 4 / 4
            // = 1.
            Assert.Equal(new Vector2(2, 1), VMath.QuadraticBezierCurve(Vector2.zero, new Vector2(2, 2), new Vector2(4, 0), 0.5f));
            Assert.Equal(new Vector2(-2, 1), VMath.GetOffset(RectangleAnchor2.TopLeft, new Vector2(2, 1)));

            Vector2 min = new Vector2(-4, 0), max = new Vector2(4, 2);
            // The rect is read in fractions of the 8-wide span: min x = −4 + 0.25 × 8 = −2 and max
            // x = −4 + 0.75 × 8 = 2, with y kept in full.
            VMath.Scissor(ref min, ref max, new Rect(0.25f, 0, 0.5f, 1));
            Assert.Equal(new Vector2(-2, 0), min);
            Assert.Equal(new Vector2(2, 2), max);
        }

        static IGrid2<Color32> Map(int width, int height, params Color32[] pixels)
        {
            return Grid2.CreateGrid<Color32>(new Point2(width, height), pixels);
        }

        [Fact]
        public void ImageExtensions_ResizesPixelMaps()
        {
            var map = Map(2, 1, Red, Blue);
            var nearest = map.GetResizedMap(new Point2(4, 2), FilterMode.Point);
            Assert.Equal(new Point2(4, 2), nearest.Size);
            // Point filtering doubles each source pixel in both directions, and Elements lists row
            // by row.
            Assert.Equal(new[] { Red, Red, Blue, Blue, Red, Red, Blue, Blue }, nearest.Elements);

            var smooth = map.GetResizedMap(new Point2(4, 1), FilterMode.Bilinear);
            // Texel centres sit at half steps, so the second column still hits the red texel and
            // the third lies half way between the two.
            Assert.Equal(Red, smooth.Get(0, 0));
            Assert.Equal(Red, smooth.Get(1, 0));
            // Half of 255 is 127.5, and 128 is expected for both red and blue.
            Assert.Equal(new Color32(128, 0, 128, 255), smooth.Get(2, 0));
            Assert.Equal(Blue, smooth.Get(3, 0));
        }

        [Fact]
        public void ImageExtensions_BlendsAndAddsLayers()
        {
            var half = new Color32(0, 0, 255, 128);
            var top = Map(3, 1, Clear, half, Red);
            var bottom = Map(3, 1, Blue, Red, Blue);
            var blended = ImageExtensions.GetBlendImages(top, bottom);
            Assert.Equal(Blue, blended.Get(0, 0));
            // Blue at alpha 128 over red gives red 255 × (1 − 128/255) = 127 and blue 128, fully
            // opaque.
            Assert.Equal(new Color32(127, 0, 128, 255), blended.Get(1, 0));
            Assert.Equal(Red, blended.Get(2, 0));

            var sum = ImageExtensions.GetAddImages(Map(1, 1, new Color32(200, 10, 0, 100)), Map(1, 1, new Color32(100, 10, 5, 50)), AlphaBlendMode.Max, 0);
            // The colours add and clamp (200 + 100 becomes 255), while Max keeps the larger alpha,
            // 100.
            Assert.Equal(new Color32(255, 20, 5, 100), sum.Get(0, 0));
        }

        [Fact]
        public void ImageExtensions_OverlayLaysHalfTransparentPixelsOverTheGrid()
        {
            var grid = Map(2, 2, Red, Red, Red, Red);
            var overlay = Map(2, 2, new Color32(0, 0, 255, 128), Clear, Clear, Clear);
            // Only the overlay's first pixel, the half-transparent blue, lands on grid cell (1,
            // 1).
            grid.WriteOverlay(overlay, new Point2(1, 1), Point2.Zero, new Point2(1, 1));
            // The same blue-over-red blend as in the blend test gives (127, 0, 128, 255).
            Assert.Equal(new Color32(127, 0, 128, 255), grid.Get(1, 1));
            Assert.Equal(new[] { Red, Red, Red }, new[] { grid.Get(0, 0), grid.Get(1, 0), grid.Get(0, 1) });
        }

        [Theory]
        [InlineData(AlphaBlendMode.Constant, 7)]
        [InlineData(AlphaBlendMode.Min, 100)]
        [InlineData(AlphaBlendMode.Max, 200)]
        [InlineData(AlphaBlendMode.Sum, 255)]
        [InlineData(AlphaBlendMode.Multiply, 78)]
        public void ImageExtensions_BlendAlphas(AlphaBlendMode mode, int expected)
        {
            Assert.Equal(expected, ImageExtensions.BlendAlphas(100, 200, mode, 7));
        }

        [Fact]
        public void ImageExtensions_TexturesRoundTrip()
        {
            var texture = ImageExtensions.CreateImage(2, 2);
            texture.SetPixels32(new[] { Red, Blue, Clear, new Color32(1, 2, 3, 4) });
            Assert.Equal(new Point2(2, 2), texture.GetSize());

            IGrid2<int> packed = texture.CompileImage();
            var copy = ImageExtensions.CreateImage(2, 2);
            copy.DecompileImage(packed);
            // Packing to ints and back must keep every pixel exactly, including (1, 2, 3, 4).
            Assert.Equal(texture.GetPixels32(), copy.GetPixels32());

            Texture2D cut = texture.GetPixels(new Point2(1, 0), new Point2(2, 2));
            // The cut holds column x 1 of both rows, blue and (1, 2, 3, 4), so it runs from (1, 0)
            // up to, but not including, (2, 2).
            Assert.Equal(new[] { Blue, new Color32(1, 2, 3, 4) }, cut.GetPixels32());

            // A new Guid in the name keeps concurrent test runs from sharing a file.
            string path = Path.Combine(Path.GetTempPath(), "rapid004-" + Guid.NewGuid().ToString("N") + ".png");
            try
            {
                Assert.True(texture.ToMap().SavePngToFile(path, false));
                // With the file already present, saving the texture to the same path with false
                // returns false.
                Assert.False(texture.SavePngToFile(path, false));
                Texture2D loaded = ImageExtensions.TryLoadTexture(path);
                // The loaded texture is named after the file, without its extension.
                Assert.Equal(Path.GetFileNameWithoutExtension(path), loaded.name);
                Assert.Equal(texture.GetPixels32(), loaded.GetPixels32());
            }
            finally { File.Delete(path); }
            // Once the file is deleted, loading gives null rather than throwing.
            Assert.Null(ImageExtensions.TryLoadTexture(path));
        }

        [Fact]
        public void ImageExtensions_FileThatIsNotAnImageLoadsAsNull()
        {
            string path = Path.Combine(Path.GetTempPath(), "rapid004-" + Guid.NewGuid().ToString("N") + ".png");
            // A file with a png extension but text content also loads as null.
            File.WriteAllText(path, "not an image");
            try { Assert.Null(ImageExtensions.TryLoadTexture(path)); }
            finally { File.Delete(path); }
        }
    }
}
