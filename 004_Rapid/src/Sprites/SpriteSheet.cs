/*
 * Converts a sprite sheet, made of a name, an optional PNG texture, frames, animations and sprite
 * types, to and from a binary stream, and reads it from XML. Reading stores any embedded texture
 * in the owning atlas and sizes the frames against that atlas's main texture, so an atlas must be
 * assigned and carry a texture before ReadBytes or FromXml. The field order written by WriteBytes
 * is the order ReadBytes expects.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using Rapid.Unity;
using Rapid.Xml;

namespace Rapid.Sprites
{
	public sealed class SpriteSheet : SpriteSheetBase
	{
		public SpriteSheet() {}

		/// <summary>
		/// Create new instance.
		/// </summary>
		public SpriteSheet(string name) { _name = name; }
		
		public SpriteSheet(SpriteAtlasAsset atlas) { _atlas = atlas; }
		
		public SpriteSheet(string name, SpriteAtlasAsset atlas)
		{
			_name = name;
			_atlas = atlas;
		}

		public override void WriteBytes (BinaryWriter writer)
		{
			WriteBytes(writer, false);
		}

		public void WriteBytes (BinaryWriter writer, bool includeTexture)
		{
			writer.Write(_name);

			// The flag written is the effective one, so a sheet with no texture writes false and
			// the reader expects no texture bytes.
			includeTexture = includeTexture && SheetTexture != null;

			writer.Write(includeTexture);

			if(includeTexture)
			{
				// Texture layout: wrap mode byte, filter mode byte, PNG length as Int32, then the
				// PNG bytes; ReadBytes reads them in this order.
				writer.Write((byte)SheetTexture.wrapMode);
				writer.Write((byte)SheetTexture.filterMode);
				var bytes = SheetTexture.EncodeToPNG();
				writer.Write(bytes.Length);
				writer.Write(bytes);
			}

			_frames.WriteBytes(writer);

			writer.Write(_animations.Count);
			for(int i=0; i<_animations.Count; i++)
			{
				_animations[i].WriteBytes(writer);
			}

			writer.Write(_spriteTypes.Count);
			for(int i=0; i<_spriteTypes.Count; i++)
			{
				_spriteTypes[i].WriteBytes(writer);
			}
		}

		public byte[] ToBytes(bool includeTexture)
		{
			// The initial capacity is 16 MiB (16 × 1024 × 1024); ToArray returns only the bytes
			// actually written.
			var stream = new MemoryStream(16777216); stream.Position = 0;
			
			var writer = new BinaryWriter(stream);
			
			WriteBytes(writer, includeTexture);
			
			return stream.ToArray();
		}

		public override void ReadBytes(BinaryReader reader)
		{
			if(_atlas == null) throw new Exception("No atlas assigned.");
			
			_name = reader.ReadString();
			
			bool hasTexture = reader.ReadBoolean();
			
			if(hasTexture)
			{
				// Reuses the atlas's texture if it has one, otherwise starts from a 2x2
				// placeholder; LoadImage then replaces its contents and size with the PNG.
				var texture = _atlas.MainTexture ?? new Texture2D(2,2, TextureFormat.ARGB32, false, true);

				texture.wrapMode = (TextureWrapMode)reader.ReadByte();
				texture.filterMode = (FilterMode)reader.ReadByte();

				int strLength = reader.ReadInt32();
				byte[] bytes = reader.ReadBytes(strLength);

				texture.LoadImage(bytes);

				_atlas.MainTexture = texture;
			}
			
			// When the stream holds no texture, the atlas must already have a main texture for
			// this size to be read.
			var tSize = _atlas.MainTexture.GetSize();

			_textureSize = tSize.Vector();
			
			_frames = _frames ?? new SpriteFrameCollection();

			_frames.ReadBytes(reader);
			
			_frames.InitializeAtlasSize(tSize);
			
			int animCount = reader.ReadInt32();

			// Initial capacity is the count clamped to 8..1024, so 3 animations reserve 8; Clear
			// then drops any animations from an earlier read.
			_animations = _animations ?? new List<SpriteAnimation>(Mathr.Clamp(animCount,8,1024));

			_animations.Clear();
			
			for(int i=0; i<animCount; i++)
			{
				var anim = new SpriteAnimation();

				anim.ReadBytes(reader, this);

				_animations.Add(anim);
			}

			int spriteCount = reader.ReadInt32();

			_spriteTypes = _spriteTypes ?? new List<SpriteType>(Mathr.Clamp(spriteCount,8,2048));

			_spriteTypes.Clear();
			
			for(int i=0; i<spriteCount; i++)
			{
				var sprite = new SpriteType();

				sprite.ReadBytes(reader, this);
				
				_spriteTypes.Add(sprite);
			}
		}
		
		public void ReadBytes(byte[] bytes)
		{
			using(var stream = new MemoryStream(bytes))
			{
				stream.Position = 0;
				using(var reader = new BinaryReader(stream))
				{
					ReadBytes(reader);
				}
			}
		}
		
		public override void Deserialized() { }

		public override XmlNode ToXml()
		{
			var node = new XmlNode("SpriteSheet");
			
			node.CreateAttribute("Name", _name);
			
			node.Add(_frames.ToXml());

			var anims = node.CreateChild("Animations");

			var sprites = node.CreateChild("Sprites");

			for(int i=0; i<_animations.Count; i++) anims.Add(_animations[i].ToXml());

			for(int i=0; i<_spriteTypes.Count; i++) sprites.Add(_spriteTypes[i].ToXml());
			
			return node;
		}
		
		/// <summary>
		/// The name is set before parsing so warnings can use it, and set again afterwards so a
		/// Name attribute in the node cannot override it.
		/// </summary>
		public void FromXml(XmlNode node, string name)
		{
			_name = name;
			
			FromXml(node);
			
			_name = name;
		}
		
		public override void FromXml(XmlNode node)
		{
			if(node.HasAttribute("Name")) _name = node.GetAttribute("Name").Value;
			
			XmlNode framesNode;
			
			if(!node.TryFindChild("Frames", out framesNode) && (framesNode == null || framesNode.Count <= 0))
			{
				Debug.LogWarning("SpriteSheet \""+_name+"\" has zero frames!");
				return;
			}
			
			_frames = _frames ?? new SpriteFrameCollection();
			
			_frames.FromXml(framesNode);

			_frames.InitializeAtlasSize(_atlas.MainTexture.GetSize());
			
			ReadAnimations(node.TryFindChild("Animations"));

			// A missing Sprites child is replaced by an empty node, so the sheet loads with no
			// sprite types.
			ReadSpriteTypes(node.TryFindChild("Sprites") ?? new XmlNode("Sprites"));
		}
	}
}
