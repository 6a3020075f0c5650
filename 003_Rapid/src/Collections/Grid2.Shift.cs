namespace Rapid.Collections
{
	public partial class Grid2<T>
	{
		/// <summary>
		/// Moves the contents by amount columns (positive toward +x). Columns moved out are
		/// dropped; the columns left behind take DefaultValue.
		/// </summary>
		public void ShiftContentsX(int amount)
		{
			if (amount == 0)
				return;
			for (int y = 0; y < _height; y++)
			{
				if (amount > 0)
					for (int x = _widthNonInclusive; x >= 0; x--)
						Set(x, y, x - amount >= 0 ? Get(x - amount, y) : DefaultValue);
				else
					for (int x = 0; x < _width; x++)
						Set(x, y, x - amount < _width ? Get(x - amount, y) : DefaultValue);
			}
		}

		/// <summary>
		/// Moves the contents by amount rows (positive toward +y), as ShiftContentsX.
		/// </summary>
		public void ShiftContentsY(int amount)
		{
			if (amount == 0)
				return;
			for (int x = 0; x < _width; x++)
			{
				if (amount > 0)
					for (int y = _heightNonInclusive; y >= 0; y--)
						Set(x, y, y - amount >= 0 ? Get(x, y - amount) : DefaultValue);
				else
					for (int y = 0; y < _height; y++)
						Set(x, y, y - amount < _height ? Get(x, y - amount) : DefaultValue);
			}
		}

		/// <summary>
		/// Rotates the contents one column: Right moves every column toward +x and the last column
		/// comes round to x = 0; Left the other way.
		/// </summary>
		public void ShiftLoopContentsX(TurnDirection direction)
		{
			for (int y = 0; y < _height; y++)
			{
				if (direction == TurnDirection.Right)
				{
					T last = Get(_widthNonInclusive, y);
					for (int x = _widthNonInclusive; x > 0; x--)
						Set(x, y, Get(x - 1, y));
					Set(0, y, last);
				}
				else
				{
					T first = Get(0, y);
					for (int x = 0; x < _widthNonInclusive; x++)
						Set(x, y, Get(x + 1, y));
					Set(_widthNonInclusive, y, first);
				}
			}
		}

		/// <summary>
		/// Rotates the contents one row: Up moves every row toward +y and the last row comes round
		/// to y = 0; Down the other way.
		/// </summary>
		public void ShiftLoopContentsY(HeadDirection direction)
		{
			for (int x = 0; x < _width; x++)
			{
				if (direction == HeadDirection.Up)
				{
					T last = Get(x, _heightNonInclusive);
					for (int y = _heightNonInclusive; y > 0; y--)
						Set(x, y, Get(x, y - 1));
					Set(x, 0, last);
				}
				else
				{
					T first = Get(x, 0);
					for (int y = 0; y < _heightNonInclusive; y++)
						Set(x, y, Get(x, y + 1));
					Set(x, _heightNonInclusive, first);
				}
			}
		}
	}
}
