/*
 * Writes Unity value types and assets to a BinaryWriter and reads them back. Each reader consumes
 * fields in exactly the order its writer produced them, with no tags or version marker in the
 * stream. Composite values reuse the smaller writers: Aabb2 is two Vector2s, and a Material writes
 * its colour and vectors through the value writers and its main texture as a reference through the
 * current ResourceDatabase. Textures are stored with all their pixels and meshes with every array
 * and its count. 3D textures, cubemaps and fonts keep only their names, and audio clips keep only
 * their shape.
 */
using System.IO;
using Rapid.Collections;
using UnityEngine;

namespace Rapid.Unity
{
	/// <summary>
	/// Binary reading and writing of Unity values and resources. Each Read mirrors its Write.
	/// </summary>
	public static class UnityBinarySerialization
	{
		#region Values

		/// <summary>
		/// Floats go out as 4-byte singles in x, y order. The reader relies on C# evaluating
		/// constructor arguments left to right to take them back in that same order.
		/// </summary>
		public static void Write(this BinaryWriter writer, Vector2 v) { writer.Write(v.x); writer.Write(v.y); }
		public static Vector2 ReadVector2(this BinaryReader reader) { return new Vector2(reader.ReadSingle(), reader.ReadSingle()); }

		public static void Write(this BinaryWriter writer, Vector3 v) { writer.Write(v.x); writer.Write(v.y); writer.Write(v.z); }
		public static Vector3 ReadVector3(this BinaryReader reader) { return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()); }

