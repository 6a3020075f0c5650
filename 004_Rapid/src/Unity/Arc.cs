using UnityEngine;

namespace Rapid.Unity
{
    /// <summary>
    /// Functions for constructing and manipulating two-dimensional arcs.
    /// </summary>
    public struct Arc
    {
        /// <summary>
        /// The angle (Radians) of the center point of the arc.
        /// </summary>
        private float _angle;

        /// <summary>
        /// Angle (Radians) stretching from both sides of the angle.
        /// </summary>
        public float Extent;

        /// <summary>
        /// The angle (Radians) of the center of the arc.
        /// </summary>
        public float Angle
        {
            get { return _angle; }
            // Every write to the centre angle goes through Radians.Wrap, so _angle is always
            // wrapped; Extent is stored as given and never wrapped.
            set { _angle = Radians.Wrap(value); }
        }

        /// <summary>
        /// The angle (Degrees) of the center of the arc.
        /// </summary>
        public float AngleDegrees
        {
            // 57.295776 converts radians to degrees and 0.017453292 converts degrees to radians,
            // here and below.
            get { return _angle * 57.295776f; }
            set { Angle = value * 0.017453292f; }
        }

        /// <summary>
        /// Angle (Degrees) stretching from both sides of the angle.
        /// </summary>
        public float ExtentDegrees
        {
            get { return Extent * 57.295776f; }
            set { Extent = value * 0.017453292f; }
        }

        /// <summary>
        /// The angle (Radians) of the start of the arc.
        /// </summary>
        public float StartAngle
        {
            // Start and end are wrapped separately, so for an arc crossing the wrap point
            // StartAngle can be numerically greater than EndAngle.
            get { return Radians.Wrap(Angle - Extent); }
        }

        /// <summary>
        /// The angle (Degrees) of the start of the arc.
        /// </summary>
        public float StartAngleDegrees
        {
            get { return StartAngle * 57.295776f; }
        }

        /// <summary>
        /// The angle (Radians) of the end of the arc.
        /// </summary>
        public float EndAngle
        {
            get { return Radians.Wrap(Angle + Extent); }
        }

        /// <summary>
        /// The angle (Degrees) of the end of the arc.
        /// </summary>
        public float EndAngleDegrees
        {
            get { return EndAngle * 57.295776f; }
        }

        /// <summary>
        /// Normalized directional vector of the angle of the arc.
        /// </summary>
        public Vector2 CenterNormal
        {
            get { return Radians2.ToVector(_angle); }
        }

        /// <summary>
        /// Normalized directional vector of the angle of the start of the arc.
        /// </summary>
        public Vector2 StartNormal
        {
            get { return Radians2.ToVector(StartAngle); }
        }

        /// <summary>
        /// Normalized directional vector of the angle of the end of the arc.
        /// </summary>
        public Vector2 EndNormal
        {
            get { return Radians2.ToVector(EndAngle); }
        }

        /// <param name="angle">The angle (Radians) of the center point of the arc.</param>
        /// <param name="extent">Angle (Radians) stretching from both sides of the angle.</param>
        public Arc(float angle, float extent)
        {
            _angle = Radians.Wrap(angle);
            Extent = extent;
        }

        /// <summary>
        /// Sets the angle by creating an arc that runs from the start angle to the end angle.
        /// </summary>
        public void SetAngles(float start, float end)
        {
            // Extent is half the span and the centre sits Extent past start, towards end. Example: start 0 and
            // end π/2 give Extent π/4 and centre π/4.
            Extent = Radians.Wrap(Radians.DifferenceAbs(end, start) * 0.5f);
            _angle = Radians.Wrap(Radians.Wrap(end - start) >= 0f ? start + Extent : start - Extent);
        }

        public void SetAnglesDegrees(float start, float end)
        {
            SetAngles(start * 0.017453292f, end * 0.017453292f);
        }

        /// <summary>
        /// Gets the angle of an interpolated point between the start angle and endangle of this arc.
        /// 
        /// 0 Percent is equal to the starting angle.
        /// 1 Percent is equal to the ending angle.
        /// </summary>
        public float GetRadians(float percent)
        {
            return Mathr.Lerp(percent, StartAngle, EndAngle);
        }

        /// <summary>
        /// Gets an interpolated normal between the start angle and endangle of this arc.
        /// 
        /// 0 Percent is equal to the starting normal.
        /// 1 Percent is equal to the ending normal.
        /// </summary>
        public Vector2 GetNormal(float percent)
        {
            return Radians2.ToVector(GetRadians(percent));
        }

        /// <summary>
        /// Returns the difference between the angle of this arc and the vector supplied.
        /// </summary>
        public float GetAngleRadians(Vector2 normal)
        {
            float angle = Radians2.ToRadians(normal);
            return Radians.Wrap(_angle - angle);
        }

