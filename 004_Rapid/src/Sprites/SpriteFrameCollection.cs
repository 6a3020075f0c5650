using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Rapid;
using Rapid.Collections;
using Rapid.Unity;
using Rapid.Xml;
// ReSharper disable RedundantNameQualifier
// ReSharper disable SpecifyACultureInStringConversionExplicitly

namespace Rapid.Sprites
{
	///<summary>
	///A sprite sheet providing useful data.
	///These are all arrays of the same lengths.
	///</summary>
	public class SpriteFrameCollection
	{
		///<summary>Calculates the frame extents relative to the half size of the texture.</summary>
		///<param name="size">The size of the texture.</param>
		///<param name="occupied">The occupied area of the frame.</param>
		///<param name="minX">The output minimum x.</param>
		///<param name="minY">The output minimum y.</param>
		///<param name="maxX">The output maximum x.</param>
		///<param name="maxY">The output maximum y.</param>
		public static void GetFrameMinMax(Point2 size, PointRect2 occupied, out double minX, out double minY, out double maxX, out double maxY)
		{
			// Maps pixel edges to the range -1..1 around the texture centre. For a 64 wide
			// texture, occupied x 16..48 gives -0.5..0.5. A zero size gives infinity or NaN.
			double halfX = size.x * 0.5;
			double halfY = size.y * 0.5;
			minX = (occupied.Min.x - halfX) / halfX;
			minY = (occupied.Min.y - halfY) / halfY;
			maxX = (occupied.Max.x - halfX) / halfX;
			maxY = (occupied.Max.y - halfY) / halfY;
		}

		///<summary>Calculates the frame extents relative to the half size of the texture.</summary>
		///<param name="size">The size of the texture.</param>
		///<param name="occupied">The occupied area of the frame.</param>
		///<param name="offset">The output offset.</param>
		public static void GetFrameMinMax(Point2 size, PointRect2 occupied, out Aabb2 offset)
		{
			// Works in double and narrows to float only when the Aabb2 is built.
			double minX, minY, maxX, maxY;
			GetFrameMinMax(size, occupied, out minX, out minY, out maxX, out maxY);
			offset = new Aabb2(new Vector2((float)minX, (float)minY), new Vector2((float)maxX, (float)maxY));
		}

		///<summary>Names of the frames.</summary>
		public List<string> Ids { get; internal set; }

		///<summary>Flags of the frames.</summary>
		public SpriteFrameFlags[] Flags { get; internal set; }

		///<summary>Frames in relative coordinates to the texture size.</summary>
		public Rect[] Uvs { get; internal set; }
		/// <summary>
		/// Width and height of each entry in Uvs. They are set wherever Uvs is set, so the bleed
		/// maths can use them without recomputing.
		/// </summary>
		public Vector2[] UvSizes { get; internal set; }

		///<summary>Quad-order UVs.</summary>
		public List<Vector2[]> QuadUvs { get; internal set; }

		///<summary>Frames adjusted minorly by 1 pixel to remove seams.</summary>
		public Rect[] BleedCorrectedUvs { get; internal set; }

		///<summary>Frames adjusted during runtime initialization by seam correction.</summary>
		public Aabb2[] BleedCompensationUVs { get; internal set; }

		///<summary>Frames in pixel coordinates.</summary>
		public PointRect2[] PixelRects { get; internal set; }

		///<summary>Frame offsets relative to size for anchoring.  Used to adjust the pivot point of frames.</summary>
		public Aabb2[] Offsets { get; internal set; }

		///<summary>Returns the number of animation frames of the sheet.</summary>
		public int Count
		{
			// Count follows Ids only, so every other array must be kept at least as long as Ids.
			get { return Ids.Count; }
		}

		///<summary>Create an instance of the sprite sheet class.</summary>
		public SpriteFrameCollection() { }

		///<summary>Create an initialized instance of the sprite sheet.</summary>
		///<param name="capacity">How many frames will be allocated.</param>
		public SpriteFrameCollection(int capacity)
		{
			Initialize(capacity);
		}

