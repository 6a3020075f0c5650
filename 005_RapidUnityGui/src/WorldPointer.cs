/*
 * Value type pairing an InputPointer with the camera that turns its screen position into a world
 * position. Each Update stores the previous world position, so Delta is the movement since then.
 * Release also unassigns and resets the InputPointer, while Reset and ResetDelta change only this
 * struct's fields.
 */
using UnityEngine;

using Rapid.Input;
using Rapid.Xml;

namespace Rapid.Unity.Gui
{
	public struct WorldPointer
	{
		public InputPointer Pointer;
		public Camera Camera;
		public Vector2 WorldPosition;
		
		private Vector2 _lastPosition;
		
		public Vector2 Delta { get { return WorldPosition - _lastPosition; } }
		
		public bool IsAssigned { get { return Pointer != null; } }
		public bool IsActive { get { return Pointer != null && Pointer.State != (byte)ActionState.Inactive; } }
		public bool IsDragging { get { return Pointer != null && Pointer.State == (byte)ActionState.Dragging; } }
		
		public WorldPointer(InputPointer p, Camera camera, Vector2 w)
		{
			Pointer = p;
			Camera = camera;
			_lastPosition = WorldPosition = w;
		}
		
		public WorldPointer(InputPointer p, Camera camera)
		{
			Pointer = p;
			Camera = camera;
			// Without a camera the position starts at zero; both constructors start with zero
			// Delta.
			Vector2 w = camera != null ? (Vector2)camera.ScreenToWorldPoint(p.ScreenPosition) : Vector2.zero;
			_lastPosition = WorldPosition = w;
		}
		
		public void SetState(int state)
		{
			if(Pointer != null)
			{
				Pointer.State = state;
			}
		}
		
		public void Update()
		{
			// Without a camera or pointer, position and Delta stay as they were.
			if(Camera == null || Pointer == null) return;
			
			_lastPosition = WorldPosition;
			WorldPosition = Camera.ScreenToWorldPoint(Pointer.ScreenPosition);
		}
		
		public void Release()
		{
			if(Pointer != null)
			{
				Pointer.AssignedObject = null;
				Pointer.Reset();
			}
			_lastPosition = WorldPosition;
			Pointer = null;
		}
		
		public void Reset()
		{
			_lastPosition = WorldPosition;
			Pointer = null;
		}
		
		public void ResetDelta()
		{
			_lastPosition = WorldPosition;
		}
	}
}
