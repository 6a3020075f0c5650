/*
 * Moves a 0–1 progress value toward a target at a speed derived from Length, and subclasses turn
 * progress into output through Sample. Callers run Initialize, then call AdvancePosition with
 * elapsed time. On arrival, TargetReached counts loops and OnLoop repositions progress by
 * LoopMode. Reverse mode stores positions mirrored, so the setters convert with 1 - value.
 */
using UnityEngine;

namespace Rapid.Unity {
	[System.Serializable]
	public abstract class SimpleAnimator {
		public LoopMode Loop = LoopMode.Once;
		/// <summary>
		/// A negative value loops forever. Otherwise the run ends once the loop count exceeds this,
		/// so 2 ends on the third arrival.
		/// </summary>
		public int Loops = -1;
		
		[SerializeField] protected float _length = 1;
		protected float _speed = 1;
		protected float _target = 1;
		protected float _current = 0;
		protected int _loopCount = 0;
		public abstract float Sample();
		public abstract float Sample(float t);

		#region Config..
		public float Length {
			get { return _length; }
			set {
				if (Mathr.Approximately(value,_length)) return;
				_length = value;
				// Speed stays the reciprocal, so a length of 2 gives 0.5 progress per unit of
				// delta.
				UpdateSpeed();
			}
		}
		
		public float Speed {
			get { return _speed; }
			set {
				if (Mathr.Approximately(value,_speed)) return;
				_speed = value;
				_length = 1f / _speed;
			}
		}
		
		public float Percent {
			get { return _current; }
			set { SetPercent(value); }
		}
		
		public float Time {
			get { return _current * _length; }
			// With a length of 2, a time of 1 becomes progress 0.5.
			set { _current = value * _speed; }
		}
		
		public float Target {
			get { return _target; }
			set { _target = value; }
		}
		
		public float Value {
			get { return Sample(); }
		}
		#endregion

		#region Setup..
		void UpdateSpeed() {
			// Zero or negative lengths get a fixed large speed, so advancing still finishes.
			_speed = _length > 0 ? 1f / _length : 100000;
		}
		
		public void Initialize() {
			UpdateSpeed();
			Rewind();
		}
		
		public float Scan(float position, float step = 0.001f, float delta = 0.001f) {
			if (Mathr.IsZero(step)) return 0;
			bool increasing = step > 0;
			float ret = increasing ? 0 : 1;
			// Steps t from one end until Sample(t) lies within delta of position. If no t matches,
			// the far end is returned.
			while (!Mathr.Approximately(Sample(ret), position, delta)) {
				ret += step;
				if ((increasing && ret >= 1) || (!increasing && ret <= 0))
					return increasing ? 1 : 0;
			}
			return ret;
		}
		#endregion
		
		#region Position..
		public void Reset() {
			_loopCount = 0;
			Rewind();
		}
		
		public void Reset(float value, float target) {
			_loopCount = 0;
			Rewind(value, target);
		}
		
		public void Rewind() {
			if (Loop == LoopMode.Reverse) {
				_current = 1;
				_target = 0;
			} else {
				_current = 0;
				_target = 1;
			}
		}
		
		public void Rewind(float value, float target) {
			if (Loop == LoopMode.Reverse) {
				_current = 1 - value;
				_target = 1 - target;
			} else {
				_current = value;
				_target = target;
			}
		}
		
		public void SetPercent(float value) {
			_current = Loop == LoopMode.Reverse ? 1 - value : value;
		}
		
		public void SetPosition(float value) {
			float v = Scan(value);
			_current = Loop == LoopMode.Reverse ? 1 - v : v;
		}
		
		public bool AdvancePosition(float delta) {
			// Returns false only when the target is reached and TargetReached ends the run.
			if (Mathr.SeekLinear(ref _current, _target, _speed * delta)
				&& TargetReached()) return false;
			return true;
		}
		
		public virtual bool TargetReached() {
			if (Loop == LoopMode.Once) return true;
			
			_loopCount++;
			OnLoop();
			
			if (Loops < 0) return false;
			return _loopCount > Loops;
		}

		protected void OnLoop() {
			switch (Loop) {
			default:
				// Once and unlisted modes restart from the end opposite the target.
				_current = _target >= 1 ? 0 : 1;
				break;
			case LoopMode.Loop:
				_current = 0;
				_target = 1;
				break;
			case LoopMode.Reverse:
				_current = 1;
				_target = 0;
				break;
			case LoopMode.PingPong:
				// Progress stays where it stopped while the direction flips.
				_target = _target >= 1 ? 0 : 1;
				break;
			}
		}
		#endregion
	}
}
