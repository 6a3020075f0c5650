/*
 * Moves a truck along x with its wheels spinning to match, points its hose at a world point, and
 * grows and fades a water beam and splash. Awake records the hose's rest direction and the
 * beam-to-splash distance at full scale. Aim uses both to rotate the hose, pick the beam's target
 * scale and nudge the truck when the point is out of reach. While hosing, Update eases _hoseTimer
 * (beam scale) toward that target and _fadeTimer (opacity) toward 1; otherwise it eases both back
 * to 0.
 */
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;
using System.Collections.Generic;

namespace ZalteVio.Movies
{
	[System.Serializable]
	public sealed class Wheel
	{
		public List<Transform> Transforms;
		public float Radius = 10;

		public float InverseRadius { get; private set; }

		/// <summary>
		/// Must run before Speed is set; otherwise InverseRadius is 0 and the wheels never turn.
		/// </summary>
		public void Init() {
			InverseRadius = 1f / Radius;
		}

		private float _rotSpeed;

		/// <summary>
		/// Converts linear speed to degrees per second of z rotation, negated so that motion toward
		/// +x turns the wheel clockwise; with Radius 10, a speed of 100 gives about -573.
		/// </summary>
		public float Speed { set {
				_rotSpeed = -(value * Mathf.Rad2Deg * InverseRadius);
			}
		}

		public void Spin(float delta) {
			for (int i = 0; i < Transforms.Count; i++) {
				Transforms[i].Rotate(0, 0, _rotSpeed * delta);
			}
		}
	}

	public class Firetruck : MonoExtended
	{
		public Animation Animator;
		private AnimationState _driveAnim;

		public Transform Hose;
		private Quaternion _hoseRotationOffset;

		public SpriteAnimated WaterBeam;
		public SpriteAnimated WaterSplash;
		public float WaterSplashRadius = 60;

		public List<Wheel> Wheels;
		private float _waterHitDistance;
		private float _hoseTimer;
		private float _fadeTimer;
		private bool _hosing;
		private float _targetScale;

		public bool Hosing { get {
				return _hosing && _fadeTimer >= 1f;
			}
		}

		public Vector3 WaterSplashCenter { get {
				return WaterSplash.transform.position;
			}
		}

		protected override void Awake() {
			base.Awake();

			foreach (var wheel in Wheels) {
				wheel.Init();
			}

			_driveAnim = Animator["Take 001"];
			_driveAnim.wrapMode = WrapMode.Loop;

			Vector3 hosePoint = (WaterSplash.transform.position - Hose.position);
			hosePoint.z = 0;

			// Rotation taking the rest hose-to-splash direction onto up, so Aim can compose it
			// with an up-to-target rotation.
			_hoseRotationOffset = Quaternion.FromToRotation(hosePoint.normalized, Vector3.up);

			_waterHitDistance = (WaterSplash.transform.position - WaterBeam.transform.position).magnitude;
		}

		private void Start() {
			WaterBeam.PlayAnim(0);
			WaterBeam.Loops = -1;
			WaterBeam.LoopType = LoopMode.Looping;

			WaterSplash.PlayAnim(0);
			WaterSplash.Loops = -1;

			WaterBeam.SetActive(false);

			UpdateScale();
		}

		public void Stop() {
			_driveAnim.enabled = false;
		}

		public void MoveX(float amount) {
			_driveAnim.enabled = true;
			foreach (var wheel in Wheels) {
				wheel.Speed = amount;
				wheel.Spin(RTime.SmoothDelta);
			}

			transform.Translate(amount * RTime.SmoothDelta, 0, 0);
		}

		public void Aim(Vector2 worldPosition) {
			worldPosition.y = Mathr.Min(worldPosition.y, -Hose.position.y);

			Vector2 rootPoint = Hose.position;
			Vector2 pointDir = (worldPosition - rootPoint);
			float pointDistance = pointDir.Magnitude();
			Vector2 pointDirNorm = pointDir / pointDistance;

			Hose.localRotation = Quaternion.Slerp(Hose.localRotation, Quaternion.FromToRotation(Vector3.up, pointDirNorm) * _hoseRotationOffset, 9f * RTime.SmoothDelta);

			Vector2 beamPoint = (worldPosition - WaterBeam.Position2);
			float beamDistance = beamPoint.Magnitude();
			beamPoint *= 1f / beamDistance;

			// Ratio of target distance to full beam reach: a point 30 units from the beam with a
			// 60-unit reach gives 0.5. The scale is kept between 0.1 and 1.
			float checkDistance = beamDistance / _waterHitDistance;
			_targetScale = Mathr.Clamp(checkDistance, 0.1f, 1f);

			if ((Vector3.Dot(pointDirNorm, beamPoint) > 0 && checkDistance <= 1 && checkDistance >= 0.5f) || Mathr.Abs(pointDir.x) <= 3) {
				// Input point is twards the beam
				return;
			}

			// When the hose-to-point distance differs from the reach by more than a quarter of the
			// splash radius, the truck moves at twice that difference toward the point's side;
			// with reach 60, a point 100 units to the right gives MoveX(80).
			float hitDifference = pointDistance - _waterHitDistance;
			if (Mathr.Abs(hitDifference) > WaterSplashRadius * 0.25f) {
				MoveX(Mathr.Sign(pointDir.x) * hitDifference * 2);
			}
		}

		public void SprayWater() {
			_hosing = true;
			WaterBeam.SetActive(true);
		}

		public void StopWater() {
			_hosing = false;
		}

		private void Update() {

			WaterSplash.transform.rotation = Quaternion.identity;

			if (_hosing) {
				Mathr.SeekLinear(ref _hoseTimer, _targetScale, 5 * RTime.SmoothDelta);
				UpdateScale();
				if (_fadeTimer < 1) {
					Mathr.SeekLinear(ref _fadeTimer, 1, 5 * RTime.SmoothDelta);
					UpdateOpacity();
				}
			} else {
				if (_fadeTimer > 0) {
					if (Mathr.SeekLinear(ref _fadeTimer, 0, 10 * RTime.SmoothDelta)) {
						WaterBeam.SetActive(false);
					}
					UpdateOpacity();
				}
				if (_hoseTimer > 0) {
					Mathr.SeekLinear(ref _hoseTimer, 0, 10 * RTime.SmoothDelta);
					UpdateScale();
				}
			}
		}

		private void UpdateScale() {
			WaterBeam.transform.localScale = new Vector3(_hoseTimer, _hoseTimer, 1);
		}

		private void UpdateOpacity() {
			WaterBeam.OpacityPercent = _fadeTimer;
			// The splash stays invisible until the beam is 75% faded in and is fully opaque at
			// 100%; a fade of 0.875 gives 0.5.
			WaterSplash.OpacityPercent = Mathr.Clamp01(_fadeTimer * 4 - 3);
		}
	}
}
