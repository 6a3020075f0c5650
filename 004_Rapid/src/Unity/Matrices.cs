using UnityEngine;

namespace Rapid.Unity {

	/// <summary>
	/// 2x2 matrix for vector rotation and performing transforms
	/// </summary>
	public struct Matrix2x2 {
		
		/// <summary>
		/// Rows are combined as row0 * x + row1 * y, so a vector is treated as a row vector
		/// multiplied on the left.
		/// </summary>
		public Vector2 row0, row1;

		public static readonly Matrix2x2 Identity = new Matrix2x2( Vector2.right, Vector2.up );

		/// <summary>
		/// row1 is derived from row0, so the two rows stay perpendicular. They have equal length
		/// only when ToVector returns a unit vector.
		/// </summary>
		public Matrix2x2( float radians ) {
			row0 = Radians2.ToVector( radians );
			row1 = row0.PerpendicularLeft();
		}
		/// <summary>
		/// The direction is stored as given, not normalized. A non-unit direction also scales every
		/// vector the matrix transforms.
		/// </summary>
		public Matrix2x2( Vector2 direction ) {
			row0 = direction;
			row1 = row0.PerpendicularLeft();
		}
		public Matrix2x2( Vector2 r0, Vector2 r1 ) {
			row0 = r0;
			row1 = r1;
		}

		/// <summary>
		/// Get a transposed copy of this matrix
		/// </summary>
		public Matrix2x2 Transposed {
			// Swaps the off-diagonal entries. For rows (1,2),(3,4) the result has rows
			// (1,3),(2,4).
			get { return new Matrix2x2( new Vector2( row0.x, row1.x ), new Vector2( row0.y, row1.y ) ); }
		}
		/// <summary>
		/// Get an inverted copy of this matrix
		/// </summary>
		public Matrix2x2 Inverse {
			get {
				// This is a copy of the struct, so Invert changes only the copy and this matrix
				// stays untouched.
				var m = this;
				m.Invert();
				
				return m;
			}
		}

		/// <summary>
		/// Transpose this matrix in place
		/// </summary>
		public void Transpose() {
			// Only the two off-diagonal entries move. The diagonal is already in place.
			float swap = row0.y;
			row0.y = row1.x;
			row1.x = swap;
		}
		/// <summary>
		/// Invert this matrix in place
		/// </summary>
		public void Invert() {
			// The original entries are cached first because the assignments below overwrite the
			// rows they are read from.
			float a = row0.x, b = row0.y;
			float c = row1.x, d = row1.y;
			float det = VMath.Cross( row0, row1 );
			// A singular matrix has no inverse. This throws rather than dividing by a zero
			// determinant.
			if( Mathr.IsZero( det ) )
				throw new System.Exception( "Matrix22.Inverse: determinant 0!" );
			// Takes the reciprocal once so the four entries need only multiplications.
			det = 1.0f / det;
			row0.x =  det * d;
			row0.y = -det * b;
			row1.x = -det * c;
			row1.y =  det * a;
		}

		/// <summary>
		/// Set this matrix from a radian rotation
		/// </summary>
		public void SetRotation( float radians ) {
			row0 = Radians2.ToVector( radians );
			row1 = row0.PerpendicularLeft();
		}
		/// <summary>
		/// Set this matrix from a direction
		/// </summary>
		public void SetDirection( Vector2 direction ) {
			row0 = direction;
			row1 = row0.PerpendicularLeft();
		}

		/// <summary>
		/// Multiply this matrix with another returning a new matrix
		/// </summary>
		public Matrix2x2 Mul( Matrix2x2 mat ) {
			// Each row of this matrix is transformed by mat, giving this * mat in row-vector form.
			// Operand order matters because matrix multiplication does not commute.
			return new Matrix2x2( mat.MultiplyVector( row0 ), mat.MultiplyVector( row1 ) );
		}
		/// <summary>
		/// Multiply this matrix with a scalar returning a new matrix
		/// </summary>
		public Matrix2x2 Mul( float scalar ) {
			return new Matrix2x2( row0 * scalar, row1 * scalar );
		}
		/// <summary>
		/// Add another matrix to this one, storing result in this matrix
		/// </summary>
		public void Add( Matrix2x2 mat ) {
			row0 += mat.row0;
			row1 += mat.row1;
		}
		/// <summary>
		/// Subtract another matrix from this one, storing result in this matrix
		/// </summary>
		public void Subtract( Matrix2x2 mat ) {
			row0 -= mat.row0;
			row1 -= mat.row1;
		}
		/// <summary>
		/// Skew this matrix, useful to converting a vector into its linear algebra cross product equivalent
		/// </summary>
		public void Skew( Vector2 r ) {
			// Overwrites all four entries, so the previous contents are discarded. Multiplying a
			// vector v by the result gives (-r.y * v.x + r.x * v.y, 0).
			row0.x = -r.y;
			row0.y = 0.0f;
			row1.x =  r.x;
			row1.y = 0.0f;
		}

		/// <summary>
		/// Transform, or rotate, a vector by a clockwise rotation. Returns the given vector transformed
		/// by this 2x2 matrix
		/// </summary>
		public Vector2 MultiplyVector( Vector2 v ) {
			// Returns v.x copies of row0 plus v.y copies of row1. For the identity matrix, (3,4)
			// comes back unchanged.
			return row0 * v.x + row1 * v.y;
		}
		/// <summary>
		/// Transform, or rotate, a vector by a clockwise rotation, storing the result in the given vector
		/// </summary>
		public void MultiplyVector( ref Vector2 v ) {
			v = row0 * v.x + row1 * v.y;
		}

