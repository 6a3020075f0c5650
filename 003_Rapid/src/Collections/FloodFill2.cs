using System;
using System.Collections.Generic;

namespace Rapid.Collections
{
	/// <summary>
	/// Scanline fill. The stack holds grid indices of seed cells. Filled cells are flagged in the
	/// fill grid, so CanFill turns false for them and no cell is filled twice.
	/// </summary>
	public sealed class FloodFill2<T>
	{
		/// <summary>
		/// Search value
		/// </summary>
		public T SearchValue { get { return _searchVal; } set { _searchVal = value; } }
		/// <summary>
		/// Evaluator
		/// </summary>
		public IEvaluator<T> Evaluator { get { return _evaluator; } set { _evaluator = value; } }
		/// <summary>
		/// Last point filled by Step()
		/// </summary>
		public Point2 Current { get { return _fillPoint; } }
		/// <summary>
		/// Minimum fill area
		/// </summary>
		public Point2 MinFillArea { get { return _min; } }
		/// <summary>
		/// Maximum fill area
		/// </summary>
		public Point2 MaxFillArea { get { return _max; } }
		/// <summary>
		/// Minimum filled bounds
		/// </summary>
		public Point2 MinFilledBound { get { return _minOut; } }
		/// <summary>
		/// Maximum filled bounds
		/// </summary>
		public Point2 MaxFilledBound { get { return _maxOut; } }
		/// <summary>
		/// Bitfield that indicated what tiles have been filled.
		/// </summary>
		public IGrid2<bool> FillGrid { get { return _fillGrid; } }

		IGrid2<T> _grid = null;
		IGrid2<bool> _fillGrid = null;
		Point2 _min = Point2.Zero;
		Point2 _max = Point2.MaxValue;
		StackList<int> _stack = null;

		T _searchVal = default(T);
		IEvaluator<T> _evaluator = null;

		Point2 _fillPoint = Point2.Zero;
		Point2 _minOut = Point2.Zero;
		Point2 _maxOut = Point2.Zero;
		bool _diagonals = false;

		internal bool _stepLine = false;
		internal int _x = 0;
		internal int _y = 0;
		internal bool _spanBottom = false;
		internal bool _spanTop = false;

		/// <summary>
		/// Construct
		/// </summary>
		public FloodFill2()
		{
			_stack = new StackList<int>(512);
			_fillGrid = null;
			_evaluator = new EvaluatorDefault<T>();
		}
		/// <summary>
		/// Construct
		/// </summary>
		public FloodFill2(Point2 size)
		{
			_stack = new StackList<int>(512);
			_fillGrid = Grid2.CreateGrid<bool>(size);
			_evaluator = new EvaluatorDefault<T>();
		}
		/// <summary>
		/// Construct
		/// </summary>
		public FloodFill2(Point2 size, IEvaluator<T> evaluator, int stackCapacity = 512)
		{
			_stack = new StackList<int>(stackCapacity);
			_fillGrid = Grid2.CreateGrid<bool>(size);
			_evaluator = evaluator;
		}
		/// <summary>
		/// Construct
		/// </summary>
		public FloodFill2(IGrid2<T> grid) : this(grid, new EvaluatorDefault<T>(), 512) { }
		/// <summary>
		/// Construct
		/// </summary>
		public FloodFill2(IGrid2<T> grid, IEvaluator<T> evaluator, int stackCapacity = 512)
		{
			_stack = new StackList<int>(stackCapacity);
			_evaluator = evaluator;
			SetGrid(grid);
		}
		/// <summary>
		/// Set grid
		/// Reset min/max
		/// </summary>
		public void SetGrid(IGrid2<T> grid)
		{
			_grid = grid;
			_min = Point2.Zero;
			_max = _grid.Size - Point2.One;
			_stack.Clear();

			// An existing fill grid is reused when it is not smaller than the new grid. It is
			// recreated only when needed.
			if(_fillGrid == null || _fillGrid.Size < _grid.Size)
			{
				_fillGrid = Grid2.CreateGrid<bool>(_grid.Size);
			}
		}
		/// <summary>
		/// Sets bounds of the fill area
		/// </summary>
		public void SetFillArea(Point2 min, Point2 max)
		{
			// Both corners are clamped to the grid, so the fill area never leaves it.
			_min = _grid.Clamp(min);
			_max = _grid.Clamp(max);
		}

