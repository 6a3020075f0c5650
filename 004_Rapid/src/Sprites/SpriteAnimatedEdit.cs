/*
 * Animated sprite that keeps its sprite type id and tint in serialized fields, so they can be
 * reapplied whenever the component wakes. Awake sets the type from the stored id and refreshes
 * tint, size and quad. Start then plays the PlayOnAwake animation, and OnEnable initializes late
 * if no type is set yet. Both SetType overrides record the id, and the XML methods write that id
 * into the Sprite attribute and store the autoplay index.
 */
using Rapid.Unity;
using UnityEngine;
using Rapid.Xml;

namespace Rapid.Sprites
{
	[AddComponentMenu("Rapid/Sprites/Sprite Animated Edit")]
	public class SpriteAnimatedEdit : SpriteAnimated
	{
		[HideInInspector, SerializeField]
		public string SpriteTypeId				= "";

		[HideInInspector, SerializeField]
		protected Color32 _tint				= Color.white;

		public override Color32 Tint
		{
			get { return _tint; }
			// The tint is kept locally and then pushed to the base, so the serialized value and
			// the rendered one agree.
			set
			{
				_tint = value;
				base.Tint = _tint;
			}
		}

		public override byte Opacity
		{
			get { return _tint.a; }
			// Goes through the Tint setter so the changed alpha reaches the base sprite.
			set	
			{ 
				_tint.a = value;
				Tint = _tint;
			}
		}

		[SerializeField, HideInInspector]
		protected int _autoPlay = -1;

		public int PlayOnAwake
		{
			get { return _autoPlay; }
			set { _autoPlay = value; }
		}

		protected override void Awake()
		{
			base.Awake();

			if ( ValidId( SpriteTypeId))
				Initialize();

			Tint = _tint;

			if ( _spriteType != null)
			{
				UpdateSize();
				UpdateQuad();
			}
		}

		private void Start()
		{
			// Runs after Awake, so the type set from SpriteTypeId is already available; a negative
			// index means no autoplay.
			if ( _autoPlay >= 0 && _spriteType != null)
				PlayAnim( _autoPlay);
		}

		private void OnEnable()
		{
			if ( _spriteType == null)
				TryInitialize();
		}

		public override bool TryInitialize()
		{
			// Initializes from the stored id through the string SetType overload, which also
			// writes the same value back into SpriteTypeId.
			return SetType( SpriteTypeId);
		}

		public void Initialize()
		{
			// Calls the base string overload directly, since SpriteTypeId already holds the id.
			if ( ValidId( SpriteTypeId))
				base.SetType( SpriteTypeId);
		}

		public override bool SetType( string type)
		{
			SpriteTypeId = type;
			return base.SetType( type);
		}

		public override void SetType( SpriteType type)
		{
			if ( type != null)
				SpriteTypeId = type.Id;

			base.SetType( type);
		}

		public override void Clone( ICloneable other)
		{
			SpriteAnimatedEdit typeOther = other as SpriteAnimatedEdit;
			if ( typeOther != null)
			{
				// Copies only the type, not playback state. A plain Sprite source supplies its
				// type's Name as the id.
				SpriteTypeId = typeOther.SpriteTypeId;
				if ( typeOther.SpriteType != null)
					SetType( typeOther.SpriteType);
				else
					Initialize();
			}
			else
			{
				Sprite spriteOther = other as Sprite;
				if ( spriteOther != null && spriteOther.SpriteType != null)
				{
					SpriteTypeId = spriteOther.SpriteType.Name;
					SetType( spriteOther.SpriteType);
				}
			}
		}

		public override void OnCloned()
		{
		}

		public override XmlNode ToXml()
		{
			XmlNode node = base.ToXml();
			node.Name = "SpriteAnimatedEdit"; // overwrite node name to deserialize properly 

			XmlAttribute att			= node.GetAttribute( "Sprite");
			att.Values.Clear();
			att.Add( SpriteTypeId);

			// Saved as PlayOnAwake and read back from PlayOnAwake in FromXml.
			node.CreateAttribute( "PlayOnAwake", _autoPlay);

			return node;
		}

		public override void FromXml( XmlNode node)
		{
			base.FromXml( node);

			// Reads PlayOnAwake, falling back to the AutoPlay attribute and then to -1.
			_autoPlay = node.TryGetAttributeInt( "PlayOnAwake", node.TryGetAttributeInt( "AutoPlay", -1));
		}
	}
}
