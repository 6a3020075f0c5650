/*
 * Converts between 2D directions and angles measured from the +y axis toward +x, so (0,1) is 0 and
 * (1,0) is π/2, and rotates vectors in that same convention. The angle helpers take the arccosine
 * of a dot product of unit vectors, and the signed variants take their sign from the cross
 * product. Extension methods wrap the ref-based rotations so callers get a rotated copy.
 * Quaternion helpers build rotations from Euler angles given in degrees or radians.
 */
using UnityEngine;
namespace Rapid.Unity {
    public static class Radians2 {
        #region Radian Methods
        
        /// <summary>
        /// Atan2 takes x before y, so (1,0) gives π/2 and (0,-1) gives π, and ToVector reverses
        /// this mapping.
        /// </summary>
        public static float ToRadians(Vector2 normal) {
            return Mathr.Atan2(normal.x,normal.y);
        }

        public static Vector2 ToVector(float radians) {
            return new Vector2(Mathr.Sin(radians),Mathr.Cos(radians));
        }

        public static void ToVector(float radians, out Vector2 v) {
            v.x = Mathr.Sin(radians);
            v.y = Mathr.Cos(radians);
        }

        public static Vector2 ToVectorDegrees(float degrees) {
            float radians = Mathf.Deg2Rad * degrees;
            return new Vector2(Mathr.Sin(radians), Mathr.Cos(radians));
        }

        public static void ToVectorDegrees(float degrees, out Vector2 v) {
            ToVector(degrees * Mathf.Deg2Rad,out v);
        }
        /// <returns>angle in radians from 0 to pi.</returns>
        public static float Angle(Vector2 from, Vector2 to) {
            // Squared lengths that already count as one skip the inverse square root. For example,
            // (0,1) and (1,0) pass straight through and give Acos(0) = π/2.
            float denominator = from.SqrMagnitude();
            if (!Mathr.IsOne(denominator)) from *= Mathr.InvSqrt(denominator);
            denominator = to.SqrMagnitude();
            if (!Mathr.IsOne(denominator)) to *= Mathr.InvSqrt(denominator);
            return Mathr.Acos(VMath.Dot(from, to));
        }
        /// <summary>
        /// No normalisation is done here, so inputs must already be unit length for the result to
        /// be the angle between them.
        /// </summary>
        public static float AngleNormals(Vector2 fromNormal, Vector2 toNormal) {
            return Mathr.Acos(VMath.Dot(fromNormal, toNormal));
        }

        /// <summary>
        /// The unsigned angle takes the sign of the cross product, and a zero cross product, as for
        /// parallel vectors, keeps it positive.
        /// </summary>
        public static float AngleDifference(Vector2 from, Vector2 to) {
            float angle = Angle(from, to);
            return (VMath.Cross(from,to) >= 0.0f) ? angle : -angle;
        }
        public static float AngleDifferenceNormals(Vector2 fromNormal, Vector2 toNormal) {
            float angle = AngleNormals(fromNormal, toNormal);
            return (VMath.Cross(fromNormal, toNormal) >= 0.0f) ? angle : -angle;
        }

        #region Optimized Manipulations

        /// <summary>
        /// The angle scales a random value in [-2π, 2π], so an angle of 0.25 rotates v by up to
        /// ±π/2.
        /// </summary>
        public static Vector2 RandomDeviant(Vector2 v, float angle) {
            angle *= Random.Range(-Mathf.PI * 2f, Mathf.PI * 2f);
            float s = Mathr.Sin(angle);
            float c = Mathr.Cos(angle);
            // A plain rotation by angle: at angle 0 it gives v unchanged.
            return new Vector2(c * v.x - s * v.y, s * v.x + c * v.y);
        }

