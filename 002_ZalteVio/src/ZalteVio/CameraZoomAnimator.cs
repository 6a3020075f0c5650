/*
 * Each frame while an animation is active, sets the camera's orthographicSize between StartZoom
 * and EndZoom using the base animator's ease and progress. Reset snaps the camera back to
 * StartZoom.
 */
using Rapid;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio
{
    public class CameraZoomAnimator : EaseAnimator2
    {
        public Camera Camera;
        public float StartZoom;
        public float EndZoom;

        protected override void Update()
        {
            base.Update();

            if (CurrentAnimation != null)
            {
                Camera.orthographicSize = EaseMath.Animate(CurrentAnimation.ScaleEase, AnimationPercent, StartZoom, EndZoom);
            }
        }

        public void Reset()
        {
            Camera.orthographicSize = StartZoom;
        }
    }
}
