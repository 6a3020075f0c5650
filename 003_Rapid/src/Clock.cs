/*
 * Measures per-frame and fixed-step time from the system clock, reading UTC or local time as
 * chosen at construction. Each FrameTick reads the clock once and takes the real time since the
 * previous tick or CatchUp. It caps that at MaxDelta, scales it by TimeScale, and feeds both
 * deltas through their own SmoothingFilter, while FixedFrameTick advances a scaled fixed-step time
 * instead. A clock built as global registers in RTime.Clock and copies its values into RTime's
 * static fields on every tick and reset.
 */
using System;

namespace Rapid {
	public sealed class Clock {
		public bool IsGlobal {
			get;
			private set;
		} = false;
		public int FrameCount {
			get;
			private set;
		} = 0;
		public int FixedFrameCount {
			get;
			private set;
		} = 0;
		public bool Stopped {
			get;
			private set;
		} = false;
		public float TimeScale {
			get {
				return _timeScale;
			}
			set {
				_timeScale = value;
				// Stopped follows the scale: it is true when Mathr.IsZero accepts it, so a zero
				// scale freezes Delta and TimeSinceStartup while RealDelta keeps measuring.
				Stopped = Mathr.IsZero(TimeScale);
				if( IsGlobal ) {
					RTime.Scale = _timeScale;
				}
			}
		}
		public DateTime StartupTime {
			get {
				return _startupTime;
			}
		}
		public DateTime Now {
			get {
				return _utc ? DateTime.UtcNow : DateTime.Now;
			}
		}
		public double RealTimeSinceStartup {
			get {
				return ((_utc ? DateTime.UtcNow : DateTime.Now) - _startupTime).TotalSeconds;
			}
		}

		bool _utc = true;
		DateTime _epoch;
		DateTime _startupTime;
		float _timeScale = 1.0f;
		/// <summary>
		/// Real seconds since startup as of the last FrameTick or CatchUp; FrameTick subtracts it
		/// from the new reading to get the raw delta.
		/// </summary>
		double _realTimeSinceStartup = 0.0;
		double _fixedTime = 0.0;
		public float FixedDelta = 1.0f/60.0f;
		public double FixedTime = 0.0;
		public double TimeSinceStartup = 0.0;
		public float RealDelta = 1.0f/60.0f;
		public float RealSmoothDelta = 1.0f/60.0f;
		public float Delta = 1.0f/60.0f;
		public float DeltaK = 60f;
		public float SmoothDelta = 1.0f/60.0f;
		public float SmoothDeltaK = 60f;
		/// <summary>
		/// Upper bound on one frame's real delta in seconds: a 0.5 s stall yields RealDelta 0.2 and
		/// Delta 0.2 times TimeScale.
		/// </summary>
		public float MaxDelta = 1.0f/5.0f;
		public SmoothingFilter DeltaSmoothing;
		public SmoothingFilter RealDeltaSmoothing;

		public Clock( bool utc, bool globalClock ) {
			IsGlobal = globalClock;
			_utc = utc;
			_epoch = new DateTime(1970, 1, 1);
			_startupTime = Now;
			Stopped = false;
			DeltaSmoothing = new SmoothingFilter(11, 2);
			DeltaSmoothing.LastStepBlend = 1.0f/4.0f;
			DeltaSmoothing.DriftBlend = 1.0f/8.0f;
			RealDeltaSmoothing = new SmoothingFilter(11, 2);
			RealDeltaSmoothing.LastStepBlend = 1.0f/4.0f;
			RealDeltaSmoothing.DriftBlend = 1.0f/8.0f;
			if( globalClock ) {
				RTime.Clock = this;
			}
			ResetTimers();
		}

		public void ResetTimers() {
			if( IsGlobal ) {
				RTime.UnixTime = 0.0;
				RTime.TimeSinceStartup = 0.0;
				RTime.RealDelta = 1.0f/60.0f;
				RTime.RealSmoothDelta = 1.0f/60.0f;
				RTime.Delta = 1.0f/60.0f;
				RTime.SmoothDelta = 1.0f/60.0f;
				RTime.FrameCount = 0;
				RTime.FixedTime = 0.0;
				RTime.FixedFrameCount = 0;
			}
			_fixedTime = 0.0;
			// _startupTime is not reset, so the next FrameTick measures from startup: ten seconds
			// after construction it sees about 10 s and clamps to MaxDelta, unless CatchUp runs
			// first.
			_realTimeSinceStartup = 0.0;
			TimeSinceStartup = 0.0;
			RealDelta = 1.0f/60.0f;
			Delta = 1.0f/60.0f;
			DeltaK = 60f;
			SmoothDelta = 1.0f/60.0f;
			SmoothDeltaK = 60f;
			FrameCount = 0;
			FixedFrameCount = 0;
		}

		public void CatchUp() {
			DateTime now = Now;
			_realTimeSinceStartup = (now - _startupTime).TotalSeconds;
		}

		public void FixedFrameTick() {
			FixedFrameCount++;
			_fixedTime += FixedDelta * TimeScale;
			if( IsGlobal ) {
				RTime.FixedTime = _fixedTime;
				RTime.FixedFrameCount = FixedFrameCount;
			}
		}

		public void FrameTick() {
			FrameCount++;
			DateTime now = Now;
			double lastRealTimeSinceStartup = _realTimeSinceStartup;
			_realTimeSinceStartup = (now - _startupTime).TotalSeconds;
			double rawDelta = _realTimeSinceStartup - lastRealTimeSinceStartup;
			RealDelta = Mathr.Min((float)rawDelta, MaxDelta);
			RealDeltaSmoothing.Push(RealDelta);
			RealSmoothDelta = RealDeltaSmoothing.Smoothed;
			Delta = RealDelta*TimeScale;
			// Reciprocal of Delta, e.g. 60 for 1/60 s; it is zero instead when Delta is zero or
			// negative, as with a stopped or negative scale.
			DeltaK = Delta > 0f ? 1f / Delta : 0f;
			TimeSinceStartup += Delta;
			DeltaSmoothing.Push(Delta);
			SmoothDelta = DeltaSmoothing.Smoothed;
			SmoothDeltaK = SmoothDelta > 0f ? 1f / SmoothDelta : 0f;
			if( IsGlobal ) {
				// Uses the reading taken at the top of this tick against 1970-01-01; DateTime
				// subtraction ignores the kind, so with local time this follows the local clock.
				RTime.UnixTime = (now - _epoch).TotalSeconds;
				RTime.TimeSinceStartup = TimeSinceStartup;
				RTime.RealDelta = RealDelta;
				RTime.RealSmoothDelta = RealSmoothDelta;
				RTime.Delta = Delta;
				RTime.SmoothDelta = SmoothDelta;
				RTime.FrameCount = FrameCount;
			}
		}
	}

	public static class RTime {
		public static double RealTimeSinceStartup {
			get {
				// Reads the global clock live rather than a value copied at the last tick; while
				// no global Clock has been constructed, Clock is null and this throws
				// NullReferenceException.
				return Clock.RealTimeSinceStartup;
			}
		}

		public static Clock Clock = null;

		public static double UnixTime = 0.0;

		public static double FixedTime = 0.0;
		public static double TimeSinceStartup = 0.0;

		public static float RealDelta = 1.0f/60.0f;
		public static float RealSmoothDelta = 1.0f/60.0f;
		public static float Delta = 1.0f/60.0f;
		public static float SmoothDelta = 1.0f/60.0f;
		public static float Scale = 1.0f;

		public static int FrameCount = 0;
		public static int FixedFrameCount = 0;
	}
}
