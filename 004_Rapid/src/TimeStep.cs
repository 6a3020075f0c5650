using UnityEngine;

namespace Rapid {

	/// <summary>
	/// Given a timestep, stores the value and an inverse value to avoid computing divisions every step
	/// </summary>
	public struct TimeStep {
		
		public readonly float Delta;
		public readonly float InverseDelta;

		public TimeStep( float dt ) {
			Delta = dt;
			// A dt of 0 yields an infinite InverseDelta, since float division does not throw.
			InverseDelta = 1.0f / dt;
		}
		/// <summary>
		/// The inverse is stored as given. Nothing checks that it matches 1 / dt.
		/// </summary>
		public TimeStep( float dt, float oneOverDt ) {
			Delta = dt;
			InverseDelta = oneOverDt;
		}
	}
}
