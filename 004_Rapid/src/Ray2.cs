using UnityEngine;
using Rapid.Unity;

namespace Rapid {

	/// <summary>
	/// A 2D ray using the standard convention of an origin and a direction. Maintains the set normalized
	/// or given a suitable normalized direction vector was given - within tolerance - to its
	/// constructor or assignment to Direction
	/// </summary>
	public struct Ray2 {
		
		public Vector2 Origin;
		public Vector2 Direction {
			get { return _direction; }
			// Every assignment is renormalized, so Direction always reads as unit length or as
			// Vector2.up.
			set {
				_direction = value;
				CheckNormalized();
			}
		}
		/// <summary>
		/// This field is internal, so code in the same assembly can write it without the
		/// normalization the setter applies.
		/// </summary>
		internal Vector2 _direction;

		public Ray2( Vector2 origin ) {
			Origin = origin;
			// With no direction given, the ray defaults to the unit vector up.
			_direction = Vector2.up;
		}
		public Ray2( Vector2 origin, Vector2 direction ) {
			Origin = origin;
			_direction = direction;
			CheckNormalized();
		}
		public Ray2( Ray ray3 ) {
			Origin = ray3.origin;
			// The 3D direction is cast to Vector2, which drops z, so the result must be
			// renormalized.
			_direction = ray3.direction;
			CheckNormalized();
		}

		void CheckNormalized() {
			float dirSQ = _direction.SqrMagnitude();
			// Near-zero vectors cannot be normalized reliably, so they fall back to up rather than
			// blowing up in the division.
			if( dirSQ <= 0.00001f )
				_direction = Vector2.up;
			else if( !Mathr.Approximately( dirSQ, 1.0f ) )
				_direction *= 1.0f / Mathr.Sqrt( dirSQ ); // Normalize
		}

		/// <summary>
		/// Initialize this ray from line segment in space, storing the segment direction in this ray
		/// and returning its length
		/// </summary>
		public float InitializeLine( Vector2 a, Vector2 b ) {
			Origin = a;
			_direction = b - a;
			// Worked example: a = (0,0) and b = (3,4) give a return value of 5 and a direction of
			// (0.6, 0.8).
			float dist = Mathr.Sqrt( _direction.sqrMagnitude );
			if( dist > 0.0f )
				_direction *= 1.0f / dist;
			else
				_direction = Vector2.up;
			
			return dist;
		}
		/// <summary>
		/// Gets a point on this ray with the given distance
		/// </summary>
		public Vector2 GetPoint( float distance ) {
			return Origin + _direction * distance;
		}
	}
}
