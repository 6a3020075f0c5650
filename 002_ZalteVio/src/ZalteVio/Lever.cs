/*
 * Turns a lever handle within an angle range, either by following a drag or by running a tween
 * between the arc ends. Drag turns a world-space target into a clamped angle through SeekRotation.
 * SeekRotation enables the component so Update slerps the handle toward that angle, then disables
 * it once the rotations match. When not seeking, Update runs the base tweener: OnAnimate maps the
 * tween value onto MinAngle..MaxAngle, and OnDone clears the direction. Each angle is applied
 * negated about z.
 */
using Rapid;
using Rapid.Unity;
using Rapid.Unity.Behaviours;
using UnityEngine;

namespace ZalteVio {
    public class Lever : BaseTweener {
        float _currentSpeed = 10;
        public Transform DragHandle;
        public Transform LeverHandle;
        public float DragHandleRadius = 10;
        public float MinAngle = -90;
        public float MaxAngle = 90;
        public float PullMinThreshold = -45;
        public float PullThreshold = 45;
        /// <summary>
        /// The last requested angle in degrees, already clamped to DragArc.
        /// </summary>
        float _currentRotation;

        Quaternion _targetRot = Quaternion.identity;
        bool _seekingTarget = false;

        /// <summary>
        /// -1 - min, 1 - max, 0 - none
        /// </summary>
        int _animating = 0;

        #region Getters

        /// <summary>
        /// Gets the clamped anglechange to the drag-arc
        /// </summary>
        public float Angle {
            get { return DragArc.CenterDistanceDegrees(_currentRotation); }
        }

        public bool IsAnimating {
            get { return _animating != 0; }
        }

        /// <summary>
        /// -1 = pulled to min, 0 = not pulled, 1 = pulled to max
        /// </summary>
        public int Direction {
            // _animating is only ever set to -1, 0 or 1 here, so the clamp leaves it unchanged.
            get { return _animating.Clamp(-1, 1); }
        }

        /// <summary>
        /// A new arc is built on each access from MinAngle and MaxAngle, so edits to either field
        /// take effect at once.
        /// </summary>
        public Arc DragArc {
            get {
                var arc = new Arc();
                arc.SetAnglesDegrees(MinAngle, MaxAngle);
                return arc;
            }
        }
        public Vector2 RootPosition {
            get { return transform.position ; }
        }
        public Vector2 DragHandlePosition {
            get { return DragHandle.position; }
        }
        public Vector2 LeverPosition {
            get { return LeverHandle.position; }
        }
        Quaternion OriginQuat {
            get { return Quaternion.Euler(0, 0, -DragArc.AngleDegrees); }
        }
        float AnimEndAngle {
            // With no direction set, this gives the full span; for example, -90 and 90 give 180.
            get { return _animating == 0 ? MaxAngle - MinAngle : (_animating > 0 ? MaxAngle : MinAngle ); }
        }

        #endregion

        #region API

        public bool Hit(Vector2 worldPosition) {
            Vector2 hitdir = DragHandlePosition - worldPosition;
            float sqdist = hitdir.SqrMagnitude();
            // Comparing squared distances avoids a square root. Example: radius 10 accepts points
            // within a squared distance of 100 from the drag handle.
            return sqdist <= DragHandleRadius * DragHandleRadius;
        }
        /// <summary>
        /// Uses RTime.SmoothDelta internally so provide recommended rotation speed
        /// </summary>
        /// <param name="dragTarget"></param>
        /// <param name="rotationSpeed"></param>
        public void Drag(Vector2 dragTarget, float rotationSpeed) {
            // Drag input is ignored while a tween is running, so the two don't both drive the
            // handle.
            if (_animating != 0)
                return;

            Vector2 up = dragTarget - RootPosition;
            up.Normalize();
            SeekRotation(up, rotationSpeed);
        }
        public void SeekCenter() {
            _seekingTarget = true;
            _targetRot = OriginQuat;
            // The stored angle matches OriginQuat, which applies the same arc angle negated about
            // z.
            _currentRotation = DragArc.AngleDegrees;
        }
        void AnimateToCenter() {

            if (_animating != 0)
                return;

            float ang = _currentRotation.Abs();
            if (ang <= 1f)
                return;

            _animating = _currentRotation > 0 ? 1 : -1;

            PlayFrom(Tweener.Scan(ang / (MaxAngle - MinAngle), 0.001f, 0.001f), 0);
            Tweener.Loops = 0;
            _seekingTarget = false;
        }

        public void SeekRotation(Vector2 up, float rotationSpeed) {
            SeekRotation(Radians2.ToRadians(up) * Mathf.Rad2Deg, rotationSpeed);
        }
        public void SeekRotation(float degrees, float rotationSpeed) {
            _currentSpeed = rotationSpeed;
            Arc drag = DragArc;
            // Angles outside the arc are clamped onto it, so dragging past an end pins the handle
            // at that end.
            _currentRotation = drag.ClampDegrees(degrees);
            // The negation matches OnAnimate, so dragging and tweening turn the handle the same
            // way.
            _targetRot = Quaternion.Euler(0.0f, 0.0f, -_currentRotation);
            _seekingTarget = true;
            enabled = true;
        }

        #endregion

        #region BaseTween impl.

        public override void OnAnimate() {
            // Example: with -90..90, a tween value of 0.5 gives 0 degrees and 1 gives 90.
            _currentRotation = CurrentValue.Lerp(MinAngle, MaxAngle);
            LeverHandle.localRotation = Quaternion.Euler(0.0f, 0.0f, -_currentRotation);
        }
        public override void OnDone() {
            _animating = 0;
        }

        #endregion

        #region Updates

        void UpdateRotation() {
            // The slerp fraction is speed times the smoothed frame time. Each frame the handle
            // covers that share of the remaining gap, so it slows as it closes in.
            LeverHandle.localRotation = Quaternion.Slerp(LeverHandle.localRotation, _targetRot, _currentSpeed * RTime.SmoothDelta);
        }

        #endregion

        #region Unity callback

        protected override void Awake() {
            base.Awake();
            _currentRotation = DragArc.AngleDegrees;
        }
        protected override void Update() {
            if (_seekingTarget) {
                UpdateRotation();
                // Stops seeking, and disables the component, once the current and target
                // rotations are equal (|dot| near 1).
                if (Mathf.Abs(Quaternion.Dot(LeverHandle.localRotation, _targetRot)) > 0.999999f) {
                    _seekingTarget = false;
                    enabled = false;
                }
            }
            else
                base.Update();
        }
        public void OnDrawGizmosSelected() {
            // Drawing the gizmo also rewrites the angle fields: it wraps both with WrapAbs and
            // orders them so MinAngle is not above MaxAngle.
            float min = MinAngle.WrapAbs();
            MaxAngle = MaxAngle.WrapAbs();
            MinAngle = Mathr.Min(min, MaxAngle);
            MaxAngle = Mathr.Max(min, MaxAngle);

            
            Transform t = transform ?? gameObject.GetComponent<Transform>();
            if (t == null)
                return;

            Drawing.DebugDrawPartialEllipse2(
                t.position,
                new Vector2(DragHandleRadius, DragHandleRadius),
                Mathf.Deg2Rad * MinAngle, Mathf.Deg2Rad * MaxAngle,
                Color.green);
            Debug.DrawRay(t.position, Quaternion.Euler(0, 0, DragArc.AngleDegrees) * Vector3.up, Color.green);

            if (DragHandle != null) {
                Drawing.DebugDrawCircle2(DragHandle.position, DragHandleRadius, Color.green, 0, 12);
            }
        }
        #endregion
    }
}