		internal void Initialize(int capacity)
		{
			// At least one slot is always allocated, even for a zero or negative count.
			capacity = Mathr.Max(capacity, 1);
			// When the size already matches, the existing arrays are kept with their old contents.
			// Values such as BleedCompensationUVs are not reset to zero here.
			if (Ids != null && Ids.Count == capacity) return;
			Ids = new List<string>(capacity);
			Ids.ExpandCapacity(capacity);
			Flags = new SpriteFrameFlags[capacity];
			Uvs = new Rect[capacity];
			UvSizes = new Vector2[capacity];
			QuadUvs = new List<Vector2[]>(capacity);
			QuadUvs.ExpandCapacity(capacity);
			BleedCorrectedUvs = new Rect[capacity];
			BleedCompensationUVs = new Aabb2[capacity];
			PixelRects = new PointRect2[capacity];
			Offsets = new Aabb2[capacity];
		}

		///<summary>Retrieve the SpriteFrameIndex of the sheet based on name.</summary>
		///<param name="id">The name to look for.</param>
		///<returns>-1 if not found, otherwise the index to the frame.</returns>
		public int IndexOf(string id)
		{
			return Ids.IndexOf(id);
		}

		///<summary>Clear all the data present in this atlas.</summary>
		public void Clear()
		{
			// Ids is emptied but kept, so Count still works and returns 0. The other arrays are
			// null until Initialize runs again.
			Ids.Clear();
			Flags = null;
			Uvs = null;
			UvSizes = null;
			QuadUvs = null;
			BleedCorrectedUvs = null;
			BleedCompensationUVs = null;
			PixelRects = null;
			Offsets = null;
		}

		///<summary>Recalculate the bleed corrected UV data.  Called during load.</summary>
		///<param name="frame">The index of the frame.</param>
		public void CalculateUVs(int frame)
		{
			Rect rect = Uvs[frame];
			Vector2 size = UvSizes[frame];
			Aabb2 bleed = BleedCompensationUVs[frame];
			Rect valueRef = default(Rect);
			
			// Each edge is rebuilt from the opposite edge plus or minus the size, shifted by the
			// bleed. With zero bleed, x = xMax - width = x, so the result equals Uvs.
			valueRef.x = rect.xMax + bleed.Min.x - size.x;

			valueRef.y = rect.yMax + bleed.Min.y - size.y;

			valueRef.xMax = rect.x + bleed.Max.x + size.x;

			valueRef.yMax = rect.y + bleed.Max.y + size.y;

			Rect result = valueRef;

			BleedCorrectedUvs[frame] = result;
			// Reuses the existing quad array when there is one, so callers holding it see the new
			// values.
			Vector2[] uvQuad = QuadUvs[frame] ?? new Vector2[4];
			// Corner order is top-left, bottom-left, bottom-right, top-right (in UV space, y up).
			// FromArea uses the same order.
			uvQuad[0] = new Vector2(result.xMin, result.yMax);
			uvQuad[1] = new Vector2(result.xMin, result.yMin);
			uvQuad[2] = new Vector2(result.xMax, result.yMin);
			uvQuad[3] = new Vector2(result.xMax, result.yMax);
			QuadUvs[frame] = uvQuad;
		}
		///<summary>Recalculate the bleed corrected UV data, called when you get a new texture.</summary>
		///<param name="frame">The index of the frame to recalculate.</param>
		///<param name="atlasSize">The atlas information.</param>
		internal void CalculatePixelRect(int frame, Point2 atlasSize)
		{
			Rect rect = Uvs[frame];
			Vector2 size = UvSizes[frame];
			// Converts UV to pixels by scaling with the atlas size. For example, 0.25 on a 256
			// atlas gives 64. The result is stale if the atlas size changes and this is not called
			// again.
			PixelRects[frame] = new PointRect2(rect.x * atlasSize.x, rect.y * atlasSize.y, size.x * atlasSize.x, size.y * atlasSize.y);
		}

		///<summary>Write the 4-count offsets given a frame.  Useful for non-Scissored determinations.</summary>
		///<param name="frame">The object frame.</param>
		///<param name="size">The target Size of the object.</param>
		///<param name="min">The output minimum point.</param>
		///<param name="max">The output maximum point.</param>
		public void CalculateEdges(int frame, Vector2 size, out Vector2 min, out Vector2 max)
		{
			// Offsets are in the -1..1 range from GetFrameMinMax, so the edges are fractions of
			// size around the pivot.
			Aabb2 offset = Offsets[frame];
			min.x = size.x * offset.Min.x;
			min.y = size.y * offset.Min.y;
			max.x = size.x * offset.Max.x;
			max.y = size.y * offset.Max.y;
		}

