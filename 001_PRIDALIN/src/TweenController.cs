using UnityEngine;

namespace PRIDALIN
{
	/// <summary>
	/// One pooled tween that Animation2D hands a transform; it goes back to the pool when done.
	/// </summary>
	public class TweenController : MonoBehaviour
	{
		public Transform objTransform;
		public Vector3 To;
		public Animation2D.AnimationMode animationMode;
		public bool Repeat;
		public float Delay;
		public float timeLength;
		public PRIDALINAnimationCurve pridalinAnimationCurve;
		public Vector3 DeviationOfEachCoordinate;

		Vector3 from;
		float elapsed;

		// Disabled until the delay ends, so Update only runs while the tween moves.
		public void InitAnimation()
		{
			enabled = false;
			if(Delay > 0)
			{
				Invoke("InitAnimationDelay", Delay);
			}
			else
			{
				InitAnimationDelay();
			}
		}

		// The start value is read when the delay ends, so queued tweens go on from where the one before stopped.
		void InitAnimationDelay()
		{
			from = GetValue();
			elapsed = 0;
			enabled = true;
		}

		void Update()
		{
			elapsed += Time.deltaTime;
			float t = elapsed / timeLength;
			if(Repeat)
			{
				t = Mathf.PingPong(t, 1);
			}
			else if(t >= 1)
			{
				SetValue(To);
				this.DeactivateAndAddToPool();
				return;
			}

			SetValue(new Vector3(
				Step(from.x, To.x, t, pridalinAnimationCurve.Curve_X, DeviationOfEachCoordinate.x),
				Step(from.y, To.y, t, pridalinAnimationCurve.Curve_Y, DeviationOfEachCoordinate.y),
				Step(from.z, To.z, t, pridalinAnimationCurve.Curve_Z, DeviationOfEachCoordinate.z)));
		}

		// The deviation scales how far a coordinate strays from the straight line along its curve: 0 is linear, 1 the curve itself.
		static float Step(float from, float to, float t, AnimationCurve curve, float deviation)
		{
			return from + (to - from) * (t + deviation * (curve.Evaluate(t) - t));
		}

		Vector3 GetValue()
		{
			switch(animationMode)
			{
				case Animation2D.AnimationMode.Position: return objTransform.position;
				case Animation2D.AnimationMode.LocalPosition: return objTransform.localPosition;
				case Animation2D.AnimationMode.EulerAngles: return objTransform.eulerAngles;
				case Animation2D.AnimationMode.LocalEulerAngles: return objTransform.localEulerAngles;
				default: return objTransform.localScale;
			}
		}

		void SetValue(Vector3 value)
		{
			switch(animationMode)
			{
				case Animation2D.AnimationMode.Position: objTransform.position = value; break;
				case Animation2D.AnimationMode.LocalPosition: objTransform.localPosition = value; break;
				case Animation2D.AnimationMode.EulerAngles: objTransform.eulerAngles = value; break;
				case Animation2D.AnimationMode.LocalEulerAngles: objTransform.localEulerAngles = value; break;
				default: objTransform.localScale = value; break;
			}
		}
	}
}
