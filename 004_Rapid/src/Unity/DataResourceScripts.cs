using System;
using System.IO;

using Rapid.IO;

namespace Rapid.Unity
{
	/// <summary>
	/// A text resource for the game.
	/// </summary>
	[Serializable]
	public class TextResource : Collections.IResource, IBinarySerializable
	{
		/// <summary>
		/// Returns the identifier of this resource.
		/// </summary>
		public string Id {get; set;}

		/// <summary>
		/// The actual text wrapped by this class.
		/// </summary>
		public string Text;

		/// <summary>
		/// Initializes a new instance of the <see cref="Rapid.Unity.TextResource"/> class.
		/// </summary>
		public TextResource()
		{
			Id = "unnamed";
			Text = null;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Rapid.Unity.TextResource"/> class.
		/// </summary>
		/// <param name="id">The string identifier of this resource.</param>
		/// <param name="text">The actual textual data managed by this resource.</param>
		public TextResource(string id, string text)
		{
			Id = id;
			Text = text;
		}
		
		/// <summary>
		/// Reads the bytes from the reader.
		/// </summary>
		/// <param name="reader">Reader.</param>
		public void ReadBytes(System.IO.BinaryReader reader)
		{
			// Must mirror WriteBytes; each string carries its own length prefix, so no separate
			// count is stored.
			Id = reader.ReadString();
			Text = reader.ReadString();
		}
		
		/// <summary>
		/// Writes the bytes to the specified BinaryWriter writer.
		/// </summary>
		/// <param name="writer">Writer.</param>
		public void WriteBytes(System.IO.BinaryWriter writer)
		{
			writer.Write(Id);
			writer.Write(Text ?? string.Empty);
		}
	}

	/// <summary>
	/// A resource that contains binary content.
	/// </summary>
	[Serializable]
	public class BinaryResource : Collections.IResource
	{
		/// <summary>
		/// Returns the identifier of this resource.
		/// </summary>
		public string Id {get; set;}

		/// <summary>
		/// The actual raw binary data stored by this resource.
		/// </summary>
		public byte[] Bytes;

		/// <summary>
		/// Initializes a new instance of the <see cref="Rapid.Unity.BinaryResource"/> class.
		/// </summary>
		public BinaryResource()
		{
			Id = "unnamed";
			Bytes = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Rapid.Unity.BinaryResource"/> class.
		/// </summary>
		/// <param name="id">Idientifier.</param>
		/// <param name="bytes">The binary content for this resource.</param>
		public BinaryResource(string id, byte[] bytes)
		{
			Id = id;
			Bytes = bytes;
		}
		
		/// <summary>
		/// Reads the bytes from the reader.
		/// </summary>
		/// <param name="reader">Reader.</param>
		public void ReadBytes(BinaryReader reader)
		{
			Id = reader.ReadString();

			// Read in the order WriteBytes writes: identifier, count, data. If the stream ends
			// early, BinaryReader.ReadBytes returns a shorter array instead of throwing.
			int byteCount = reader.ReadInt32();
			Bytes = reader.ReadBytes(byteCount);
		}
		
		/// <summary>
		/// Writes the bytes to the specified BinaryWriter writer.
		/// </summary>
		/// <param name="writer">Writer.</param>
		public void WriteBytes(BinaryWriter writer)
		{
			// Bytes must be non-null here, since its Length is read.
			writer.Write(Id);
			// The count is written as a 4-byte Int32 to match ReadInt32. For Id "a" and three
			// bytes the record is 9 bytes: 1 length prefix, 1 character, 4 for the count, 3 of
			// data.
			writer.Write(Bytes.Length);
			writer.Write(Bytes);
		}
	}
}
