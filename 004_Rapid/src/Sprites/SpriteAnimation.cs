using System.IO;
using UnityEngine;
using Rapid.Xml;

namespace Rapid.Sprites
{
	/// <summary>
	/// A sequence of frames of one sheet, each with its own length, offset and event id, and the
	/// loop settings a SpriteAnimated starts it with.
	/// XML: &lt;Animation Id FrameTime LoopMode Loops LoopStart Next&gt; with &lt;Frame Frame Time Offset Event/&gt; children.
	/// </summary>
	public class SpriteAnimation
	{
		public const float DefaultFrameTime = 0.1f;

		public string Id;
		public LoopMode LoopMode = LoopMode.Loop;
		/// <summary>
		/// -1 loops forever, 0 plays once.
		/// </summary>
		public int LoopCycles = -1;
		public int LoopStart = 0;

		ISpriteSheet _sheet;
		string _nextId;
		SpriteFrameReference[] _frames = new SpriteFrameReference[0];
		float[] _lengths = new float[0];
		Vector2[] _offsets = new Vector2[0];
		int[] _events = new int[0];

		public SpriteAnimation() { }

		public SpriteAnimation(XmlNode node, SpriteSheetBase sheet)
		{
			FromXml(node, sheet);
		}

		public int FrameCount { get { return _frames.Length; } }

		/// <summary>
		/// The animation played when this one ends; resolved by id in the same sheet.
		/// </summary>
		public SpriteAnimation Next
		{
			get { return string.IsNullOrEmpty(_nextId) || _sheet == null ? null : _sheet.FindSpriteAnimation(_nextId); }
		}

		public int ClampFrame(int frame) { return Mathr.Clamp(frame, 0, _frames.Length > 0 ? _frames.Length - 1 : 0); }

		public SpriteFrameReference GetFrame(int frame)
		{
			return frame >= 0 && frame < _frames.Length ? _frames[frame] : SpriteFrameReference.Null;
		}

		public float GetFrameLength(int frame) { return _lengths.Length > 0 ? _lengths[ClampFrame(frame)] : 0f; }
		public Vector2 GetFrameOffset(int frame) { return _offsets.Length > 0 ? _offsets[ClampFrame(frame)] : Vector2.zero; }
		public int GetFrameEvent(int frame) { return _events.Length > 0 ? _events[ClampFrame(frame)] : 0; }

		public void GetFrameData(int frame, out float length, out Vector2 offset, out int eventId)
		{
			length = GetFrameLength(frame);
			offset = GetFrameOffset(frame);
			eventId = GetFrameEvent(frame);
		}

		public float GetTotalTime()
		{
			float total = 0f;
			for (int i = 0; i < _lengths.Length; i++) total += _lengths[i];
			return total;
		}

		/// <summary>
		/// Loops per second: 1 / GetTotalTime().
		/// </summary>
		public float GetTotalTimeInverse() { return 1f / GetTotalTime(); }

		/// <summary>
		/// Start time of the frame: the sum of the lengths before it.
		/// </summary>
		public float GetTimeToFrame(int frame)
		{
			float time = 0f;
			for (int i = 0; i < frame && i < _lengths.Length; i++) time += _lengths[i];
			return time;
		}

		public float GetPercent(float time)
		{
			float total = GetTotalTime();
			return total > 0f ? time / total : 0f;
		}

		/// <summary>
		/// The frame shown at the time; times past the end give the last frame.
		/// </summary>
		public int Sample(float time)
		{
			float end = 0f;
			for (int i = 0; i < _lengths.Length; i++)
			{
				end += _lengths[i];
				if (time < end) return i;
			}
			return ClampFrame(_lengths.Length - 1);
		}

		void Allocate(int count)
		{
			_frames = new SpriteFrameReference[count];
			_lengths = new float[count];
			_offsets = new Vector2[count];
			_events = new int[count];
		}

		public void FromXml(XmlNode node, ISpriteSheet sheet)
		{
			_sheet = sheet;
			Id = node.GetAttribute("Id").Value;
			float frameTime = node.TryGetAttributeFloat("FrameTime", DefaultFrameTime);
			LoopMode = node.TryGetAttributeEnum<LoopMode>("LoopMode", typeof(LoopMode), LoopMode.Loop);
			LoopCycles = node.TryGetAttributeInt("Loops", -1);
			LoopStart = node.TryGetAttributeInt("LoopStart", 0);
			_nextId = node.TryGetAttributeString("Next", null);

			Allocate(node.Count);
			for (int i = 0; i < node.Count; i++)
			{
				XmlNode f = node[i];
				string frameId = f.GetAttribute("Frame").Value;
				_frames[i] = frameId == "Null" ? SpriteFrameReference.Null : sheet.FindFrame(frameId);
				_lengths[i] = f.TryGetAttributeFloat("Time", frameTime);
				XmlAttribute o = f.TryGetAttribute("Offset");
				_offsets[i] = o != null ? new Vector2(o.TryGetFloat(0), o.TryGetFloat(1)) : Vector2.zero;
				_events[i] = f.TryGetAttributeInt("Event", 0);
			}
		}

		public XmlNode ToXml()
		{
			XmlNode node = new XmlNode("Animation");
			node.CreateAttribute("Id", Id);
			node.CreateAttribute("LoopMode", LoopMode);
			node.CreateAttribute("Loops", LoopCycles);
			node.CreateAttribute("LoopStart", LoopStart);
			if (!string.IsNullOrEmpty(_nextId)) node.CreateAttribute("Next", _nextId);
			for (int i = 0; i < _frames.Length; i++)
			{
				XmlNode f = _frames[i].IsNull ? new XmlNode("Frame", new XmlAttribute("Frame", "Null")) : _sheet.Frames.SaveLink(_frames[i].Index);
				f.CreateAttribute("Time", _lengths[i]);
				f.CreateAttribute("Offset", _offsets[i].x, _offsets[i].y);
				f.CreateAttribute("Event", _events[i]);
				node.Add(f);
			}
			return node;
		}

		/// <summary>
		/// Frames are stored as indices into the sheet's frames, -1 for none.
		/// </summary>
		public void WriteBytes(BinaryWriter writer)
		{
			writer.Write(Id);
			writer.Write((int)LoopMode);
			writer.Write(LoopCycles);
			writer.Write(LoopStart);
			writer.Write(_nextId ?? "");
			writer.Write(_frames.Length);
			for (int i = 0; i < _frames.Length; i++)
			{
				writer.Write(_frames[i].IsNull ? -1 : _frames[i].Index);
				writer.Write(_lengths[i]);
				writer.Write(_offsets[i].x);
				writer.Write(_offsets[i].y);
				writer.Write(_events[i]);
			}
		}

		public void ReadBytes(BinaryReader reader, ISpriteSheet sheet)
		{
			_sheet = sheet;
			Id = reader.ReadString();
			LoopMode = (LoopMode)reader.ReadInt32();
			LoopCycles = reader.ReadInt32();
			LoopStart = reader.ReadInt32();
			_nextId = reader.ReadString();
			Allocate(reader.ReadInt32());
			for (int i = 0; i < _frames.Length; i++)
			{
				int index = reader.ReadInt32();
				_frames[i] = index < 0 ? SpriteFrameReference.Null : new SpriteFrameReference(index, sheet);
				_lengths[i] = reader.ReadSingle();
				_offsets[i] = new Vector2(reader.ReadSingle(), reader.ReadSingle());
				_events[i] = reader.ReadInt32();
			}
		}
	}
}