		///<summary>Write the 4-count offsets given a frame.  Useful for scissored determinations.</summary>
		///<param name="frame">The object frame.</param>
		///<param name="size">The target Size of the object.</param>
		///<param name="scissor">The target scissor rect.</param>
		///<param name="min">The output minimum point.</param>
		///<param name="max">The output maximum point.</param>
		public void CalculateEdges(int frame, Vector2 size, Rect scissor, out Vector2 min, out Vector2 max)
		{
			
			Aabb2 offset = Offsets[frame];

			float minx = size.x * offset.Min.x;
			float miny = size.y * offset.Min.y;
			float maxx = size.x * offset.Max.x;
			float maxy = size.y * offset.Max.y;

			// The scissor values drive Mathr.Lerp between the unclipped edges. The scissor must
			// therefore be in the same relative units Lerp expects, not in pixels.
			min.x = Mathr.Lerp(scissor.xMin, minx, maxx);
			max.x = Mathr.Lerp(scissor.xMax, minx, maxx);
			min.y = Mathr.Lerp(scissor.yMin, miny, maxy);
			max.y = Mathr.Lerp(scissor.yMax, miny, maxy);
		}

		///<summary>Controls the way write the end-points of a given frame.</summary>
		public void CalculateEdges(int frame, SpriteFlags flags, Vector2 size, out Vector2 min, out Vector2 max)
		{
			// Only AnchorImageCenter uses the frame's own pivot offsets. Other anchors ignore the
			// frame entirely.
			if ((flags & SpriteFlags.AnchorImageCenter) == SpriteFlags.AnchorImageCenter) CalculateEdges(frame, size, out min, out max);
			else SpriteBase.GetAnchorOffset(flags, size, out min, out max);
			// Without ClockwiseWinding the quad is mirrored in x. After negation min.x can be
			// greater than max.x.
			if (!((flags & SpriteFlags.ClockwiseWinding) == SpriteFlags.ClockwiseWinding))
			{
				min.x = -min.x;
				max.x = -max.x;
			}
		}
		///<summary>Write the end-points of a given frame for a scissored source.</summary>
		///<param name="frame">The frame index to use.</param>
		///<param name="flags">The flags to use to pick a method.</param>
		///<param name="size">The size of the quad we're rendering.</param>
		///<param name="scissor">The scissoring boounds.</param>
		///<param name="min">Output minimum endpoint.</param>
		///<param name="max">Ourput maximum endpoint.</param>
		public void CalculateEdges(int frame, SpriteFlags flags, Vector2 size, Rect scissor, out Vector2 min, out Vector2 max)
		{
			if ((flags & SpriteFlags.AnchorImageCenter) == SpriteFlags.AnchorImageCenter)
			{
				CalculateEdges(frame, size, scissor, out min, out max);
			}
			else
			{
				SpriteBase.GetAnchorOffset(flags, size, scissor, out min, out max);
			}
			if (!((flags & SpriteFlags.ClockwiseWinding) == SpriteFlags.ClockwiseWinding))
			{
				min.x = -min.x;
				max.x = -max.x;
			}
		}

		///<summary>Calculate UVs for the given sprite frame.</summary>
		///<param name="frame">The sprite frame index</param>
		///<param name="uvcoords">The output array.</param>
		///<param name="start">The start index to write from.</param>
		public void AssignUvs(int frame, Vector2[] uvcoords, int start)
		{
			// A 4 element target is always filled from index 0, and start is ignored. Other
			// targets need start + 3 to be inside the array.
			if (uvcoords.Length == 4)
			{
				// Copies values, not the shared quad array, so callers can change their output
				// freely.
				Array.Copy(QuadUvs[frame], uvcoords, 4);
			}
			else
			{
				Vector2[] q = QuadUvs[frame];
				uvcoords[start] = q[0];
				uvcoords[start + 1] = q[1];
				uvcoords[start + 2] = q[2];
				uvcoords[start + 3] = q[3];
			}
		}

