/*
 * Static sprite whose type id, size and tint live in serialized fields, so they can be restored
 * when the component wakes or is re-enabled. The protected Size field mirrors Size2 and feeds
 * _size when the FixedSize flag is set. Otherwise UpdateSize computes the size and copies it back
 * into the field. SetType and Clone keep spriteTypeID current, and ToXml writes it as the Sprite
 * attribute.
 */
using Rapid.Unity;
using UnityEngine;
using Rapid.Xml;

namespace Rapid.Sprites
{
	[AddComponentMenu("Rapid/Sprites/Sprite Edit")]
	public class SpriteEdit : Sprite
	{
		[HideInInspector, SerializeField]
		protected Vector2 Size					= Vector2.one;

		[HideInInspector, SerializeField]
		public string spriteTypeID				= "";



		[SerializeField, HideInInspector]
		protected Color32 _tint				= SpriteQuad.White();

		public override Color32 Tint
		{
			get { return _tint; }
			set
			{
				_tint = value;
				base.Tint = _tint;
			}
		}
		/// <summary>
		/// Stores the alpha locally and passes the value on to the base opacity.
		/// </summary>
		public override byte Opacity
		{
			get { return _tint.a; }
			set	
			{ 
				_tint.a = value;
				base.Opacity = value;
			}
		}

		public override Vector2 Size2
		{
			get { return Size; }
			set
			{
				Size = value;
				base.Size2 = value;
			}
		}



		protected override void Awake()
		{
			base.Awake();

			if ( ValidId( spriteTypeID))
				Initialize();

			// A fixed-size sprite takes its size from the serialized field before UpdateSize runs.
			if ( GetFlags( SpriteFlags.FixedSize))
				_size = Size;

			Tint = _tint;

			if ( _spriteType != null)
			{
				UpdateSize();
				UpdateQuad();
			}
		}

		private void OnEnable()
		{
			// A missing type, or a type without a sheet, is cleared and set up again: from the id
			// when it is valid, otherwise through TryInitialize.
			if ( _spriteType == null || _spriteType.Sheet == null)
			{
				_spriteType = null; // reset type to reinitialize sprite
				if ( ValidId( spriteTypeID))
					Initialize();
				else
					TryInitialize();
			}
		}

		public void Initialize()
		{
			SetType( spriteTypeID);
		}

		public override void SetType( SpriteType type)
		{
			if ( type != null)
				spriteTypeID = type.Id;

			base.SetType( type);
		}

		public override void UpdateSize()
		{
			if ( FixedSize) return; // don't overwrite
			
			// The computed size is copied into the serialized field so it persists.
			base.UpdateSize();
			Size = _size;
		}

		public override void EditorInitialize()
		{
			// The serialized size is restored into _size before base initialization uses it.
			_size = Size;
			base.EditorInitialize();
		}

		public override void Clone( ICloneable other)
		{
			base.Clone( other);

			// After the base copy, the type id is taken from the source; a plain Sprite source
			// supplies its type's Name.
			SpriteEdit typeOther = other as SpriteEdit;
			if ( typeOther != null)
			{
				spriteTypeID = typeOther.spriteTypeID;
				if ( typeOther.SpriteType != null)
					SetType( typeOther.SpriteType);
				else if ( ValidId( spriteTypeID))
						Initialize();
			}
			else
			{
				Sprite spriteOther = other as Sprite;
				if ( spriteOther != null && spriteOther.SpriteType != null)
				{
					spriteTypeID = spriteOther.SpriteType.Name;
					if ( ValidId( spriteTypeID))
						SetType( spriteOther.SpriteType);
				}
			}
		}

		public override XmlNode ToXml()
		{
			XmlNode node = base.ToXml();
			node.Name = "SpriteEdit"; // overwrite node name to deserialize properly 

			XmlAttribute att			= node.GetAttribute( "Sprite");
			att.Values.Clear();
			att.Add( spriteTypeID);

			return node;
		}

		public override void FromXml( XmlNode node)
		{
			base.FromXml( node);

			// Copies the size loaded by the base into the serialized field.
			Size = Size2;
		}
	}
}
