/*
 * Walks the integer grid cells of a line from one point toward another, one cell per step, keeping
 * the Bresenham-style error term in floats. InitializeLine sets the major-axis length, the start
 * cell and the step signs, then Reset copies in the start values. Step and ForceStep then move
 * Current either diagonally or along the major axis. Next and NextIsDiagonal preview the same
 * choice without changing state.
 */
namespace Rapid
{
    public sealed class LineStepper2
    {
        private bool _isSteep = false;
        private float _startError = 0f;
        private float _error = 0f;
        private int _steps = 0;
        private int _maxLineSteps = 1;
        private Point2 _direction = new Point2(0, 1);
        private float _dirAbsX = 0f;
        private float _dirAbsY = 0f;
        private Point2 _startPosition = Point2.Zero;
        private Point2 _position = Point2.Zero;

        public Point2 StartPosition { get { return _startPosition; } set { _startPosition = value; } }
        public Point2 Current { get { return _position; } set { _position = value; } }
        public Point2 Direction { get { return _direction; } }
        public float AbsolutDirectionX { get { return _dirAbsX; } }
        public float AbsolutDirectionY { get { return _dirAbsY; } }
        public bool IsSteep { get { return _isSteep; } }
        public float StartError { get { return _startError; } }
        public float Error { get { return _error; } }
        public int StepsTaken { get { return _steps; } }
        public int StepsLeft { get { return _maxLineSteps - _steps; } }
        public int MaxSteps { get { return _maxLineSteps; } }
        public bool ReachedSteps { get { return _steps >= _maxLineSteps; } }
        public Point2 Next
        {
            get
            {
                return _error - _dirAbsY < 0 ? 
                    _position + _direction :
                    _isSteep ?
                        new Point2(_position.x, _position.y + _direction.y) :
                        new Point2(_position.x + _direction.x, _position.y);
            }
        }
        public bool NextIsDiagonal { get { return _error - _dirAbsY < 0; } }

        public void InitializeLine
            (float x1, float y1, float x2, float y2)
        {
            float dirx = x2 - x1;
            float diry = y2 - y1;
            _dirAbsX = Mathr.Abs(dirx);
            _dirAbsY = Mathr.Abs(diry);
            _isSteep = _dirAbsY > _dirAbsX;
            if (_isSteep)
                Generics.Swap(ref _dirAbsX, ref _dirAbsY);
            // The error starts at half the major length. Each step subtracts the minor length; a
            // negative result takes a diagonal step and adds the major length back. For (0,0) to
            // (5,2) the error starts at 2.5 and the steps are: 0.5, straight to (1,0); -1.5,
            // diagonal to (2,1); 1.5, straight to (3,1); -0.5, diagonal to (4,2); 2.5, straight to
            // (5,2).
            _startError = _dirAbsX * .5f;
            _maxLineSteps = (int)_dirAbsX;
            // The cast truncates toward zero, so a fractional start such as -0.5 maps to cell 0.
            int startX = (int)x1;
            int startY = (int)y1;
            _startPosition.x = startX;
            _startPosition.y = startY;
            _direction.x = x1 < x2 ? 1 : -1;
            _direction.y = y1 < y2 ? 1 : -1;
            Reset();
        }

        /// <summary>
        /// Restores a walk in the middle of a line. It expects the absolute lengths ordered major
        /// first, as InitializeLine leaves them. The step count, limit, start position and start
        /// error are not touched, so Step still stops at the previous limit and Reset returns to
        /// the previous start.
        /// </summary>
        public void Resume(Point2 current, Point2 direction, float absoluteDirectionX, float absoluteDirectionY, bool steep, float error)
        {
            _position = current;
            _direction = direction;
            _dirAbsX = absoluteDirectionX;
            _dirAbsY = absoluteDirectionY;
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
            // ForceStep does not check MaxSteps, so StepsLeft can go negative.
            _error -= _dirAbsY;
            if (_error < 0)
            {
                _position += _direction;
                _error += _dirAbsX;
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