		///<summary>Calculate UVs for the given sprite frame.</summary>
		///<param name="frame">The sprite frame index</param>
		///<param name="uvcoords">The output array.</param>
		///<param name="scissor">The output array.</param>
		public void AssignUvs(int frame, Vector2[] uvcoords, Rect scissor)
		{
			// Clips the bleed-corrected bounds, not the raw Uvs. Corners come out in the same
			// order as QuadUvs.
			Rect bounds = BleedCorrectedUvs[frame];
			Vector2 a = new Vector2(bounds.xMin, bounds.yMin);
			Vector2 b = new Vector2(bounds.xMax, bounds.yMax);
			VMath.Scissor(ref a, ref b, scissor);
			uvcoords[0] = new Vector2(a.x, b.y);
			uvcoords[1] = new Vector2(a.x, a.y);
			uvcoords[2] = new Vector2(b.x, a.y);
			uvcoords[3] = new Vector2(b.x, b.y);
		}

		///<summary>Determines if a frame is solid or not programmatically.</summary>
		///<param name="frame">The frame to set transparency on.</param>
		///<param name="map">The texture dataset that will be probed.</param>
		internal void InitializeSolid(int frame, IGrid2<Color32> map)
		{
			// Solid is cleared first, so any early return leaves the frame marked non-solid.
			Flags[frame] = (SpriteFrameFlags)(Mask.SetFlags((Byte)Flags[frame], (byte)SpriteFrameFlags.IsSolid, false));
			for (int z = 0; z < map.Height; z++)
			{
				for (int w = 0; w < map.Width; w++)
				{
					// One pixel with alpha below 255 is enough to make the frame non-solid. An
					// empty map has no such pixel and ends up solid.
					if (map.Get(w, z).a < 255) return;
				}
			}
			Flags[frame] = (SpriteFrameFlags)(Mask.SetFlags((Byte)Flags[frame], (byte)SpriteFrameFlags.IsSolid, true));
		}

		///<summary>Sets a non-determined option on solidity.</summary>
		///<param name="frame">The frame to adjust.</param>
		///<param name="solid">The desired option.</param>
		public void SetSolid(int frame, FrameOpacity solid)
		{
			// Both flags are rewritten on every call. IsSolidUnknown ends up set only for
			// FrameOpacity.Unknown, and Solid only for FrameOpacity.Solid.
			Flags[frame] = (SpriteFrameFlags)(Mask.SetFlags((Byte)Flags[frame], (byte)SpriteFrameFlags.IsSolid, solid == FrameOpacity.Solid));
			Flags[frame] = (SpriteFrameFlags)(Mask.SetFlags((Byte)Flags[frame], (byte)SpriteFrameFlags.IsSolidUnknown, solid == FrameOpacity.Unknown));
		}

		///<summary>Easy write boolean transparency to a sprite frame.</summary>
		///<param name="frame">The frame to adjust.</param>
		///<param name="solid">The solidity.</param>
		public void SetSolid(int frame, bool solid)
		{
			SetSolid(frame, solid ? FrameOpacity.Solid : FrameOpacity.NonSolid);
		}

		///<summary>Initialize this sprite frame from a sprite frame area within an atlas.</summary>
		///<param name="frame">The sprite frame to adjust</param>
		///<param name="point">The starting pixel coordinate of the pixel sheet.</param>
		///<param name="size">The size of the sprite in pixels</param>
		///<param name="textureSize">The size of the input texture.</param>
		///<param name="occupiedArea">The clipped size of the input texture.</param>
		///<param name="solidity">The solidity of the input frame.</param>
		public void FromArea(int frame, Point2 point, Point2 size, Point2 textureSize, PointRect2 occupiedArea, FrameOpacity solidity)
		{			
			PointRect2 pixels = PixelRects[frame] = new PointRect2(point, point + size);
			// Reciprocals of the texture size turn pixels into UVs. For example, 64 px on a 256
			// texture gives 0.25. A zero size gives infinity.
			double x = 1d/textureSize.x;
			double y = 1d/textureSize.y;
			Rect uvs = Rect.MinMaxRect((float)(pixels.Min.x * x), (float)(pixels.Min.y * y), (float)(pixels.Max.x * x), (float)(pixels.Max.y * y));
			Uvs[frame] = uvs;
			UvSizes[frame] = new Vector2(uvs.width, uvs.height);
			Vector2[] uvquad =  QuadUvs[frame] = (QuadUvs[frame] ?? new Vector2[4]);
			uvquad[0] = new Vector2(uvs.xMin, uvs.yMax);
			uvquad[1] = new Vector2(uvs.xMin, uvs.yMin);
			uvquad[2] = new Vector2(uvs.xMax, uvs.yMin);
			uvquad[3] = new Vector2(uvs.xMax, uvs.yMax);
			// The bleed is reset to zero, so the corrected UVs start out equal to Uvs until
			// CalculateUVs applies a compensation.
			BleedCorrectedUvs[frame] = uvs;
			BleedCompensationUVs[frame] = new Aabb2(0, 0, 0, 0);
			// The pivot comes from the occupied area measured against the whole texture size, not
			// against the frame size.
			GetFrameMinMax(textureSize, occupiedArea, out Offsets[frame]);
			SetSolid(frame, solidity);
		}

