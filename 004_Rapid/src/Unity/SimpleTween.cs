/*
 * Maps a tween position to a value between Start and End, using either an AnimationCurve or
 * EaseMath.
 */
using System;

using UnityEngine;
using UE = UnityEngine;
using Object = UnityEngine.Object;

using Rapid.Unity.Behaviours;

namespace Rapid.Unity {
    [Serializable]
    public class SimpleTween : SimpleAnimator {
        public float Start = 0f;
        public float End = 1f;
        public EaseType EaseType;
        public bool UseCurve = false;
        public AnimationCurve Curve;

        public override float Sample() {
            return Sample(_current);
        }

        public override float Sample(float t) {
            // The curve output scales the Start-to-End span; e.g. Start 2, End 6 and a curve value
            // of 0.5 give 4.
            return UseCurve ? Start + Curve.Evaluate(t) * (End - Start) : 
                EaseMath.Animate(EaseType, t, Start, End);
        }
    }
}
