/*
 * Maps an atlas texture laid out as a grid of equal square tiles, with optional padding pixels
 * between them, onto sprite frames. The atlas and its main texture must be set before loading,
 * because all UV sizes come from the texture's pixel size. XML loading reads the tile size and
 * padding, then walks the Tiles groups and creates one frame per positioned tile with consecutive
 * global indices. Each named tile records its index ranges so that FindFrameRange can later hand
 * them out as frame references. Binary writing stores the name, tile size, padding and frame
 * counts in the order ReadBytes reads them back.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using Rapid.Xml;

namespace Rapid.Sprites
{
	/// <summary>
	/// This class overrides the default behaviour of <see cref="SpriteSheetBase"/> to support calculating the 
	/// dimensions of tiles based on pixels (1x1, 2x2, or 3x3 etc.)
	/// 
	/// Getting tilesheet is the same as a regular sheet, from the atlas.
	/// 
	/// <code>
	/// var spriteAtlas = ResourceDatabase.Current.GetSpriteAtlas("");
	/// var tileSheet = spriteAtlas.GetSheet("Tiles", ResourceDatabase.Current.CurrentPackage);
	/// </code>
	/// 
	/// </summary>
	public sealed class SpriteTileSheet : SpriteSheetBase
	{
		/// <summary>
		/// Pixels between neighbouring tiles; a tile's pixel origin is its grid position times
		/// (tile size + padding).
		/// </summary>
		private int _padding = 0;
		private int _tileSize = 32; 
		/// <summary>
		/// Kept equal to 1/_tileSize so conversions multiply instead of divide; the initial value
		/// matches the default size of 32, and both the TileSize setter and InitSizes refresh it.
		/// </summary>
		private float _tileSizeK = (1f / 32f);

		/// <summary>
		/// Tile width and height in UV units, that is tile pixels over texture pixels; zero until
		/// InitSizes runs, so GetUvs returns zero-sized rects before loading.
		/// </summary>
		private Vector2 _tileUvSize = Vector2.zero;
		/// <summary>
		/// UV size of one texel, used to turn pixel offsets into UV offsets.
		/// </summary>
		private Vector2 _onePixelUv = Vector2.zero;
		
		/// <summary>
		/// Parallel to _tileFrameGroups: entry i is tile i's name, built from the group element
		/// name followed by the child element name.
		/// </summary>
		private string[] _tileFrameGroupNames;
		/// <summary>
		/// For each tile, one half-open range of global frame indices per sub group, or a single
		/// one-frame range when the tile has no sub groups.
		/// </summary>
		private TileFrameGroup[][] _tileFrameGroups;

		/// <summary>
		/// Pixels per tile
		/// </summary>
		public int TileSize
		{
			get { return _tileSize; }
			internal set
			{
				_tileSize = value;
				// The reciprocal is computed in double and then narrowed; a size of 32 gives
				// 0.03125.
				_tileSizeK = (float)(1.0 / (double)_tileSize);
			}
		}
		/// <summary>
		/// tileSize^-1
		/// </summary>
		public float TileSizeK { get { return _tileSizeK; } }
		/// <summary>
		/// Empty pixels around the tiles
		/// </summary>
		public int Padding
		{
			get { return _padding; }
			set { _padding = value; }
		}

		public SpriteTileSheet()
		{
		}

		public SpriteTileSheet(string name) { _name = name; }
		public SpriteTileSheet(SpriteAtlasAsset atlas)
		{
			_atlas = atlas;
		}

		/// <summary>
		/// Completely clears, (deletes) the entire spritesheet.
		/// </summary>
		public override void Clear()
		{
			base.Clear();

			_tileFrameGroupNames = null;
			_tileFrameGroups = null;
		}


		// --------------------------------------
		// Conversion
		// --------------------------------------

		// calculations from pixel units to tile units
		public float PixelsToTiles(int pixels) { return (float)pixels * _tileSizeK; }
		/// <summary>
		/// With 32-pixel tiles, 48 pixels gives 1.5 tiles.
		/// </summary>
		public float PixelsToTiles(float pixels) { return pixels * _tileSizeK; }

		// calculations from tile units to pixel units
		public int TilesToPixelsInt(int cells) { return cells * _tileSize; }
		public float TilesToPixels(float cells) { return cells * _tileSize; }

		public void DrawFrame(Point2 sheetPosition, Rect screenRect)
		{
			// Draws the tile's UV rect stretched over screenRect, with zero border insets.
			Graphics.DrawTexture(screenRect, _atlas.MainTexture, GetUvs(sheetPosition), 0, 0, 0, 0);
		}

		public Rect GetUvs(Point2 sheetPosition)
		{
			// For tile (3, 2) with 32-pixel tiles and padding 2: column = 3*2 + 3*32 = 102 pixels
			// and row = 2*2 + 2*32 = 68. Padding only sits between tiles, never before the first.
			int pixelColumns = sheetPosition.x * _padding + sheetPosition.x * _tileSize;
			int pixelRows = sheetPosition.y * _padding + sheetPosition.y * _tileSize;

			// Pixel offsets become UV offsets through the texel size; row 0 maps to v = 0, the
			// bottom of the texture in Unity's UV space.
			return new Rect(pixelColumns * _onePixelUv.x, pixelRows * _onePixelUv.y, _tileUvSize.x, _tileUvSize.y);
		}

		/// <summary>
		/// Both loaders call this before they read _atlas.MainTexture's size, so a missing atlas or
		/// texture fails with the sheet's name.
		/// </summary>
		private void CanInit()
		{
			if(_atlas == null)
				throw new Exception("SpriteTileSheet \"" + _name + "\" needs an atlas to initialize");
			if(_atlas.MainTexture == null)
				throw new Exception("SpriteTileSheet \"" + _name + "\" needs an atlas texture to initialize");
		}

		/// <summary>
		/// Needs _tileSize and _textureSize set first; 32-pixel tiles on a 512x256 texture give a
		/// tile UV size of (0.0625, 0.125) and a texel UV size of (1/512, 1/256).
		/// </summary>
		private void InitSizes()
		{
			double tileSize = (double)_tileSize;
			_tileSizeK = (float)(1.0 / tileSize); // tile size coefficient (tileSize^-1)

			double tex_width = _textureSize.x;
			double tex_height = _textureSize.y;

			_tileUvSize = new Vector2((float)(tileSize / tex_width), (float)(tileSize / tex_height));
			_onePixelUv = new Vector2((float)(1.0 / tex_width), (float)(1.0 / tex_height));
		}

		private void CreateFrame(int index, Point2 tile, bool solid, string id)
		{
			Rect uvs;
			PointRect2 pixels;
			CalculateTileFrame(tile, out uvs, out pixels);

			// The frame at index stores both its UV rect and its pixel rect, then takes its
			// opacity from the Solid flag.
			Frames.LoadTileFrame(index, id, uvs, pixels);
			Frames.SetSolid(index, solid ? FrameOpacity.Solid : FrameOpacity.NonSolid);
		}

		private void CalculateTileFrame(Point2 tile, out Rect uvs, out PointRect2 pixels)
		{
			int pixelColumns = tile.x * _padding + tile.x * _tileSize;
			int pixelRows = tile.y * _padding + tile.y * _tileSize;

			pixels = new PointRect2(pixelColumns, pixelRows, _tileSize, _tileSize);
			uvs = new Rect(pixelColumns * _onePixelUv.x, pixelRows * _onePixelUv.y, _tileUvSize.x, _tileUvSize.y);
		}

		/// <summary>
		/// Gets a range of frames of the <paramref name="prefixName"/> name.
		/// </summary>
		/// <param name="result"></param>
		/// <param name="prefixName"></param>
		public void FindFrameRange(ICollection<SpriteFrameReference[]> result, string prefixName)
		{
			// Needs tiles loaded from XML first, otherwise both arrays are null. Only the first
			// tile whose name equals prefixName is used, and each of its ranges adds one array, so
			// a tile with three sub groups adds three arrays.
			for(int i = 0; i < _tileFrameGroups.Length; i++)
			{
				if(_tileFrameGroupNames[i] != prefixName) continue;

				var tileGroup = _tileFrameGroups[i];

				for(int j = 0; j < tileGroup.Length; j++)
				{
					var tileRange = tileGroup[j];

					int start = tileRange.StartIndex;
					int end = tileRange.EndIndex;
					// A range of [4, 7) yields references to frames 4, 5 and 6.
					var references = new SpriteFrameReference[end - start];

					for(int k = 0, l = start; l < end; l++, k++) references[k] = new SpriteFrameReference(l, this);

					result.Add(references);
				}

				break;
			}
		}

		/// <summary>
		/// Half-open range of global frame indices; EndIndex is one past the last frame.
		/// </summary>
		internal struct TileFrameGroup
		{
			public int StartIndex;
			public int EndIndex;

			public TileFrameGroup(int startIndex, int endIndex)
			{
				StartIndex = startIndex;
				EndIndex = endIndex;
			}
		}
		
		// --------------------------------------
		// Heirarcal Resource Loading
		// --------------------------------------

		public override void WriteBytes(BinaryWriter writer)
		{
			writer.Write(_name);
			writer.Write(_tileSize);
			writer.Write(_padding);

			// The counts ReadBytes takes next: all frames, tiles, the frames after the tile frames,
			// and sprites. Tile frames come first, so the last loaded tile's last range ends them.
			int tileFrames = 0;
			// Null entries are skipped; these are slots left empty when fewer tiles loaded than
			// the Tiles Count attribute.
			for(int i = 0; i < _tileFrameGroups.Length; i++)
				if(_tileFrameGroups[i] != null) tileFrames = _tileFrameGroups[i][_tileFrameGroups[i].Length - 1].EndIndex;
			writer.Write(_frames.Count);
			writer.Write(_tileFrameGroups.Length);
			writer.Write(_frames.Count - tileFrames);
			writer.Write(_spriteTypes != null ? _spriteTypes.Count : 0);
		}

		public override void ReadBytes(BinaryReader reader)
		{
			_name = reader.ReadString();
			// Checked before reading sizes, because _textureSize comes from the atlas texture.
			CanInit();
			_textureSize = new Vector2(_atlas.MainTexture.width, _atlas.MainTexture.height);

			_tileSize = reader.ReadInt32();
			_padding = reader.ReadInt32();
			// Must follow reading the tile size and the texture size, since every UV constant
			// depends on both.
			InitSizes();

			int totalFrames = reader.ReadInt32();
			int numTiles = reader.ReadInt32();
			int numNonTileFrames = reader.ReadInt32();
			int numSprites = reader.ReadInt32();

			int numFrames = totalFrames + numTiles;

			int gIndex = 0;
			_frames = _frames ?? new SpriteFrameCollection();
			_frames.Initialize(numFrames);
			
			StringBuilder nameBuilder = new StringBuilder(64);

			for(int i = 0; i < numTiles; i++)
			{
			}

			for(int i = 0; i < numNonTileFrames; i++)
			{
			}

			for(int i = 0; i < numSprites; i++)
			{
			}
		}

		public void FromXml(XmlNode node, string name)
		{
			_name = name;

			CanInit();
			// The inner FromXml replaces _name with the node's Name attribute, or "Unidentified",
			// so the name passed in is restored afterwards.
			FromXml(node);

			// reset name
			_name = name;
		}

		public override void FromXml(XmlNode node)
		{
			// if it's called from SpriteSheetAsset, skip on through to TileSheet.
			if (StringTools.EqualsAnyCase(node.Name,"TileData")) node = node.FindChild("TileSheet");

			_name = node.TryGetAttributeString("Name", "Unidentified");

			CanInit();
			// The texture size has to be known before ReadTilesNode calls InitSizes.
			_textureSize = new Vector2(_atlas.MainTexture.width, _atlas.MainTexture.height);
			
			ReadTilesNode(node);
			ReadSpritesNode(node.TryFindChild("Sprites"));

			// Raised after both nodes are read when nothing produced a frame, for example an empty
			// Tiles node and no Frames node.
			if(_frames.Count <= 0) throw new Exception("SpriteTileSheet \"" + _name + "\" has zero frames.");
		}

		private void ReadTilesNode(XmlNode node)
		{
			// TileSize is required, while Padding defaults to 0.
			_tileSize = node.GetAttribute("TileSize").ValueInt;
			_padding = node.TryGetAttributeInt("Padding", 0);
			InitSizes();

			var tiles = node.FindChild("Tiles");
			var frames = node.TryFindChild("Frames");
			
			int totalTiles = tiles.GetAttribute("Count").ValueInt;
			
			_frames = _frames ?? new SpriteFrameCollection();
			// Capacity is every descendant of Tiles that has a Position attribute, plus every
			// child of Frames: one frame per positioned tile and one per extra frame.
			_frames.Initialize(tiles.CountChildrenRecursiveByAttribute("Position") + (frames != null ? frames.Count : 0));
			
			// Sized from the Count attribute rather than the actual children; any mismatch is
			// logged below.
			_tileFrameGroupNames = new string[totalTiles];
			_tileFrameGroups = new TileFrameGroup[totalTiles][];

			// tile group index
			int tIndex = 0;
			// global frame index
			int gIndex = 0;

			for(int i = 0; i < tiles.Count; i++)
			{
				var group = tiles[i];
				var groupPrefix = group.Name;

				for(int j = 0; j < group.Count; j++)
				{
					var child = group[j];
					var groupName = groupPrefix + child.Name;

					// Tiles beyond Count are skipped with a warning, create no frames and use up
					// no frame indices.
					if(tIndex >= totalTiles)
					{
						Debug.LogWarning("Tile loading overflow, the of tiles did not equal the <Tiles Count=\"" + totalTiles + "\"> attribute, loaded maximum of " + tIndex + ".");
						continue;
					}

					_tileFrameGroupNames[tIndex] = groupName; // set tile group name
					// A tile without children still gets one range, which holds its single frame.
					var tileGroupRange = new TileFrameGroup[child.Count > 0 ? child.Count : 1]; // setup new tile frame ranges
					_tileFrameGroups[tIndex] = tileGroupRange; // assign tile frame ranges

					tIndex++;

					if(child.Count > 0) // includes sub groups
					{
						for(int u = 0; u < child.Count; u++)
						{
							var subGroup = child[u];

							// Covers this sub group's tiles, which take consecutive indices in the
							// loop below; if gIndex is 10 and the sub group has 3 tiles, the range
							// is [10, 13) and gIndex ends at 13.
							tileGroupRange[u] = new TileFrameGroup(gIndex, gIndex + subGroup.Count); // set range

							for(int v = 0; v < subGroup.Count; v++)
							{
								var tile = subGroup[v];
								var pos = tile.GetAttribute("Position").ValuePoint2;
								
								CreateFrame(gIndex++, pos, tile.TryGetAttributeBool("Solid", false), groupName + tile.Name);
							}
						}
					}
					else // no sub groups
					{
						tileGroupRange[0] = new TileFrameGroup(gIndex, gIndex + 1);
						var pos = child.GetAttribute("Position").ValuePoint2;

						CreateFrame(gIndex++, pos, child.TryGetAttributeBool("Solid", false), groupName);
					}
				}
			}

			// When fewer tiles than Count were found, the remaining entries of both arrays stay
			// null.
			if(tIndex != totalTiles) Debug.LogWarning("Number of tiles did not equal the <Tiles Count=\"" + totalTiles + "\"> attribute, loaded " + tIndex + ".");

			if(frames != null)
			{
				for(int i = 0; i < frames.Count; i++)
				{
					var child = frames[i];
					// Extra frames follow all tile frames, so their indices begin where the tile
					// frames end, as WriteBytes assumes.
					_frames.ReadFrameXml(child, gIndex);

					gIndex++;
				}
			}
		}

		private void ReadSpritesNode(XmlNode node)
		{
			if(node == null) return;

			for(int i = 0; i < node.Count; i++)
			{
				var sprite = node[i];
				
			}
		}

		public override XmlNode ToXml()
		{
			throw new NotImplementedException();
		}

		// --------------------------------------
		// IO.IBinarySerializable
		// --------------------------------------
		public override void Deserialized()
		{
		}
	}
}