		///<summary>Loads a Tileset Atlas Frame differently than a traditional sprite.</summary>
		public void LoadTileFrame(int frame, string id, Rect tileUvs, PointRect2 pixels)
		{
			// Flags, Offsets and BleedCompensationUVs are left as they were for this slot.
			Ids[frame] = id;
			Uvs[frame] = tileUvs;

			UvSizes[frame] = tileUvs.Size();
			PixelRects[frame] = pixels;
			Rect bleedCorrectedUvs = default(Rect);
			bleedCorrectedUvs.x = tileUvs.xMax - tileUvs.width;
			bleedCorrectedUvs.y = tileUvs.yMax - tileUvs.height;
			bleedCorrectedUvs.xMax = tileUvs.x + tileUvs.width;
			bleedCorrectedUvs.yMax = tileUvs.y + tileUvs.height;
			BleedCorrectedUvs[frame] = bleedCorrectedUvs;
			Vector2[] quadUvs = QuadUvs[frame] ?? new Vector2[4];
			QuadUvs[frame] = quadUvs;
			// Tile quads use a different corner order from FromArea: (x,y), (xMax,y), (x,yMax),
			// (xMax,yMax). Consumers of QuadUvs must know which loader filled the slot.
			quadUvs[0].x = tileUvs.x;
			quadUvs[0].y = tileUvs.y;
			quadUvs[1].x = tileUvs.xMax;
			quadUvs[1].y = tileUvs.y;
			quadUvs[2].x = tileUvs.x;
			quadUvs[2].y = tileUvs.yMax;
			quadUvs[3].x = tileUvs.xMax;
			quadUvs[3].y = tileUvs.yMax;
		}

		///<summary>Draws the selected frame at a given position.</summary>
		///<param name="frame">The frame to adjust</param>
		///<param name="sheetTexture">The texture of the sprite sheet.</param>
		///<param name="screenPosition">The screen position of the draw request.</param>
		public void Draw(int frame, Texture2D sheetTexture, Rect screenPosition)
		{
			Graphics.DrawTexture(screenPosition, sheetTexture, Uvs[frame], 0, 0, 0, 0);
		}

		///<summary>Draws the selected frame at a given position.</summary>
		///<param name="frame">The frame to adjust</param>
		///<param name="sheetTexture">The texture of the sprite sheet.</param>
		///<param name="screenPosition">The screen position of the draw request.</param>
		///<param name="clippingRect">The rectangle to clip the output inside.</param>
		public void Draw(int frame, Texture2D sheetTexture, Rect screenPosition, Rect clippingRect)
		{
			// Nothing is drawn when the rectangles do not overlap.
			if (!screenPosition.Overlaps(clippingRect)) return;
			float xMinDiff = clippingRect.xMin - screenPosition.xMin;
			float xMaxDiff = screenPosition.xMax - clippingRect.xMax;
			float yMinDiff = clippingRect.yMin - screenPosition.yMin;
			float yMaxDiff = screenPosition.yMax - clippingRect.yMax;
			Rect scissored = screenPosition;
			Rect scissoredUv = Uvs[frame];
			if (xMinDiff > 0f)
			{
				scissored.xMin += xMinDiff;
				// Converts screen pixels to UV by dividing by the texture size. This assumes the
				// frame is drawn at one screen pixel per texture pixel.
				scissoredUv.xMin += xMinDiff / sheetTexture.width;
			}
			if (xMaxDiff > 0f)
			{
				scissored.xMax -= xMaxDiff;
				scissoredUv.xMax -= xMaxDiff / sheetTexture.width;
			}
			if (yMinDiff > 0f)
			{
				scissored.yMin += yMinDiff;
				// Screen y grows downward while UV y grows upward, so trimming the top on screen
				// lowers UV yMax.
				scissoredUv.yMax -= yMinDiff / sheetTexture.height;
			}
			if (yMaxDiff > 0f)
			{
				scissored.yMax -= yMaxDiff;
				scissoredUv.yMin += yMaxDiff / sheetTexture.height;
			}
			Graphics.DrawTexture(scissored, sheetTexture, scissoredUv, 0, 0, 0, 0);
		}

