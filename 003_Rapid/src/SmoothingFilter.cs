/*
 * Keeps a sliding window of recent values; each Push shifts in the new value, drops the
 * outlierSkip lowest and highest, and averages the rest. That average is blended with the previous
 * result by LastStepBlend. The gap between raw and smoothed values is gathered in _deltaDrift and
 * partly folded back in by DriftBlend.
 */
namespace Rapid {
	
	/// <summary>
	/// Simple smoothing filter with quick outlier rejection
	/// </summary>
	public class SmoothingFilter {
		
		public float Smoothed { get { return _smoothed; } }
		public float DeltaDrift { get { return _deltaDrift; } }

		public float LastStepBlend {
			get {
				return lsB;
			}

			set {
				lsB = value;
			}
		}

		public float DriftBlend {
			get {
				return drB;
			}

			set {
				drB = value;
			}
		}

		float _smoothed = 0f;

		float _deltaDrift = 0f;
		float[] _history;
		float[] _outliersMin, _outliersMax;

		float lsB;

		float drB;

		public SmoothingFilter(int historyCount = 11, int outlierSkip = 2) {
			this._history = new float[historyCount];
			this._outliersMin = new float[outlierSkip];
			this._outliersMax = new float[outlierSkip];
			this.LastStepBlend = 0.25f;
			this.DriftBlend = 0.125f;
			this.PreWarm(0f);
		}

		/// <summary>
		/// Keeps _outliersMin sorted ascending as the k smallest values seen; a value no smaller
		/// than all of them is dropped.
		/// </summary>
		private void PushMin(float v) {
			int insertIndex = 0;
			while (insertIndex < _outliersMin.Length)
			{
				if (v < _outliersMin[insertIndex]) break;
				insertIndex++;
			}
			if (insertIndex == _outliersMin.Length) return;

			for (int j = _outliersMin.Length - 1; j > insertIndex; j--)
				_outliersMin[j] = _outliersMin[j - 1];
			_outliersMin[insertIndex] = v;
		}

		private void PushMax(float v) {
			int insertIndex = 0;
			while (insertIndex < _outliersMax.Length)
			{
				if (v > _outliersMax[insertIndex]) break;
				insertIndex++;
			}
			if (insertIndex == _outliersMax.Length) return;

			for (int j = _outliersMax.Length - 1; j > insertIndex; j--)
				_outliersMax[j] = _outliersMax[j - 1];
			_outliersMax[insertIndex] = v;
		}

		public void PreWarm(float delta) {
			for (int i = 0; i < _history.Length; i++) _history[i] = delta;
		}

		public void Push(float val) {
			// The outlier buffers are rebuilt from scratch on every push while the window shifts
			// left by one.
			for (int i = 0; i < _outliersMin.Length; i++) {
				_outliersMin[i] = float.MaxValue;
				_outliersMax[i] = float.MinValue;
			}

			int j = _history.Length - 1;
			for (int i = 0; i < j; i++) {
				float v = _history[i + 1];
				_history[i] = v;
				PushMin(v);
				PushMax(v);
			}
			_history[j] = val;
			PushMin(val);
			PushMax(val);

			float minR = float.MinValue;
			float maxR = float.MaxValue;
			for (int i = 0; i < _outliersMin.Length; i++) {
				// minR ends as the k-th smallest value and maxR as the k-th largest.
				if (minR < _outliersMin[i]) minR = _outliersMin[i];
				if (maxR > _outliersMax[i]) maxR = _outliersMax[i];
			}

			float pastSmoothed = _smoothed;
			_smoothed = 0f;
			int countMin = 0, countMax = 0;
			for (int i = 0; i < _history.Length; i++) {
				float v = _history[i];
				if (v <= minR && countMin < _outliersMin.Length) countMin++;
				else if (v >= maxR && countMax < _outliersMax.Length) countMax++;
				else _smoothed += v;
			}

			int outliersCount = _outliersMin.Length + _outliersMax.Length;
			// historyCount must exceed twice outlierSkip so the divisor stays positive; with the
			// defaults, 11 - 4 gives the mean of the middle 7 values.
			_smoothed /= _history.Length - outliersCount;
			_smoothed = LastStepBlend.Lerp(_smoothed, pastSmoothed);
			// The residual of the raw value is added to the drift, and the part moved into the
			// result is then taken back out.
			_deltaDrift += val - _smoothed;
			float driftAdjusted = DriftBlend.Lerp(_smoothed, _smoothed + _deltaDrift);
			_deltaDrift -= driftAdjusted - _smoothed;
			_smoothed = driftAdjusted;
		}

	}

}
