/*
 * Walks the grid cells of a line one step at a time like LineStepper2, but keeps the lengths and
 * the error in fint values and takes fint or FVector2 endpoints. InitializeLine stores the major
 * length in _absolutDirection.x and the minor length in .y, sets the start cell and the signs, and
 * calls Reset. Step, ForceStep, Next and NextIsDiagonal then all read and update that shared
 * state.
 */
using System;

namespace Rapid
{
    public sealed class LineStepperFixed2
    {
        private bool _isSteep = false;
        private fint _startError = fint.Zero;
        private fint _error = fint.Zero;
        private int _steps = 0;
        private int _maxLineSteps = 1;
        private Point2 _direction = new Point2(0, 1);
        private FVector2 _absolutDirection = FVector2.Zero;
        private Point2 _startPosition = Point2.Zero;
        private Point2 _position = Point2.Zero;

        public Point2 StartPosition { get { return _startPosition; } set { _startPosition = value; } }
        public Point2 Current { get { return _position; } set { _position = value; } }
        public Point2 Direction { get { return _direction; } }
        public FVector2 AbsolutDirection { get { return _absolutDirection; } }
        public bool IsSteep { get { return _isSteep; } }
        public fint StartError { get { return _startError; } }
        public fint Error { get { return _error; } }
        public int StepsTaken { get { return _steps; } }
        public int StepsLeft { get { return _maxLineSteps - _steps; } }
        public int MaxSteps { get { return _maxLineSteps; } }
        public bool ReachedSteps { get { return _steps >= _maxLineSteps; } }
        public Point2 Next
        {
            get
            {
                // Makes the same test ForceStep makes, subtracting the minor length from the
                // current error, but changes no state.
                return _error - _absolutDirection.y < fint.Zero ?
                    _position + _direction :
                    _isSteep ?
                        new Point2(_position.x, _position.y + _direction.y) :
                        new Point2(_position.x + _direction.x, _position.y);
            }
        }
        public bool NextIsDiagonal { get { return _error - _absolutDirection.y < fint.Zero; } }

        public void InitializeLine(FVector2 start, FVector2 end)
        {
            InitializeLine(start.x, start.y, end.x, end.y);
        }
        public void InitializeLine(fint x1, fint y1, fint x2, fint y2)
        {
            fint dirx = x2 - x1;
            fint diry = y2 - y1;
            _absolutDirection.x = fint.Abs(dirx);
            _absolutDirection.y = fint.Abs(diry);
            _isSteep = _absolutDirection.y > _absolutDirection.x;
            // After the swap, x always holds the longer axis, and IsSteep records whether that
            // axis is y.
            if (_isSteep)
                Generics.Swap(ref _absolutDirection.x, ref _absolutDirection.y);
            // For (0,0) to (2,6) the line is steep, with major length 6 and minor length 2. The
            // error starts at 3; then 1, straight to (0,1); -1, diagonal to (1,2), back up to 5; 3
            // to (1,3); 1 to (1,4); -1, diagonal to (2,5); 3 to (2,6), six steps in all.
            _startError = _absolutDirection.x * fint.Half;
            // The step limit comes from the IntValue of the major length, and Step refuses to move
            // once StepsTaken reaches it.
            _maxLineSteps = _absolutDirection.x.IntValue;
            int startX = (int)x1;
            int startY = (int)y1;
            _startPosition.x = startX;
            _startPosition.y = startY;
            _direction.x = x1 < x2 ? 1 : -1;
            _direction.y = y1 < y2 ? 1 : -1;
            Reset();
        }

        /// <summary>
        /// Expects absoluteDirection with the major length in x, as InitializeLine stores it.
        /// Steps, limit and start values are kept, so Step and Reset still follow the last
        /// InitializeLine.
        /// </summary>
        public void Resume(Point2 current, Point2 direction, FVector2 absoluteDirection, bool steep, fint error)
        {
            _position = current;
            _direction = direction;
            _absolutDirection = absoluteDirection;
            _isSteep = steep;
            _error = error;
        }

        public void Reset()
        {
            _steps = 0;
            _position = _startPosition;
            _error = _startError;
        }

        /// <summary>Returns true if a step was performed.</summary>
        public bool Step()
        {
            if (_steps >= _maxLineSteps)
                return false;
            ForceStep();
            return true;
        }

        /// <summary>Performs a step; returns true if it was diagonal, false if it was straight ahead.</summary>
        public bool ForceStep()
        {
            _error -= _absolutDirection.y;
            if (_error < fint.Zero)
            {
                _position += _direction;
                _error += _absolutDirection.x;
                ++_steps;
                return true;
            }
            if (_isSteep)
                _position.y += _direction.y;
            else
                _position.x += _direction.x;
            ++_steps;
            return false;
        }
    }
}