		///<summary>Finds prefix-identified sprites in a given set.</summary>
		///<param name="result">The set to add too.</param>
		///<param name="sheet">The sprite sheet to populate.</param>
		///<param name="prefixName">The prefix name.</param>
		///<param name="startIndex">The start index.  Setting this to multiples of 10 will pick your start index.</param>
		public void FindFrameRange(ICollection<SpriteFrameReference> result, ISpriteSheet sheet, string prefixName, int startIndex = 0)
		{
			// The start index is matched as a three-digit suffix. For example, 7 becomes the
			// characters of digits 0, 0, 7, giving "007".
			char a = StringTools.ToChar(Mathr.DigitAtPosition(startIndex, 2));
			char b = StringTools.ToChar(Mathr.DigitAtPosition(startIndex, 1));
			char c = StringTools.ToChar(Mathr.DigitAtPosition(startIndex, 0));
			int count = Count;
			for (int x = 0; x < count; x++)
			{
				string currentfn = Ids[x];
				// Null, too-short and wrong-prefix ids are skipped until the first match is found.
				if (currentfn == null) continue;
				if (currentfn.Length < 3 || currentfn.StartsWith(prefixName) == false) continue;
				int cl = currentfn.Length;
				if (currentfn[cl - 3] == a && currentfn[cl - 2] == b && currentfn[cl - 1] == c)
				{
					//Register a suffix.
					result.Add(new SpriteFrameReference(x, sheet));
					// After the first match, following ids are scanned for the next number in
					// order. Ids with the prefix that do not match are skipped without ending the
					// run.
					if (++x == count) return;
					int counting = startIndex + 1;
					a = StringTools.ToChar(Mathr.DigitAtPosition(counting, 2));
					b = StringTools.ToChar(Mathr.DigitAtPosition(counting, 1));
					c = StringTools.ToChar(Mathr.DigitAtPosition(counting, 0));
					while (x < count)
					{
						currentfn = Ids[x];
						// The run ends at the first id that is null, short or lacks the prefix.
						if (currentfn == null || currentfn.Length < 3 || currentfn.StartsWith(prefixName) == false) return;
						// Suffix positions use the length of the first matched id, so later ids
						// are expected to have the same length.
						if (currentfn.Length >= cl && currentfn[cl - 3] == a && currentfn[cl - 2] == b && currentfn[cl - 1] == c)
						{
							result.Add(new SpriteFrameReference(x, sheet));
							counting++;
							a = StringTools.ToChar(Mathr.DigitAtPosition(counting, 2));
							b = StringTools.ToChar(Mathr.DigitAtPosition(counting, 1));
							c = StringTools.ToChar(Mathr.DigitAtPosition(counting, 0));
						}
						x++;
					}
				}
			}
		}

		///<summary>Returns the index where contains the pixel point.</summary>
		///<param name="pixelPosition">The pixel position to probe.</param>
		///<returns>the frame, -1 if not in sheet.</returns>
		public int PickFrame(Point2 pixelPosition)
		{
			int limit = Count;
			for (int i = 0; i < limit; i++)
			{
				// The first rectangle containing the point wins when frames overlap.
				if (PixelRects[i].Contains(pixelPosition)) return i;
			}
			return -1;
		}

		///<summary>Returns the index where contains the uv coordinate.</summary>
		///<param name="uvPosition">The uv position to pick.</param>
		///<returns>the frame, -1 if not in sheet.</returns>
		public int PickFrame(Vector2 uvPosition)
		{
			int limit = Count;
			for (int i = 0; i < limit; i++)
			{
				if (Uvs[i].ContainsInside(uvPosition)) return i;
			}
			return -1;
		}

