/*
 * Moves a transform along a cubic or quadratic Bezier curve as the EaseAnimator2 base advances its
 * percentage, and can also ease Z rotation and 2D scale. Start, end and control points come from
 * optional anchor transforms or from Vector2 fields, and unanchored cubic control points are
 * offsets from the start or end point. Curve positions are local; in world mode they are added to
 * AnchorWorld.
 */
using UnityEngine;
using Rapid;
using Rapid.Xml;
using Rapid.IO;

namespace Rapid.Unity
{
	public class BezierCurveTweener2 : EaseAnimator2
	{
		public enum CurveType
		{
			Cubic,
			Quadratic
		}
		public CurveType Mode = CurveType.Cubic;
		public Transform StartAnchor = null;
		public Vector2 StartLocation = Vector2.zero;
		public Transform EndAnchor = null;
		public Vector2 EndLocation = Vector2.zero;
		
		public Transform Curve1Anchor = null;
		public Vector2 Curve1 = Vector2.zero;
		public Transform Curve2Anchor = null;
		public Vector2 Curve2 = Vector2.zero;

		public float StartRotation = 0.0f;
		public float EndRotation = 0.0f;

		/// <summary>
		/// The parent's position, or this object's own when it has no parent; the origin for
		/// world-mode positions and debug lines.
		/// </summary>
		public Vector2 AnchorWorld {
			get {
				return transform.parent != null ? transform.parent.position : transform.position;
			}
		}

		public Vector2 AnimationStartPosition {
			get { 
				return StartAnchor != null ? (Vector2)StartAnchor.localPosition : StartLocation;
			}
		}
		
		public Vector2 AnimationStartPositionWorld {
			get { 
				// Without StartAnchor this adds the parent's position, so a parent is required in
				// that case; the same holds for the end point below.
				return StartAnchor != null ? (Vector2)StartAnchor.position : StartLocation + (Vector2)transform.parent.position;
			}
		}

		public Vector2 AnimationEndPosition {
			get { 
				return EndAnchor != null ? (Vector2)EndAnchor.localPosition : EndLocation;
			}
		}
		
		public Vector2 AnimationEndPositionWorld {
			get { 
				return EndAnchor != null ? (Vector2)EndAnchor.position : EndLocation + (Vector2)transform.parent.position;
			}
		}

		public Vector2 Curve1AnchorPosition {
			get { 
				return (Curve1Anchor != null)
					? (Vector2)Curve1Anchor.localPosition 
					: AnimationStartPosition + Curve1;
			}
		}
		public Vector2 Curve2AnchorPosition {
			get { 
				return (Curve2Anchor != null)
					? (Vector2)Curve2Anchor.localPosition 
					: AnimationEndPosition + Curve2;
			}
		}
		
		public Vector2 GetPosition(float percent) {
			// Eases percent into 0..1 with the position ease, then evaluates the curve.
			return GetPositionFromTime(EaseMath.Animate (_currentAnimation.PositionEase, percent, 0.0f, 1.0f));
		}

		public Vector2 GetPositionFromTime(float t) {
			Vector2 start = AnimationStartPosition;
			Vector2 end = AnimationEndPosition;

			switch(Mode) {
				case CurveType.Cubic:
					Vector2 anchor1 = (Curve1Anchor != null)
						? (Vector2)Curve1Anchor.localPosition 
						: start + Curve1;
					Vector2 anchor2 = (Curve2Anchor != null)
						? (Vector2)Curve2Anchor.localPosition 
						: end + Curve2;
					return VMath.CubicBezierCurve (start, anchor1, anchor2, end, t);
				case CurveType.Quadratic:
					// The quadratic form takes Curve1 as the control point itself, not as an
					// offset from start.
					return VMath.QuadraticBezierCurve (start, Curve1, end, t);
			}
			// Reached only for a Mode value outside the two cases.
			return transform.position;
		}

		public override void Animate() {
			// _percentage comes from the base animator; the curve is placed at z 0.
			Animate(transform, 0.0f, _percentage);
		}

		public void Animate(Transform target, float z, float percent) {
			if(UsePosition) {
				if(UseLocal) {
					target.SetLocalPosition(GetPositionFromTime (EaseMath.Animate (_currentAnimation.PositionEase, percent, 0.0f, 1.0f)), z);
				} else {
					target.SetPosition(AnchorWorld + GetPositionFromTime (EaseMath.Animate (_currentAnimation.PositionEase, percent, 0.0f, 1.0f)), z);
				}
			}

			if(UseRotation) {
				// Eased angle in degrees from StartRotation to EndRotation, applied about Z.
				Quaternion q = Radians2.EulerDegreesZ( EaseMath.Animate (_currentAnimation.RotationEase, percent, StartRotation, EndRotation));
				if(_useLocal) target.localRotation = q;
				else target.rotation = q;
			}
			
			if(UseScale) {
				// Keeps the existing z scale and replaces x and y.
				Vector3 vs = target.localScale;
				Vector2 vc = _currentAnimation.GetScale(percent);
				vs.x = vc.x;
				vs.y = vc.y;
				target.localScale = vs;
			}
		}

		public void DebugDraw() {
			Vector2 anchorPoint = AnchorWorld;
			Vector2 start = AnimationStartPosition;
			Vector2 end = AnimationEndPosition;
			
			Vector2 anchor1 = (Curve1Anchor != null)
				? (Vector2)Curve1Anchor.position
					: start + Curve1;
			Vector2 anchor2 = (Curve2Anchor != null)
				? (Vector2)Curve2Anchor.position
					: end + Curve2;

			Debug.DrawLine(AnimationStartPositionWorld,			anchorPoint + anchor1, new Color(0.4f, 0.4f, 0.9f, 1.0f));
			Debug.DrawLine(AnimationEndPositionWorld,  			anchorPoint + anchor2, new Color(0.9f, 0.4f, 0.4f, 1.0f));

			// actual curve
			Vector2 last = start;
			Color color = new Color(0.6f, 0.9f, 0.4f);

			// Samples every 0.025 of t, always with the cubic form, then closes the last segment
			// to the end point.
			for (float i = 0.025f; i < 1.0f; i += 0.025f){
				Vector2 pos = VMath.CubicBezierCurve (start, anchor1, anchor2, end, i);
				Debug.DrawLine(anchorPoint + last, anchorPoint + pos, color);
				last = pos;
			}
			Debug.DrawLine(anchorPoint + last, anchorPoint + end, color);
		}
	}
}
