/*
 * Holds one animation curve per axis; the parameterless constructor gives each axis a linear ramp
 * from (0,0) to (1,1).
 */
using UnityEngine;
#pragma warning disable 0219

namespace PRIDALIN
{
    [System.Serializable]
    public class PRIDALINAnimationCurve
    {
        public AnimationCurve Curve_X;
        public AnimationCurve Curve_Y;
        public AnimationCurve Curve_Z;

        public PRIDALINAnimationCurve()
        {
            Keyframe start = new Keyframe(0, 0);
            Keyframe end = new Keyframe(1, 1);
            Keyframe[] keys = new Keyframe[] { start, end };
            Curve_X = new AnimationCurve(keys);
            Curve_Y = new AnimationCurve(keys);
            Curve_Z = new AnimationCurve(keys);
        }
        /// <summary>
        /// All three fields point to the passed curve object, and the correction pins its ends.
        /// This changes the caller's curve too, and an edit through one axis shows on all three.
        /// </summary>
        public PRIDALINAnimationCurve(AnimationCurve curve)
        {
            this.Curve_X = curve;
            this.Curve_Y = curve;
            this.Curve_Z = curve;
            this.CorrectThePRIDALINCurve();
        }
    }
}