        /// <summary>
        /// Rebuilds v from its direction angle plus radians while keeping its length. For example,
        /// (0,2) rotated by π/2 gets target π/2 and length 2, giving (2,0). Unit-length input skips
        /// the square root.
        /// </summary>
        public static void Rotate(ref Vector2 v, float radians) {
            float target = Radians2.ToRadians(v) + radians;
            float mag = v.SqrMagnitude();
            if (!Mathr.IsOne(mag)) {
                float sq = Mathr.Sqrt(mag);
                v.x = Mathr.Sin(target) * sq;
                v.y = Mathr.Cos(target) * sq;
            } else {
                v.x = Mathr.Sin(target);
                v.y = Mathr.Cos(target);
            }
        }
        /// <summary>
        /// The caller supplies the result length, which replaces v's own length and saves computing
        /// it.
        /// </summary>
        public static void Rotate(ref Vector2 v, float vectorLength, float radians) {
            float target = Radians2.ToRadians(v) + radians;
            v.x = Mathr.Sin(target) * vectorLength;
            v.y = Mathr.Cos(target) * vectorLength;
        }

        /// <summary>
        /// Only the direction angle is kept, so the output has unit length whatever the input
        /// length.
        /// </summary>
        public static void RotateNormal(ref Vector2 normal, float radians) {
            float target = Radians2.ToRadians(normal) + radians;
            normal.x = Mathr.Sin(target);
            normal.y = Mathr.Cos(target);
        }

        public static float GetRadians(this Vector2 vec) { return ToRadians(vec); }

        /// <summary>
        /// vec is a struct copy, so the ref rotation changes only the returned value and leaves the
        /// caller's vector as it was.
        /// </summary>
        public static Vector2 GetRotated(this Vector2 vec, float radians) {
            Radians2.Rotate(ref vec, radians);
            return vec;
        }

        public static Vector2 GetRotatedNormal(this Vector2 vec, float radians) {
            Radians2.RotateNormal(ref vec, radians);
            return vec;
        }
        public static Vector2 GetRotatedNormalDegrees(this Vector2 vec, float degrees) {
            Radians2.RotateNormal(ref vec, degrees * Mathf.Deg2Rad);
            return vec;
        }


        public static Vector2 GetRotatedDegrees(this Vector2 vec, float degrees) {
            Radians2.Rotate(ref vec, degrees * Mathf.Deg2Rad);
            return vec;
        }

        #endregion

        #region Quaternion Helpers

        /// <summary>
        /// Round-trips through angle-axis form, so Quaternion.AngleAxis rebuilds the rotation from
        /// its angle and axis.
        /// </summary>
        public static Quaternion Normalize(Quaternion quat) {
            Vector3 axis = Vector3.zero;
            float angle = 0f;
            quat.ToAngleAxis(out angle, out axis);
            return Quaternion.AngleAxis(angle, axis);
        }
        public static Quaternion Euler(float x, float y, float z) {
            return EulerRadians(x * Mathf.Deg2Rad, y * Mathf.Deg2Rad, z * Mathf.Deg2Rad);
        }

        /// <summary>
        /// Quaternion components use the sine and cosine of half of each angle. An all-zero input
        /// gives (0,0,0,1), the identity.
        /// </summary>
        public static Quaternion EulerRadians(float x, float y, float z) {
            float _xd = x * 0.5f;
            float _yd = y * 0.5f;
            float _zd = z * 0.5f;

            float _c1 = Mathr.Cos(_xd);
            float _s1 = Mathr.Sin(_xd);

            float _c2 = Mathr.Cos(_yd);
            float _s2 = Mathr.Sin(_yd);

            float _c3 = Mathr.Cos(_zd);
            float _s3 = Mathr.Sin(_zd);

            // These products are shared by the first and fourth components, so each is computed
            // only once.
            float _c1c2 = _c1 * _c2;
            float _s1s2 = _s1 * _s2;


            return new Quaternion((_c1c2 * _s3 + _s1s2*_c3),
                    (_s1 * _c2 * _c3 + _c1 * _s2 * _s3),
                    (_c1 * _s2 * _c3 - _s1 * _c2 * _s3),
                    (_c1c2 * _c3 - _s1s2 * _s3));
        }


        public static Quaternion EulerDegreesZ(float z) {
            return EulerRadiansZ(z * Mathf.Deg2Rad);
        }

        public static Quaternion EulerRadiansZ(float z) {
            // The half angle is negated, so a positive z turns opposite to Unity's positive z
            // rotation. For example, z = π gives (0,0,-1,0).
            z *= -0.5f;
            return new Quaternion(0,0, Mathr.Sin(z), Mathr.Cos(z));
        }
        #endregion
        #endregion
    }
}
