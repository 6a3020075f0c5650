using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Rapid.Collections;
using Rapid.Xml;

namespace Rapid.Sprites
{
	/// <summary>
	/// A named sprite of a sheet: its static frame and the sheet animations it can play.
	/// XML: &lt;Sprite Name Frame Animations/&gt;; Frame defaults to the sprite's name, Animations
	/// lists animation ids of the sheet.
	/// </summary>
	public class SpriteType : IResource
	{
		public string Name;
		public SpriteFrameReference StaticFrame = SpriteFrameReference.Null;
		public List<SpriteAnimation> Animations = new List<SpriteAnimation>(4);

		SpriteSheetBase _sheet;

		public SpriteType() { }

		public SpriteType(XmlNode node, SpriteSheetBase sheet)
		{
			FromXml(node, sheet);
		}

		/// <summary>
		/// Sprites are looked up by name, so the id is the name.
		/// </summary>
		public string Id { get { return Name; } }

		public SpriteSheetBase Sheet { get { return _sheet; } }

		/// <summary>
		/// World size of the whole sheet texture on the layer; times a frame's UV size it gives
		/// the frame's world size.
		/// </summary>
		public Vector2 GetTextureSizeWorld(int layer)
		{
			return _sheet.TextureSize * SpriteDatabase.Current.GetCameraSetting(layer).Scale;
		}

		public SpriteAnimation TryGetAnim(int index)
		{
			return index >= 0 && index < Animations.Count ? Animations[index] : null;
		}

		public int FindAnimationIndex(string id)
		{
			for (int i = 0; i < Animations.Count; i++)
				if (Animations[i].Id == id) return i;
			return -1;
		}

		public SpriteAnimation FindAnim(string id)
		{
			return TryGetAnim(FindAnimationIndex(id));
		}

		public void FromXml(XmlNode node, SpriteSheetBase sheet)
		{
			_sheet = sheet;
			Name = node.GetAttribute("Name").Value;
			StaticFrame = sheet.FindFrame(node.TryGetAttributeString("Frame", Name));
			Animations.Clear();
			XmlAttribute anims = node.TryGetAttribute("Animations");
			if (anims == null) return;
			for (int i = 0; i < anims.Count; i++)
			{
				SpriteAnimation anim = sheet.FindSpriteAnimation(anims.TryGetValue(i));
				if (anim != null) Animations.Add(anim);
			}
		}

		public XmlNode ToXml()
		{
			XmlNode node = new XmlNode("Sprite");
			node.CreateAttribute("Name", Name);
			node.CreateAttribute("Frame", StaticFrame.IsNull ? "Null" : StaticFrame.Id);
			if (Animations.Count > 0)
			{
				XmlAttribute a = node.CreateAttribute("Animations");
				for (int i = 0; i < Animations.Count; i++) a.Add(Animations[i].Id);
			}
			return node;
		}

		/// <summary>
		/// The static frame is stored as a frame index and the animations as indices into the
		/// sheet's animations, so the sheet must read its animations first.
		/// </summary>
		public void WriteBytes(BinaryWriter writer)
		{
			writer.Write(Name);
			writer.Write(StaticFrame.IsNull ? -1 : StaticFrame.Index);
			writer.Write(Animations.Count);
			for (int i = 0; i < Animations.Count; i++) writer.Write(_sheet.Animations.IndexOf(Animations[i]));
		}

		public void ReadBytes(BinaryReader reader, SpriteSheetBase sheet)
		{
			_sheet = sheet;
			Name = reader.ReadString();
			int frame = reader.ReadInt32();
			StaticFrame = frame < 0 ? SpriteFrameReference.Null : new SpriteFrameReference(frame, sheet);
			int count = reader.ReadInt32();
			Animations.Clear();
			for (int i = 0; i < count; i++)
			{
				int index = reader.ReadInt32();
				if (index >= 0 && index < sheet.Animations.Count) Animations.Add(sheet.Animations[index]);
			}
		}
	}
}
