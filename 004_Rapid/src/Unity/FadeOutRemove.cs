using System;
using UnityEngine;

namespace Rapid.Unity {
	/// <summary>
	/// Fade out and remove script.
	/// </summary>
	public class FadeOutRemove : PooledObject, IEffect {
		/// <summary>
		/// The duration.
		/// </summary>
		public float Duration = 4f;

		private IColorable _colorObj;

		/// <summary>
		/// The start color.
		/// </summary>
		public Color32 StartColor;

		/// <summary>
		/// The end color.
		/// </summary>
		public Color32 EndColor;

		#region IEffect implementation

		/// <summary>
		/// Gets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public string Id { get { return name; } }

		/// <summary>
		/// Gets a value indicating whether this <see cref="Rapid.Unity.FadeOutRemove"/> one shot.
		/// </summary>
		/// <value><c>true</c> if one shot; otherwise, <c>false</c>.</value>
		public bool OneShot { get { return true; } }

		/// <summary>
		/// Gets the minimum life time.
		/// </summary>
		/// <value>The minimum life time.</value>
		public float MinLifeTime { get { return Duration; } }

		/// <summary>
		/// Gets the max life time.
		/// </summary>
		/// <value>The max life time.</value>
		public float MaxLifeTime { get { return Duration; } }

		/// <summary>
		/// Gets the life time.
		/// </summary>
		/// <value>The life time.</value>
		public float LifeTime { get { return Duration; } }

		/// <summary>
		/// Gets the instances.
		/// </summary>
		/// <value>The instances.</value>
		public int Instances { get { return 1; } }

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <returns>The instance.</returns>
		/// <param name="index">Index.</param>
		public GameObject GetInstance(int index) {
			return gameObject;
		}

		public override void CacheComponents() {
			base.CacheComponents();
			_colorObj = this.GetInterface<IColorable>();
		}

		#endregion

		protected override void Awake() {
			base.Awake();
			// Cached reciprocal turns the fade into a multiply each frame; Duration must be
			// non-zero.
			_durationK = 1f / Duration;
		}

		#region implemented abstract members of PooledObject

		/// <summary>
		/// Spawn this instance.
		/// </summary>
		public override void Spawn() {
			base.Spawn();
			_timer = Duration;
			_colorObj.Tint = StartColor;
			_state = State.Fadeout;
		}

		#endregion

		private float _durationK = 0.25f;
		private float _timer = 0f;

		private State _state = State.Fadeout;

		/// <summary>
		/// Sets the visible.
		/// </summary>
		/// <param name="visible">If set to <c>true</c> visible.</param>
		public void SetVisible(bool visible) {
			// Looked up on every call rather than cached.
			IRenderable renderable = this.GetInterface<IRenderable>();
			if (renderable != null)
				renderable.RenderEnabled = visible;
		}

		private void Update() {
			// Uses the smoothed frame delta; non-positive deltas freeze both the delay and the
			// fade.
			float delta = RTime.SmoothDelta;
			if (delta <= 0f)
				return;
			_timer -= delta;
			switch (_state) {
				case State.Delay:
					if (_timer <= 0) {
						SetVisible(true);
						// Spawn resets the timer to Duration and switches to Fadeout, so the fade
						// starts only after the delay ends.
						Spawn();
					}
					break;
				case State.Fadeout:
					// The timer counts down, so the factor goes from 1 at spawn to 0 at the end;
					// with Duration 4 and 1 second left the factor is 0.25.
					_colorObj.Tint = ColorExtensions.Lerp(_timer * _durationK, EndColor, StartColor);
					if (_timer <= 0) {
						DeSpawn();
					}
					break;
			}
		}

		/// <summary>
		/// Lock Z on spawn
		/// </summary>
		public bool LockZ = true;

		/// <summary>
		/// Sets the position.
		/// </summary>
		/// <param name="position">Position.</param>
		public void SetPosition(Vector3 position) {
			// Keeps the current depth so 2D draw ordering by Z is not lost when spawning at a
			// caller's position.
			if (LockZ)
				position.z = transform.localPosition.z;
			transform.localPosition = position;
		}

		/// <summary>
		/// Spawn the specified position.
		/// </summary>
		/// <param name="position">Position.</param>
		public override void Spawn(Vector3 position) {
			SetPosition(position);
			Spawn();
		}

		/// <summary>
		/// Spawn the specified position and rotation.
		/// </summary>
		/// <param name="position">Position.</param>
		/// <param name="rotation">Rotation.</param>
		public void Spawn(Vector3 position, Quaternion rotation) {
			SetPosition(position);
			transform.rotation = rotation;
			Spawn();
		}

		/// <summary>
		/// Spawns the delayed.
		/// </summary>
		/// <param name="position">Position.</param>
		/// <param name="rotation">Rotation.</param>
		/// <param name="delay">Delay.</param>
		public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay) {
			SetPosition(position);
			transform.rotation = rotation;
			_timer = delay;
			_state = State.Delay;
			SetVisible(false);
			// Activated but hidden until the delay runs out in Update.
			SetActive(true);
		}

		/// <summary>
		/// Spawns the delayed.
		/// </summary>
		/// <param name="position">Position.</param>
		/// <param name="rotation">Rotation.</param>
		/// <param name="delay">Delay.</param>
		/// <param name="intensity">Intensity.</param>
		public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay, float intensity) {
			SetPosition(position);
			transform.rotation = rotation;
			_timer = delay;
			_state = State.Delay;
			SetVisible(false);
			SetActive(true);
		}

		/// <summary>
		/// Spawns the intensity.
		/// </summary>
		/// <param name="position">Position.</param>
		/// <param name="intensity">Intensity.</param>
		public void SpawnIntensity(Vector3 position, float intensity) {
			SetPosition(position);
			Spawn();
			// Overrides the timer set by Spawn; the fade factor still uses 1/Duration, so an
			// intensity below 1 starts part way through the colour ramp.
			_timer = Duration * intensity;
		}

		/// <summary>
		/// Spawns the intensity.
		/// </summary>
		/// <param name="position">Position.</param>
		/// <param name="rotation">Rotation.</param>
		/// <param name="intensity">Intensity.</param>
		public void SpawnIntensity(Vector3 position, Quaternion rotation, float intensity) {
			SetPosition(position);
			transform.rotation = rotation;
			Spawn();
			_timer = Duration * intensity;
		}

		/// <summary>
		/// Spawns the duration.
		/// </summary>
		/// <param name="position">Position.</param>
		/// <param name="duration">Duration.</param>
		public void SpawnDuration(Vector3 position, float duration) {
			SetPosition(position);
			Spawn();
			// The fade factor still uses 1/Duration, so a shorter duration starts the fade part
			// way through the colour ramp.
			_timer = duration;
		}

		/// <summary>
		/// Sets the intensity.
		/// </summary>
		/// <param name="intensity">Intensity.</param>
		public void SetIntensity(float intensity) {
			_timer = intensity * Duration;
		}

		/// <summary>
		/// Sets the duration.
		/// </summary>
		/// <param name="duration">Duration.</param>
		public void SetDuration(float duration) {
			_timer = duration;
		}

		/// <summary>
		/// Sets the delay.
		/// </summary>
		/// <param name="delay">Delay.</param>
		public void SetDelay(float delay) {
			_timer = delay;
			_state = State.Delay;
		}

		#region Nested type: State
		private enum State : byte {
			Delay,
			Fadeout
		}
		#endregion
	}
}
