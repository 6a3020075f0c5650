using UnityEngine;

namespace Rapid.Input
{
	/// <summary>
	/// One mouse or touch pointer kept by InputManager. State holds an ActionState value; the
	/// pointer counts as released while its state is Start.
	/// </summary>
	public class InputPointer
	{
		private Vector2 _screenPosition;
		private Vector2 _lastScreenPosition;

		public int State { get; set; }
		/// <summary>
		/// The touch's finger id, -1 for the mouse or an unused pointer.
		/// </summary>
		public int FingerIndex { get; set; }
		public object AssignedObject { get; set; }
		public Touch Touch { get; set; }

		public bool IsReleased { get { return State == ActionState.Start; } }
		public bool IsFree { get { return IsReleased; } }

		/// <summary>
		/// Setting it keeps the previous position for ScreenDelta.
		/// </summary>
		public Vector2 ScreenPosition
		{
			get { return _screenPosition; }
			set
			{
				_lastScreenPosition = _screenPosition;
				_screenPosition = value;
			}
		}

		public Vector2 ScreenDelta { get { return _screenPosition - _lastScreenPosition; } }

		public InputPointer()
		{
			State = ActionState.Start;
			FingerIndex = -1;
		}

		public void Assign(Vector2 screenPosition)
		{
			FingerIndex = -1;
			_screenPosition = _lastScreenPosition = screenPosition;
		}

		public void AssignTouch(ref Touch touch)
		{
			Touch = touch;
			FingerIndex = touch.fingerId;
			_screenPosition = _lastScreenPosition = touch.position;
		}

		/// <summary>
		/// Detaches the pointer from the object it was given to; state and finger stay.
		/// </summary>
		public void Reset()
		{
			AssignedObject = null;
		}

		public void ResetDelta()
		{
			_lastScreenPosition = _screenPosition;
		}
	}
}