		/// <summary>
		/// Components go out in x, y, z, w order, which matches the Quaternion constructor's
		/// parameter order on read.
		/// </summary>
		public static void Write(this BinaryWriter writer, Quaternion q) { writer.Write(q.x); writer.Write(q.y); writer.Write(q.z); writer.Write(q.w); }
		public static Quaternion ReadQuaternion(this BinaryReader reader) { return new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()); }

		public static void Write(this BinaryWriter writer, Color c) { writer.Write(c.r); writer.Write(c.g); writer.Write(c.b); writer.Write(c.a); }
		public static Color ReadColor(this BinaryReader reader) { return new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()); }

		/// <summary>
		/// Stored as x, y, width, height: a Rect at 1,2 with size 3,4 writes 1, 2, 3, 4, not its
		/// max corner.
		/// </summary>
		public static void Write(this BinaryWriter writer, Rect r) { writer.Write(r.x); writer.Write(r.y); writer.Write(r.width); writer.Write(r.height); }
		public static Rect ReadRect(this BinaryReader reader) { return new Rect(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()); }

		/// <summary>
		/// Resolves to the Vector2 writer above, giving 16 bytes: min, then max.
		/// </summary>
		public static void Write(this BinaryWriter writer, Aabb2 b) { writer.Write(b.Min); writer.Write(b.Max); }
		public static Aabb2 ReadAabb2(this BinaryReader reader) { return new Aabb2(reader.ReadVector2(), reader.ReadVector2()); }

		/// <summary>
		/// Two floats followed by a one-byte bool, 9 bytes in all.
		/// </summary>
		public static void Write(this BinaryWriter writer, JointMotor m) { writer.Write(m.targetVelocity); writer.Write(m.force); writer.Write(m.freeSpin); }
		public static JointMotor ReadJointMotor(this BinaryReader reader)
		{
			JointMotor m = new JointMotor();
			m.targetVelocity = reader.ReadSingle();
			m.force = reader.ReadSingle();
			m.freeSpin = reader.ReadBoolean();
			return m;
		}

		public static void Write(this BinaryWriter writer, JointLimits l) { writer.Write(l.min); writer.Write(l.max); writer.Write(l.minBounce); writer.Write(l.maxBounce); }
		public static JointLimits ReadJointLimits(this BinaryReader reader)
		{
			JointLimits l = new JointLimits();
			l.min = reader.ReadSingle();
			l.max = reader.ReadSingle();
			l.minBounce = reader.ReadSingle();
			l.maxBounce = reader.ReadSingle();
			return l;
		}

		public static void Write(this BinaryWriter writer, JointSpring s) { writer.Write(s.spring); writer.Write(s.damper); writer.Write(s.targetPosition); }
		public static JointSpring ReadJointSpring(this BinaryReader reader)
		{
			JointSpring s = new JointSpring();
			s.spring = reader.ReadSingle();
			s.damper = reader.ReadSingle();
			s.targetPosition = reader.ReadSingle();
			return s;
		}

		#endregion

		#region Resources

		/// <summary>
		/// The id a resource is filed under: an engine object's name or an IResource's Id; null for
		/// anything else.
		/// </summary>
		public static string GetObjectId(object obj)
		{
			// Engine objects are tested first using the engine's null comparison. A destroyed
			// object therefore falls through to the IResource test and, unless it implements that
			// interface, yields null.
			Object o = obj as Object;
			if (o != null) return o.name;
			IResource r = obj as IResource;
			return r != null ? r.Id : null;
		}

		/// <summary>
		/// Name, size, format and the pixels (RGBA bytes, rows from the bottom).
		/// </summary>
		public static void WriteTexture2D(BinaryWriter writer, Texture2D texture)
		{
			writer.Write(texture.name);
			writer.Write(texture.width);
			writer.Write(texture.height);
			writer.Write((int)texture.format);
			// GetPixels32 needs a readable texture. Each pixel becomes four bytes, so a 4 by 2
			// texture writes 32 bytes after the header.
			Color32[] pixels = texture.GetPixels32();
			for (int i = 0; i < pixels.Length; i++)
			{
				writer.Write(pixels[i].r);
				writer.Write(pixels[i].g);
				writer.Write(pixels[i].b);
				writer.Write(pixels[i].a);
			}
		}

		public static Texture2D ReadTexture2D(BinaryReader reader)
		{
			string name = reader.ReadString();
			int width = reader.ReadInt32();
			int height = reader.ReadInt32();
			TextureFormat format = (TextureFormat)reader.ReadInt32();
			// The pixel count comes from the stored width and height, so those values decide how
			// many bytes are consumed before the next field.
			Color32[] pixels = new Color32[width * height];
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = new Color32(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
			// Mipmaps are off, and Apply uploads the pixels set just before it.
			Texture2D texture = new Texture2D(width, height, format, false);
			texture.name = name;
			texture.SetPixels32(pixels);
			texture.Apply();
			return texture;
		}

		/// <summary>
		/// 3D textures and cubemaps are filed by name only.
		/// </summary>
		public static void WriteTexture3D(BinaryWriter writer, Texture3D texture)
		{
			writer.Write(texture.name);
		}

		public static Texture3D ReadTexture3D(BinaryReader reader)
		{
			// Only the name comes back; the stream holds no size or data for it.
			Texture3D texture = new Texture3D();
			texture.name = reader.ReadString();
			return texture;
		}

		public static void Write(this BinaryWriter writer, Cubemap cubemap)
		{
			writer.Write(cubemap.name);
		}

		public static Cubemap ReadCubemap(BinaryReader reader)
		{
			Cubemap cubemap = new Cubemap();
			cubemap.name = reader.ReadString();
			return cubemap;
		}

		/// <summary>
		/// A font is filed by name.
		/// </summary>
		public static void Write(this BinaryWriter writer, Font font)
		{
			writer.Write(font.name);
		}

		/// <summary>
		/// Name, shader name, colour, main texture offset and scale, and the main texture as a
		/// reference of the current ResourceDatabase.
		/// </summary>
		public static void WriteMaterial(BinaryWriter writer, Material material)
		{
			writer.Write(material.name);
			// An empty string stands for no shader, which keeps the field present so the reader
			// stays in step.
			writer.Write(material.shader != null ? material.shader.name : "");
			writer.Write(material.color);
			writer.Write(material.mainTextureOffset);
			writer.Write(material.mainTextureScale);
			// The texture goes out as a reference, so reading it back needs a current
			// ResourceDatabase that can resolve it.
			ResourceDatabase.Current.WriteReferenceBytes(writer, material.mainTexture);
		}

		public static Material ReadMaterial(BinaryReader reader)
		{
			string name = reader.ReadString();
			// The shader is found by its stored name before the material exists, because the
			// constructor takes it.
			Material material = new Material(Shader.Find(reader.ReadString()));
			material.name = name;
			material.color = reader.ReadColor();
			material.mainTextureOffset = reader.ReadVector2();
			material.mainTextureScale = reader.ReadVector2();
			// FindBestSimilar lets the reference resolve to the first resource with that id in any
			// collection. A result that is not a Texture becomes null through as.
			material.mainTexture = ResourceDatabase.Current.ReadReference(reader, ResourceRequestResult.FindBestSimilar) as Texture;
			return material;
		}

		/// <summary>
		/// Name, then vertices, normals, uvs, colours and triangles, each with its count.
		/// </summary>
		public static void WriteMesh(BinaryWriter writer, Mesh mesh)
		{
			writer.Write(mesh.name);
			Vector3[] vertices = mesh.vertices;
			// Each array is preceded by its Int32 length, so an empty array costs four bytes and
			// the reader can size its arrays before filling them.
			writer.Write(vertices.Length);
			for (int i = 0; i < vertices.Length; i++) writer.Write(vertices[i]);
			Vector3[] normals = mesh.normals;
			writer.Write(normals.Length);
			for (int i = 0; i < normals.Length; i++) writer.Write(normals[i]);
			Vector2[] uv = mesh.uv;
			writer.Write(uv.Length);
			for (int i = 0; i < uv.Length; i++) writer.Write(uv[i]);
			Color32[] colors = mesh.colors32;
			writer.Write(colors.Length);
			// Colours use the same four-byte RGBA layout as texture pixels.
			for (int i = 0; i < colors.Length; i++) { writer.Write(colors[i].r); writer.Write(colors[i].g); writer.Write(colors[i].b); writer.Write(colors[i].a); }
			int[] triangles = mesh.triangles;
			writer.Write(triangles.Length);
			for (int i = 0; i < triangles.Length; i++) writer.Write(triangles[i]);
		}

		public static Mesh ReadMesh(BinaryReader reader)
		{
			Mesh mesh = new Mesh();
			mesh.name = reader.ReadString();
			Vector3[] vertices = new Vector3[reader.ReadInt32()];
			for (int i = 0; i < vertices.Length; i++) vertices[i] = reader.ReadVector3();
			Vector3[] normals = new Vector3[reader.ReadInt32()];
			for (int i = 0; i < normals.Length; i++) normals[i] = reader.ReadVector3();
			Vector2[] uv = new Vector2[reader.ReadInt32()];
			for (int i = 0; i < uv.Length; i++) uv[i] = reader.ReadVector2();
			Color32[] colors = new Color32[reader.ReadInt32()];
			for (int i = 0; i < colors.Length; i++) colors[i] = new Color32(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
			int[] triangles = new int[reader.ReadInt32()];
			for (int i = 0; i < triangles.Length; i++) triangles[i] = reader.ReadInt32();
			// Vertices are assigned before triangles because the engine checks triangle indices
			// against the vertex count already set.
			mesh.vertices = vertices;
			mesh.normals = normals;
			mesh.uv = uv;
			mesh.colors32 = colors;
			mesh.triangles = triangles;
			// Bounds are rebuilt from the newly assigned vertices.
			mesh.RecalculateBounds();
			return mesh;
		}

		/// <summary>
		/// Name, sample count, channels and frequency.
		/// </summary>
		public static void WriteAudioClip(BinaryWriter writer, AudioClip clip)
		{
			writer.Write(clip.name);
			// Only the clip's shape is written, never its sample data.
			writer.Write(clip.samples);
			writer.Write(clip.channels);
			writer.Write(clip.frequency);
		}

		public static AudioClip ReadAudioClip(BinaryReader reader, bool stream, AudioClip.PCMReaderCallback pcmReader, AudioClip.PCMSetPositionCallback pcmSetPosition, out bool hadErrors)
		{
			string name = reader.ReadString();
			int samples = reader.ReadInt32();
			int channels = reader.ReadInt32();
			int frequency = reader.ReadInt32();
			// Nothing here reports an error. The samples must come from pcmReader and
			// pcmSetPosition.
			hadErrors = false;
			return AudioClip.Create(name, samples, channels, frequency, false, stream, pcmReader, pcmSetPosition);
		}

		#endregion
	}
}
