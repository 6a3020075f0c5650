using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Rapid.IO;
using Rapid.Unity;
using Rapid.Xml;

namespace Rapid.Sprites
{
	/// <summary>
	/// Asset of one sprite atlas: the texture, its materials and the sheet definition (XML
	/// &lt;SpriteSheet&gt; or &lt;TileData&gt;/&lt;TileSheet&gt;, or SpriteSheet bytes). The definition is
	/// parsed on the first Load; later loads only hand the texture back to the materials.
	/// </summary>
	[Serializable]
	public class SpriteAtlasAsset : ScriptableObject, IBinarySerializable
	{
		[SerializeField] public TextAsset DefinitionFile;
		[SerializeField] public Texture2D MainTexture;
		[SerializeField] public Material[] Materials;
		[SerializeField] public bool AutoLoad = true;

		[NonSerialized] byte[] _definition;
		[NonSerialized] SpriteSheetBase _sheet;
		[NonSerialized] bool _isLoaded;

		public string Id { get { return name; } }
		public string Name { get { return name; } }
		public bool IsLoaded { get { return _isLoaded; } }

		public Material GetMaterial(int index)
		{
			return Materials != null && index >= 0 && index < Materials.Length ? Materials[index] : null;
		}

		public Material FindMaterial(string materialName)
		{
			if (Materials == null) return null;
			for (int i = 0; i < Materials.Length; i++)
				if (Materials[i] != null && Materials[i].name == materialName) return Materials[i];
			return null;
		}

		/// <summary>
		/// Registers the atlas and its sheet in the database and marks it loaded. Returns 1 for a
		/// sprite sheet and 2 for a tile sheet (SpriteDatabase.TryLoadAtlasesLogged tells them apart
		/// by it).
		/// </summary>
		public int Load(SpriteDatabase db)
		{
			if (_sheet == null) _sheet = ReadDefinition(db);

			if (!db.SpriteAtlases.Contains(this)) db.SpriteAtlases.Add(this);

			SpriteTileSheet tiles = _sheet as SpriteTileSheet;
			if (tiles != null)
			{
				if (!db.TileMaps.Contains(tiles)) db.TileMaps.Add(tiles);
			}
			else if (!db.Sheets.Contains((SpriteSheet)_sheet)) db.Sheets.Add((SpriteSheet)_sheet);

			if (Materials != null)
				for (int i = 0; i < Materials.Length; i++)
					if (Materials[i] != null) Materials[i].mainTexture = MainTexture;

			_isLoaded = true;
			return tiles != null ? 2 : 1;
		}

		SpriteSheetBase ReadDefinition(SpriteDatabase db)
		{
			byte[] data = DefinitionFile != null ? DefinitionFile.bytes : _definition;
			if (data == null || data.Length == 0) throw new Exception("Sprite atlas \"" + name + "\" has no definition.");

			if (!IsXml(data))
			{
				SpriteSheet sheet = new SpriteSheet(name, this);
				sheet.ReadBytes(data);
				return sheet;
			}

			string text;
			using (var reader = new StreamReader(new MemoryStream(data), true)) text = reader.ReadToEnd();
			XmlNode root = new XmlCollection(text).Root;
			if (StringTools.EqualsAnyCase(root.Name, "TileData") || StringTools.EqualsAnyCase(root.Name, "TileSheet"))
				return db.LoadSpriteTileMapXml(root, this);
			return db.LoadSpriteSheetXml(root, this);
		}

		/// <summary>
		/// XML when the first character after any byte order mark and white space is '&lt;'.
		/// </summary>
		static bool IsXml(byte[] data)
		{
			int i = 0;
			if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF) i = 3;
			else if (data.Length >= 2 && ((data[0] == 0xFF && data[1] == 0xFE) || (data[0] == 0xFE && data[1] == 0xFF))) i = 2;
			for (; i < data.Length; i++)
			{
				if (data[i] == 0 || char.IsWhiteSpace((char)data[i])) continue;
				return data[i] == (byte)'<';
			}
			return false;
		}

		/// <summary>
		/// Takes the texture off the materials; the sheet stays parsed.
		/// </summary>
		public void ClearMatTextures()
		{
			if (Materials == null) return;
			for (int i = 0; i < Materials.Length; i++)
				if (Materials[i] != null) Materials[i].mainTexture = null;
		}

		/// <summary>
		/// Unloaded atlases are skipped by SpriteDatabase.FindSprite until loaded again.
		/// </summary>
		public void UnloadTextures()
		{
			ClearMatTextures();
			if (MainTexture != null) Resources.UnloadAsset(MainTexture);
			_isLoaded = false;
		}

		/// <summary>
		/// Layout: name, AutoLoad, definition (Int32 length, -1 for none, then bytes), texture flag
		/// with wrap and filter mode bytes and the PNG (Int32 length then bytes), then the materials
		/// as resource references.
		/// </summary>
		public void WriteBytes(BinaryWriter writer)
		{
			writer.Write(name);
			writer.Write(AutoLoad);

			byte[] data = DefinitionFile != null ? DefinitionFile.bytes : _definition;
			writer.Write(data != null ? data.Length : -1);
			if (data != null) writer.Write(data);

			writer.Write(MainTexture != null);
			if (MainTexture != null)
			{
				writer.Write((byte)MainTexture.wrapMode);
				writer.Write((byte)MainTexture.filterMode);
				byte[] png = MainTexture.EncodeToPNG();
				writer.Write(png.Length);
				writer.Write(png);
			}

			ResourceDatabase.Current.WriteReferencesBytes(writer, Materials);
		}

		public void ReadBytes(BinaryReader reader)
		{
			name = reader.ReadString();
			AutoLoad = reader.ReadBoolean();

			int length = reader.ReadInt32();
			_definition = length >= 0 ? reader.ReadBytes(length) : null;
			DefinitionFile = null;
			_sheet = null;
			_isLoaded = false;

			if (reader.ReadBoolean())
			{
				var texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
				texture.wrapMode = (TextureWrapMode)reader.ReadByte();
				texture.filterMode = (FilterMode)reader.ReadByte();
				texture.LoadImage(reader.ReadBytes(reader.ReadInt32()));
				texture.name = name;
				MainTexture = texture;
			}

			var materials = new List<Material>();
			ResourceDatabase.Current.ReadReferences(reader, materials, ResourcePackage.MaterialCollectionIndex);
			Materials = materials.ToArray();
		}
	}
}