        /// <summary>
        /// Returns the difference between the angle of this arc and the vector supplied.
        /// </summary>
        public float GetAngleDegrees(Vector2 normal)
        {
            return GetAngleRadians(normal) * 57.295776f;
        }

        public float Clamp(float angleRad)
        {
            Clamp(ref angleRad);
            return angleRad;
        }

        /// <summary>
        /// Clamps the angle to within the arc.
        /// </summary>
        public void Clamp(ref float angleRad)
        {
            Radians.Wrap(ref angleRad);
            angleRad = _angle + Radians.Wrap(angleRad - _angle);
            // The bounds are not wrapped, so the result can fall outside the wrapped range.
            // Example: centre 0.1 and extent 0.5 clamp to the range -0.4 to 0.6.
            Mathr.Clamp(ref angleRad, _angle - Extent, _angle + Extent);
        }

        public float ClampDegrees(float angle)
        {
            angle *= 0.017453292f;
            Clamp(ref angle);
            return angle * 57.295776f;
        }

        /// <summary>
        /// Clamps the angle to within the arc.
        /// </summary>
        public void ClampDegrees(ref float angle)
        {
            angle = Clamp(angle * 0.017453292f) * 57.295776f;
        }

        /// <summary>
        /// Clamps the angle to within the range of Extent and -Extent.
        /// </summary>
        public void ClampRelative(ref float angleRad)
        {
            Radians.Wrap(ref angleRad);
            // angleRad is taken relative to the centre; values at or above Extent become Extent,
            // and values below -Extent become -Extent.
            angleRad = angleRad >= Extent ? Extent : angleRad < -Extent ? -Extent : angleRad;
        }

        /// <summary>
        /// Clamps the angle to within the range of Extent and -Extent.
        /// </summary>
        public void ClampRelativeDegrees(ref float angle)
        {
            angle *= 0.017453292f;
            ClampRelative(ref angle);
            angle *= 57.295776f;
        }

        /// <summary>
        /// Returns true if the angle is within the arc.
        /// </summary>
        public bool InRange(float angleRad)
        {
            Radians.Wrap(ref angleRad);
            // Inclusive: an angle exactly Extent from the centre counts as in range.
            return Radians.DifferenceAbs(_angle, angleRad) <= Extent;
        }

        /// <summary>
        /// Returns true if the angle is within the arc.
        /// </summary>
        public bool InRangeDegrees(float angle)
        {
            // Same test as InRange, after converting to radians.
            angle *= 0.017453292f;
            Radians.Wrap(ref angle);
            return Radians.DifferenceAbs(_angle, angle) <= Extent;
        }

        /// <summary>
        /// Returns the signed distance between this arc and the angle.
        /// </summary>
        public float CenterDistance(float angleRad)
        {
            Radians.Wrap(ref angleRad);
            return Radians.Difference(_angle, angleRad);
        }

        /// <summary>
        /// Returns the signed distance between this arc and the angle.
        /// </summary>
        public float CenterDistanceDegrees(float angle)
        {
            angle *= 0.017453292f;
            Radians.Wrap(ref angle);
            return Radians.Difference(_angle, angle) * 57.295776f;
        }

        public bool Equals(Arc other)
        {
            // The comparison is approximate, while the ordering operators compare only Extent.
            // Arcs at different angles with equal Extent are therefore neither < nor > each other,
            // yet still unequal.
            return Mathr.Approximately(_angle, other.Angle) && Mathr.Approximately(Extent, other.Extent);
        }

        /// <summary>
        /// Takes other by reference to skip copying the struct; == and != use this overload.
        /// </summary>
        public bool Equals(ref Arc other)
        {
            return Mathr.Approximately(_angle, other.Angle) && Mathr.Approximately(Extent, other.Extent);
        }

        public override bool Equals(object obj)
        {
            return obj is Arc && Equals((Arc)obj);
        }

        public override int GetHashCode()
        {
            return _angle.GetHashCode() + Extent.GetHashCode();
        }

        public int CompareTo(Arc other)
        {
            // Larger Extent sorts first, giving a descending order.
            return Extent > other.Extent ? -1 :
                   Extent < other.Extent ? 1 : 0;
        }

        public int CompareTo(ref Arc other)
        {
            return Extent > other.Extent ? -1 :
                   Extent < other.Extent ? 1 : 0;
        }

        public static bool operator ==(Arc a, Arc b)
        {
            return a.Equals(ref b);
        }

        public static bool operator !=(Arc a, Arc b)
        {
            return !a.Equals(ref b);
        }

        public static bool operator >(Arc a, Arc b)
        {
            return a.Extent > b.Extent;
        }

        public static bool operator <(Arc a, Arc b)
        {
            return a.Extent < b.Extent;
        }

        public static bool operator >=(Arc a, Arc b)
        {
            return a.Extent >= b.Extent;
        }

        public static bool operator <=(Arc a, Arc b)
        {
            return a.Extent <= b.Extent;
        }
    }
}