		/// <summary>
		/// Rotate the given direction into the world space of this matrix. Returns the given vector
		/// transformed by the transpose of this 2x2 matrix
		/// </summary>
		public Vector2 RotateIntoWorldSpace( Vector2 direction ) {
			// Each component is a dot product with a row, which applies the transpose. For a pure
			// rotation the transpose equals the inverse.
			return new Vector2( direction.Dot( row0 ), direction.Dot( row1 ) );
		}
		/// <summary>
		/// Rotate the given direction into the world space of this matrix, storing the result
		/// in the given vector. Transforms the given vector by the transpose of this 2x2 matrix
		/// </summary>
		public void RotateIntoWorldSpace( ref Vector2 direction ) {
			direction = new Vector2( direction.Dot( row0 ), direction.Dot( row1 ) );
		}

		// Overloaded operators for easy matrix math in code
		public static Matrix2x2 operator +( Matrix2x2 mat1, Matrix2x2 mat2 ) {
			// mat1 is a by-value copy, so Add mutates only the copy and the caller's operands are
			// unchanged.
			mat1.Add( mat2 );
			return mat1;
		}
		public static Matrix2x2 operator -( Matrix2x2 mat1, Matrix2x2 mat2 ) {
			// Same as addition: the subtraction mutates only the copy passed in.
			mat1.Subtract( mat2 );
			return mat1;
		}
		public static Matrix2x2 operator *( Matrix2x2 mat1, Matrix2x2 mat2 ) {
			// Produces the same result as mat1.Mul(mat2).
			return new Matrix2x2( mat2.MultiplyVector( mat1.row0 ), mat2.MultiplyVector( mat1.row1 ) );
		}
		public static Matrix2x2 operator *( Matrix2x2 mat, float scalar ) {
			return new Matrix2x2( mat.row0 * scalar, mat.row1 * scalar );
		}
		public static Vector2 operator *( Matrix2x2 mat, Vector2 vector ) {
			return mat.MultiplyVector( vector );
		}
	}

	/// <summary>
	/// 2x3 matrix, a specialized full 3x3 matrix for rigid transforms
	/// </summary>
	public struct Matrix2x3 {
		
		public Vector2 row0, row1, position;

		/// <summary>
		/// Built from a zero position and the direction Vector2.right, so row1 comes from
		/// PerpendicularLeft of right.
		/// </summary>
		public static readonly Matrix2x3 Identity = new Matrix2x3( Vector2.zero, Vector2.right );

		public Matrix2x3( Vector2 pos ) {
			position = pos;
			row0 = Vector2.right;
			row1 = Vector2.up;
		}
		public Matrix2x3( Vector2 pos, float radians ) {
			position = pos;
			row0 = Radians2.ToVector( radians );
			row1 = row0.PerpendicularLeft();
		}
		public Matrix2x3( Vector2 pos, Vector2 direction ) {
			position = pos;
			row0 = direction;
			row1 = row0.PerpendicularLeft();
		}
		/// <summary>
		/// Copies all three fields. Because this is a struct, plain assignment gives the same
		/// result.
		/// </summary>
		public Matrix2x3( Matrix2x3 other ) {
			position = other.position;
			row0 = other.row0;
			row1 = other.row1;
		}

		/// <summary>
		/// Set this matrix from a radian rotation
		/// </summary>
		public void SetRotation( float radians ) {
			row0 = Radians2.ToVector( radians );
			row1 = row0.PerpendicularLeft();
		}
		/// <summary>
		/// Set this matrix from a direction
		/// </summary>
		public void SetDirection( Vector2 direction ) {
			row0 = direction;
			row1 = row0.PerpendicularLeft();
		}

		/// <summary>
		/// Transform, or rotate, a vector by a clockwise rotation. Returns the given vector transformed
		/// by this 2x3 matrix with translation stripped
		/// </summary>
		public Vector2 MultiplyVector( Vector2 v ) {
			return row0 * v.x + row1 * v.y;
		}
		/// <summary>
		/// Transform, or rotate, a vector by a clockwise rotation, storing the result in the given vector. This
		/// transform has translation stripped
		/// </summary>
		public void MultiplyVector( ref Vector2 v ) {
			v = row0 * v.x + row1 * v.y;
		}

		/// <summary>
		/// Transform, or rotate, a point by a clockwise rotation, adding the transform position to the result
		/// </summary>
		public Vector2 MultiplyPoint( Vector2 point ) {
			// Rotation is applied first and translation after, so position is never rotated.
			return MultiplyVector( point ) + position;
		}
		/// <summary>
		/// Transform, or rotate, a point by a clockwise rotation, storing the result in the given vector, adding
		/// the transform position to the result
		/// </summary>
		public void MultiplyPoint( ref Vector2 point ) {
			// Order matters here: applying the translation before rotating would rotate the
			// position as well.
			point = MultiplyVector( point );
			point = point + position;
		}

		/// <summary>
		/// Rotate the given direction into the world space of this matrix. Returns the given vector
		/// transformed by the transpose of this 2x3 matrix with translation stripped
		/// </summary>
		public Vector2 RotateIntoWorldSpace( Vector2 direction ) {
			// Uses the transpose of the rotation only. position is ignored, so this suits
			// directions, not points.
			return new Vector2( direction.Dot( row0 ), direction.Dot( row1 ) );
		}
		/// <summary>
		/// Rotate the given direction into the world space of this matrix, storing the result
		/// in the given vector. Transforms the given vector by the transpose of this 2x3 matrix
		/// with translation stripped
		/// </summary>
		public void RotateIntoWorldSpace( ref Vector2 direction ) {
			direction = new Vector2( direction.Dot( row0 ), direction.Dot( row1 ) );
		}
	}
}