		/// <summary>
		/// Fill the grid, does not require Begin() to be called.
		/// Returns the number of points that were filled.
		/// All filled points are added to the resultPoints buffer.
		/// </summary>
		public int Fill(Point2 p, bool diagonals, List<Point2> resultPoints)
		{
			if(!Initialize(p, diagonals))
				return 0;

			int tilesFilled = 0;

			while(Pop(ref p))
			{
				//first move to left
				int curX = p.x;
				// Walk left to the first cell that cannot be filled. The increment after the loop
				// steps back onto the leftmost fillable cell of this run.
				while(curX >= _min.x && CanFill(curX, p.y)) { curX--; }
				curX++;
				int startX = curX;

				//detect any regions on the edges of the screen
				bool spanTop = false;
				bool spanBottom = false;

				while(curX <= _max.x && CanFill(curX, p.y))
				{
					Point2 fp = new Point2(curX, p.y);
					_fillGrid.Set(fp, true);
					// Update filled bounds
					if(fp.x < _minOut.x) _minOut.x = fp.x;
					if(fp.y < _minOut.y) _minOut.y = fp.y;
					if(fp.x > _maxOut.x) _maxOut.x = fp.x;
					if(fp.y > _maxOut.y) _maxOut.y = fp.y;
					tilesFilled++;

					resultPoints.Add(fp);

					// Spread top
					if(p.y > _min.y)
					{
						bool canFill = CanFill(curX, p.y - 1);
						// Push only one seed per unbroken run of fillable cells in the row above.
						// A blocked cell resets the flag, so the next run gets its own seed. For
						// example, an above row of fill, fill, block, fill pushes two seeds.
						if(!spanTop && canFill)
						{
							Push(curX, p.y - 1);
							spanTop = true;
						}
						else if(spanTop && !canFill)
						{
							spanTop = false;
						}
					}
					// Spread bottom
					if(p.y < _max.y)
					{
						bool canFill = CanFill(curX, p.y + 1);
						// Same single seed per run for the row below.
						if(!spanBottom && canFill)
						{
							Push(curX, p.y + 1);
							spanBottom = true;
						}
						else if(spanBottom && !canFill)
						{
							spanBottom = false;
						}
					}

					curX++;
				} //End While

				// Seed the cells that touch the ends of the filled run only by a corner
				if(_diagonals && curX > startX)
				{
					if(p.y > _min.y)
					{
						if(startX > _min.x) TryPush(startX - 1, p.y - 1);
						if(curX <= _max.x) TryPush(curX, p.y - 1);
					}
					if(p.y < _max.y)
					{
						if(startX > _min.x) TryPush(startX - 1, p.y + 1);
						if(curX <= _max.x) TryPush(curX, p.y + 1);
					}
				}
			} //End While (Pop)

			return tilesFilled;
		}

		/// <summary>
		/// Initialize the grid filling.
		/// </summary>
		public bool Initialize(Point2 p)
		{
			return Initialize(p, _diagonals);
		}


		/// <summary>
		/// Initialize the grid filling.
		/// </summary>
		public bool Initialize(Point2 p, bool diagonals)
		{
			_diagonals = diagonals;

			// Seeds outside the grid are rejected, and the stack and flags are left untouched.
			if(!_grid.Contains(p))
				return false;

			// The filled bounds start at the seed and only grow as cells are filled.
			_minOut = p;
			_maxOut = p;

			_stepLine = false;
			// Fill flags are cleared only inside the current fill area. Set the area before
			// initializing, or flags outside it from an earlier fill stay set and block those
			// cells.
			EmptyStack();
			Push(p);

			return true;
		}
		/// <summary>
		/// Perform one step of filling.
		/// Returns true if next point is filled, false if end of grid filling is reached.
		/// </summary>
		public bool Step()
		{
			// Step is resumable. The current row continues from _x and _y before the next seed is
			// popped, so each call fills exactly one cell.
			if(_stepLine && StepLine())
				return true;

			while(Pop(ref _x, ref _y))
			{
				//first move to left
				while(_x >= _min.x && CanFill(_x, _y)) { _x--; }
				// Same left walk as in Fill, stepping back onto the first fillable cell.
				_x++;

				//detect any regions on the edges of the screen
				_spanBottom = _spanTop = false;

				_stepLine = StepLine();
				if(_stepLine)
					return true;
			} //End While (Pop)

			return false;
		}

