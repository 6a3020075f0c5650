namespace Rapid.Input
{
	/// <summary>
	/// The values of InputPointer.State. The state is an int, so a handler may also keep a value of
	/// its own in it; Start (with its other names Idle, Inactive and Up) means free or released.
	/// </summary>
	public static class ActionState
	{
		// Kept by InputManager
		public const int Start = 0;
		public const int Holding = 1;
		public const int Transform = 2;

		public const int Idle = Start;
		public const int Inactive = Start;
		public const int Up = Start;

		// Set by the handlers and controls that take a pointer
		public const int Pressed = 3;
		public const int Down = 4;
		public const int Dragging = 5;
		public const int Activated = 6;
		public const int Captured = 7;
		public const int Locked = 8;
		public const int Handled = 9;
		public const int Occupied = 10;
		public const int Active = 11;
		public const int Invalid = 12;
		public const int Closed = 13;
		public const int DownAssigned = 14;
		public const int CanMove = 15;
		public const int PreventDrag = 16;
		public const int Stationary = 17;
		public const int Unused2 = 18;
	}
}
