/*
 * Tints an IColorable target with a blend from StartColor to EndColor, weighted by the tween's
 * sampled value. The tint is set in Start, on each animation step and when the tween is done.
 */
using System;
using UnityEngine;

namespace Rapid.Unity.Behaviours {
    [AddComponentMenu("Rapid/Animation/Color Tweener")]
    public class ColorTweener : BaseTweener {
        public static System.Type ColorableType = typeof(IColorable);

        public IColorable Target;
        public Color32 StartColor;
        public Color32 EndColor;

        public Color32 CurrentColor {
            // Color32.Lerp clamps its factor to 0..1, so eases that overshoot stop at the end
            // colors.
            get { return Color32.Lerp(StartColor, EndColor, Tweener.Sample()); }
        }

        public override void CacheComponents() {
            base.CacheComponents();

            if (Target != null) return;

            // If the lookup throws, the tweener logs a warning and disables itself.
            try { Target = gameObject.GetInheritedType<IColorable>(); }
            catch {
                Debug.LogWarning(Name + " doesn't have a IColorable implementation!");
                
                Target = null;
                enabled = false;
            }
        }

        private void Start() {
            Target.Tint = CurrentColor;
        }

        public override void OnAnimate() {
            if (Target != null) Target.Tint = CurrentColor;
        }

        public override void OnDone() {
            Target.Tint = CurrentColor;
        }
    }
}
