/*
 * Sprite instance without a mesh of its own, drawn by a shared SpriteMultiRenderer. Changes to
 * frame, visibility, quad or winding only set the renderer's Rebuild flag, and tint or opacity
 * changes set RefreshColors, leaving the actual work to the renderer. SetParent links the instance
 * to its renderer and has to run before any of these setters, because they all use the renderer
 * reference.
 */
using Rapid.Unity;
using UnityEngine;
using Rapid.Xml;

namespace Rapid.Sprites
{
	[AddComponentMenu("Rapid/Sprites/Sprite Multi Instance")]
	public class SpriteMultiInstance : SpriteBase
	{
		[SerializeField]
		protected bool visible							= false;

		protected SpriteFrameReference _frame;

		protected Color32 color							= Color.white;

		SpriteMultiRenderer _multiRenderer				= null;

		public override Mesh Mesh
		{
			get { return null; }
		}

		public override SpriteFrameReference Frame
		{
			get { return _frame; }
			set
			{
				// An unchanged frame does not trigger a rebuild.
				if ( _frame == value)
					return;

				_frame = value;
				_multiRenderer.Rebuild					= true;
			}
		}

		public override Color32 Tint
		{
			get { return color; }
			set
			{
				color											= value;
				_multiRenderer.RefreshColors					= true;
			}
		}
		public override byte Opacity
		{
			get { return color.a; }
			set	
			{ 
				color.a											= value;
				_multiRenderer.RefreshColors					= true;
			}
		}

		public override bool IsVisible
		{
			get	{ return _multiRenderer.IsVisible; }
		}

		public override bool RenderEnabled
		{
			get { return visible; }
			set
			{
				if ( value == visible)
					return;

				visible											= value;
				_multiRenderer.Rebuild							= true;
			}
		}

		public override bool TryInitialize()
		{
			// Reports success only after SetParent has assigned a renderer.
			return _multiRenderer != null;
		}

		public override void EditorInitialize()
		{
			TryInitialize();
		}

		public override void UpdateQuad()
		{
			_multiRenderer.Rebuild = true;
		}

		public override void UpdateWinding()
		{
			_multiRenderer.Rebuild = true;
		}

		public void SetParent( SpriteMultiRenderer parent)
		{
			// With AutoParent the instance becomes a child placed at the renderer's origin;
			// otherwise it only moves to the renderer's world position.
			if ( parent.AutoParent)
			{
				transform.parent = parent.transform;
				transform.localPosition = Vector3.zero;
			}
			else
			{
				transform.position = parent.transform.position;
			}

			_multiRenderer = parent;

			// Each new parent resets the tint to its default color without setting RefreshColors.
			color = parent.defaultColor;
		}

		public void AssignSize( Vector2 size)
		{
			// Writes the size without flagging a rebuild.
			_size = size;
		}
	}
}
