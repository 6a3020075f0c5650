/*
 * Keeps a sprite sheet's frames, sprite types and animations together with the atlas asset that
 * supplies its texture and materials, and looks entries up by id, name, index or pixel position.
 * Assigning SpriteAtlas caches the texture size, which ToUvPosition and GetSizeWorld divide or
 * scale by, so the atlas must be set before those are called. Subclasses fill the lists through
 * ReadSpriteTypes and ReadAnimations and provide the binary and XML serialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rapid.Collections;
using Rapid.IO;
using Rapid.Unity;
using Rapid.Xml;
using UnityEngine;

namespace Rapid.Sprites
{
	public abstract class SpriteSheetBase : ISpriteSheet, IResource, IBinarySerializable, IXmlSerializable
	{
		#region Properties
		public string Id => _name;
		public string Name => _name;

		/// <summary>
		/// List of frames, which all have a UiRect
		/// </summary>
		public SpriteFrameCollection Frames => _frames;

		/// <summary>
		/// List of uv rects with pivot-aligned coordinates
		/// </summary>
		public List<SpriteType> SpriteTypes => _spriteTypes;

		public List<SpriteAnimation> Animations => _animations;

		public Texture2D SheetTexture => _atlas.MainTexture;

		public Material SheetMainMaterial => _atlas.GetMaterial(0);

		public Vector2 TextureSize => _textureSize;

		public SpriteAtlasAsset SpriteAtlas
		{
			get { return _atlas; }
			// The cached size changes only when the new atlas and its main texture are non-null,
			// so assigning null keeps the previous size.
			set
			{
				_atlas = value;

				if (_atlas != null && _atlas.MainTexture != null)
					_textureSize = _atlas.MainTexture.GetSize().Vector();
			}
		}

		public float ZSkew
		{
			get => zSkew;
			set => zSkew = value;
		}

		#endregion
		#region Variables
		protected string _name = "Undefined";
		protected List<SpriteType> _spriteTypes;
		protected List<SpriteAnimation> _animations;
		protected SpriteAtlasAsset _atlas = null;
		protected SpriteFrameCollection _frames;
		protected Vector2 _textureSize = Vector2.zero;
		private float zSkew = 0;
		#endregion
		#region Protected Methods
		protected SpriteSheetBase()
		{
		}

		#endregion
		#region Methods
		/// <summary>
		/// Only empties the lists; name, atlas and cached texture size stay, and the list objects
		/// are kept for reuse.
		/// </summary>
		public virtual void Clear()
		{
			if (_spriteTypes != null)
				_spriteTypes.Clear();

			if (_animations != null)
				_animations.Clear();

			if (_frames != null)
				_frames.Clear();
		}

		public SpriteFrameReference ToReference(int index)
		{
			return new SpriteFrameReference(index, this);
		}

		public Material GetMaterial(int index)
		{
			return _atlas.GetMaterial(index);
		}

		public SpriteFrameReference FindFrame(string resourceId)
		{
			// Linear scan in frame order, so the first frame whose id matches wins.
			for (int i = 0; i < _frames.Count; i++)
			{
				if (_frames.Ids[i] == resourceId)
					return new SpriteFrameReference(i, this);
			}

			return SpriteFrameReference.Null;
		}

		public SpriteType FindSpriteType(string name)
		{
			for (int i = 0; i < _spriteTypes.Count; i++)
				if (_spriteTypes[i].Name == name)
					return _spriteTypes[i];

			return null;
		}

		/// <summary>
		/// The test is reversed: the search string must end with the type's name, so "enemy_walk"
		/// matches a type named "walk"; the first such type in list order is returned.
		/// </summary>
		public SpriteType FindSpriteTypeEndsWith(string search)
		{
			for (int i = 0; i < _spriteTypes.Count; i++)
				if (search.EndsWith(_spriteTypes[i].Name))
					return _spriteTypes[i];

			return null;
		}

		public SpriteAnimation FindSpriteAnimation(string resourceId)
		{
			for (int i = 0; i < _animations.Count; i++)
			{
				if (_animations[i].Id == resourceId)
					return _animations[i];
			}

			return null;
		}

		public SpriteType GetSprite(int index)
		{
			// An out-of-range index gives null instead of throwing.
			return index >= 0 && index < _spriteTypes.Count
				? _spriteTypes[index]
				: null;
		}

		/// <summary>
		/// Appends to result without clearing it, so matches from several sheets can be gathered in
		/// one list.
		/// </summary>
		public void SearchSprites(string searchString, bool ignoreCase, IList<SpriteType> result)
		{
			for (int i = 0; i < _spriteTypes.Count; i++)
			{
				SpriteType sprite = _spriteTypes[i];

				if (ignoreCase
					? sprite.Id.ContainsAnyCase(searchString)
					: sprite.Id.Contains(searchString))
					result.Add(sprite);
			}
		}

		public SpriteFrameReference PickFrame(Point2 pixelPosition)
		{
			int index = Frames.PickFrame(pixelPosition);
			// Frames.PickFrame reports a miss as -1, which becomes the null reference.
			return index == -1 ? SpriteFrameReference.Null : new SpriteFrameReference(index, this);
		}

		/// <summary>
		/// Returns the uv position of the given pixel position
		/// </summary>
		public Vector2 ToUvPosition(Point2 pixel)
		{
			// Float division by the cached size, so pixel (64, 32) on a 256x128 texture gives
			// (0.25, 0.25).
			return new Vector2(pixel.x / _textureSize.x, pixel.y / _textureSize.y);
		}

		public Vector2 GetSizeWorld(int frame, int layer)
		{
			// World size is texture size times the layer's camera scale times the frame's uv size:
			// a 512x256 texture, scale 0.01 and uv size (0.25, 0.5) give (1.28, 1.28).
			Vector2 baseSize = TextureSize * SpriteDatabase.Current.GetCameraSetting(layer).Scale;
			Vector2 ratio = Frames.UvSizes[frame];
			return new Vector2(baseSize.x * ratio.x, baseSize.y * ratio.y);
		}

		public Vector2 GetSizeWorld(Vector2 uvSize, int layer)
		{
			Vector2 baseSize = TextureSize * SpriteDatabase.Current.GetCameraSetting(layer).Scale;
			return new Vector2(baseSize.x * uvSize.x, baseSize.y * uvSize.y);
		}

		protected void ReadAnimations(XmlNode node)
		{
			// Reuses an existing list and sizes a new one from the node's child count; a null node
			// leaves the list empty.
			_animations = _animations ?? new List<SpriteAnimation>(node == null ? 8 : node.Count);
			_animations.Clear();

			if (node == null)
				return;

			for (int i = 0; i < node.Count; i++)
			{
				XmlNode currentNode = node[i];
				_animations.Add(new SpriteAnimation(currentNode, this));
			}
		}

		protected void ReadSpriteTypes(XmlNode node)
		{
			// Here node is required, since its Count is read without a null check.
			_spriteTypes = _spriteTypes ?? new List<SpriteType>(node.Count);
			_spriteTypes.Clear();

			for (int i = 0; i < node.Count; i++)
			{
				XmlNode currentNode = node[i];
				var type = new SpriteType(currentNode, this);
				_spriteTypes.Add(type);
			}
		}
		#endregion

		public abstract void ReadBytes(BinaryReader reader);

		public abstract void WriteBytes(BinaryWriter writer);

		public abstract XmlNode ToXml();

		public abstract void FromXml(XmlNode node);

		public abstract void Deserialized();
	}
}