		///<summary>Writes out the sprite sheet to a byte stream.</summary>
		public void WriteBytes(BinaryWriter writer)
		{
			int count = Count;
			// Layout is an Int32 count followed by each frame's id, flag byte, Uvs rect and
			// Offsets. UvSizes, PixelRects, bleed data and QuadUvs are not stored.
			writer.Write(count);
			for (int x = 0; x < count; x++)
			{
				WriteFrameBytes(writer, x);
			}
		}
		///<summary>Writes out the sprite sheet to a byte stream.</summary>
		public void WriteFrameBytes(BinaryWriter writer, int frame)
		{
			// BinaryWriter throws when given a null string, so every id must be set before
			// writing.
			writer.Write(Ids[frame]);
			writer.Write((byte)Flags[frame]);
			writer.Write(Uvs[frame]);
			writer.Write(Offsets[frame]);
		}
		///<summary>Reads an atlas from a byte stream.</summary>
		public void ReadBytes(BinaryReader reader)
		{
			int count = reader.ReadInt32();
			// A count of zero still allocates one slot, but no frames are read. Count then follows
			// however Initialize leaves Ids.
			Initialize(count);
			for (int x = 0; x < count; x++)
			{
				ReadFrameBytes(reader, x);
			}
		}

		///<summary>Reads an atlas from a byte stream.</summary>
		public void ReadFrameBytes(BinaryReader reader, int frame)
		{
			Ids[frame] = reader.ReadString();
			Flags[frame] = (SpriteFrameFlags) reader.ReadByte();
			Uvs[frame] = reader.ReadRect();
			Offsets[frame] = reader.ReadAabb2();
			// UvSizes is the only derived value rebuilt here. InitializeAtlasSize must run before
			// the quads or pixel rects are used.
			UvSizes[frame] = Uvs[frame].Size();
		}

		///<summary>Do post-load initialization.</summary>
		public void InitializeAtlasSize(Point2 atlasSize)
		{
			int count = Count;
			for (int x = 0; x < count; x++)
			{
				// CalculateUVs uses whatever is in BleedCompensationUVs. After a fresh Initialize
				// that is all zeros, so the corrected UVs equal Uvs.
				CalculateUVs(x);
				CalculatePixelRect(x, atlasSize);
			}
		}

		///<summary>Creates a framelink.</summary>
		///<param name="frame">The frame to provide the link.</param>
		public XmlNode SaveLink(int frame)
		{
			// A negative frame is written as the literal "Null" instead of indexing Ids.
			return new XmlNode("Frame", new XmlAttribute("Frame", frame >= 0 ? Ids[frame] : "Null"));
		}
		public XmlNode FrameToXml(int frame)
		{
			XmlNode node = new XmlNode("Frame");
			node.CreateAttribute("Id", Ids[frame]);
			// Holds the same fields as the binary form. Derived data again needs
			// InitializeAtlasSize after loading.
			node.CreateAttribute("Flags", Flags[frame]);
			XmlAttribute a = node.CreateAttribute("Uvs");
			UnityXml.SetRect(a, Uvs[frame]);
			XmlAttribute o = node.CreateAttribute("Offset");
			UnityXml.SetAabb2(o, Offsets[frame]);
			return node;
		}
		public XmlNode ToXml()
		{
			XmlNode node = new XmlNode("Frames");
			for(int i = 0; i < Count; i++) node.Add(FrameToXml(i));
			return node;
		}

		public void ReadFrameXml(XmlNode node, int frame)
		{
			Ids[frame] = node.GetAttribute("Id").Value;
			Flags[frame] = node.GetAttribute("Flags").GetEnum<SpriteFrameFlags>(SpriteFrameReference.SpriteFrameFlagsType);
			Uvs[frame] = UnityXml.GetRect(node.GetAttribute("Uvs"));
			Offsets[frame] = UnityXml.GetAabb2(node.GetAttribute("Offset"));
			UvSizes[frame] = Uvs[frame].Size();
		}

		public void FromXml(XmlNode node)
		{			
			int count = node.Count;
			Initialize(count);
			// Each child node is one frame, in index order. The child position, not any attribute,
			// sets the frame index.
			for(int i = 0; i < count; i++) ReadFrameXml(node[i], i);
		}
	}
}