		internal bool StepLine()
		{
			//travel right
			if(_x > _max.x || !CanFill(_x, _y))
				return false;

			_fillPoint.x = _x;
			_fillPoint.y = _y;
			_fillGrid.Set(_x, _y, true);
			// Update filled bounds
			if(_x < _minOut.x) _minOut.x = _x;
			else if(_x > _maxOut.x) _maxOut.x = _x;
			if(_y < _minOut.y) _minOut.y = _y;
			else if(_y > _maxOut.y) _maxOut.y = _y;
			// Spread top
			if(_y > _min.y)
			{
				bool canFill = CanFill(_x, _y - 1);
				if(!_spanBottom && canFill)
				{
					Push(_x, _y - 1);
					_spanBottom = true;
				}
				else if(!canFill)
				{
					_spanBottom = false;
					if(_diagonals && _x > 1 && _x > _min.x)
					{
						TryPush(_x - 1, _y - 1);
						if(_y < _max.y)
							TryPush(_x - 1, _y + 1);
					}
				}
			}
			// Spread bottom
			if(_y < _max.y)
			{
				bool canFill = CanFill(_x, _y + 1);
				if(!_spanTop && canFill)
				{
					Push(_x, _y + 1);
					_spanTop = true;
				}
				else if(!canFill)
				{
					_spanTop = false;
					if(_diagonals && _x < _max.x)
					{
						if(_y > _min.y)
							TryPush(_x + 1, _y - 1);
						TryPush(_x + 1, _y + 1);
					}
				}
			}

			// Advance so the next StepLine call continues along the same row to the right.
			_x++;
			return true;
		}

		/// <summary>
		/// Returns the closest fillable point to the outsidePoint passed in. This is useful for check only pathfinding.
		/// </summary>
		public Point2 ClosestInFillArea(Point2 outsidePoint, List<Point2> circleAreabuffer)
		{
			if(InsideFilledArea(outsidePoint))
				return outsidePoint;

			// Offsets are tried in buffer order and the first filled hit wins, so the buffer
			// should be ordered by distance. With no hit, the input point is returned unchanged
			// even though it is not filled.
			for(int i = 0; i < circleAreabuffer.Count; i++)
			{
				Point2 p = outsidePoint + circleAreabuffer[i];
				if(InsideFilledArea(p))
					return p;
			}

			return outsidePoint;
		}

		public bool InsideFilledArea(Point2 p)
		{
			// The rectangle test runs first, so the fill grid is read only inside the filled
			// bounds.
			return p.InsideRect(_minOut, _maxOut) && _fillGrid[p];
		}

		internal void EmptyStack()
		{
			_fillGrid.Fill(false, _min, _max);
			_stack.Clear();
		}

		internal bool Pop(ref Point2 p)
		{
			if(_stack.Count <= 0)
				return false;

			int i = _stack.Pop();
			_grid.FromIndex(i, out p);
			return true;
		}

		internal bool Pop(ref int x, ref int y)
		{
			if(_stack.Count <= 0)
				return false;

			int i = _stack.Pop();
			_grid.FromIndex(i, out x, out y);
			return true;
		}

		internal void Push(Point2 p)
		{
			_stack.Push(_grid.ToIndex(p));
		}

		internal void Push(int x, int y)
		{
			_stack.Push(_grid.ToIndex(x, y));
		}

		internal void TryPush(int x, int y)
		{
			if(CanFill(x, y))
				_stack.Push(_grid.ToIndex(x, y));
		}

		internal bool CanFill(Point2 p)
		{
			// The visited flag is checked first, so the evaluator is never called for a cell that
			// is already filled.
			return !_fillGrid.Get(p) && _evaluator.Evaluate(_grid.Get(p));
		}

		internal bool CanFill(int x, int y)
		{
			return !_fillGrid.Get(x, y) && _evaluator.Evaluate(_grid.Get(x, y));
		}

		public bool CanFill(T val)
		{
			return _evaluator.Evaluate(val);
		}
	}
}
