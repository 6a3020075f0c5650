using UnityEngine;

namespace Rapid.Unity
{
	/// <summary>
	/// One pooled voice of an AudioVariation: plays its AudioSource once or looped, optionally
	/// delayed, with the volume scaled by the variation's scale mode.
	/// </summary>
	[AddComponentMenu("Rapid/Audio/Audio Effect")]
	public class AudioEffect : MonoBehaviour, IEffect
	{
		internal AudioVolumeScaleMode _scaleMode = AudioVolumeScaleMode.Linear;

		private bool _paused = false;

		/// <summary>
		/// A voice is free when it is neither playing nor paused.
		/// </summary>
		public bool IsFree { get { return !_paused && !audio.isPlaying; } }

		public bool OneShot { get { return !audio.loop; } }
		public float MinLifeTime { get { return audio.clip != null ? audio.clip.length : 0f; } }
		public float MaxLifeTime { get { return MinLifeTime; } }

		public void Play(float volume)
		{
			Play(volume, 0f);
		}

		public void Play(float volume, float delay)
		{
			audio.loop = false;
			audio.volume = _scaleMode.ToVolume(volume);
			Begin(delay);
		}

		public void PlayLooped(float volume)
		{
			PlayLooped(volume, 0f);
		}

		public void PlayLooped(float volume, float delay)
		{
			audio.loop = true;
			audio.volume = _scaleMode.ToVolume(volume);
			Begin(delay);
		}

		public void Stop()
		{
			_paused = false;
			audio.Stop();
		}

		/// <summary>
		/// Pausing affects only a playing voice; resuming only a paused one.
		/// </summary>
		public void Pause(bool pause)
		{
			if (pause)
			{
				if (!audio.isPlaying) return;
				audio.Pause();
				_paused = true;
			}
			else if (_paused)
			{
				_paused = false;
				audio.Play();
			}
		}

		void Begin(float delay)
		{
			_paused = false;
			if (delay > 0f) audio.PlayDelayed(delay);
			else audio.Play();
		}

		#region IEffect

		public void SetIntensity(float intensity)
		{
			audio.volume = _scaleMode.ToVolume(intensity);
		}

		/// <summary>
		/// Stops the voice after the duration.
		/// </summary>
		public void SetDuration(float duration)
		{
			CancelInvoke("Stop");
			Invoke("Stop", duration);
		}

		public void SetDelay(float delay)
		{
			audio.Stop();
			audio.PlayDelayed(delay);
		}

		public void SpawnIntensity(Vector3 position, float intensity)
		{
			transform.localPosition = position;
			Play(intensity);
		}

		public void SpawnIntensity(Vector3 position, Quaternion rotation, float intensity)
		{
			transform.localRotation = rotation;
			SpawnIntensity(position, intensity);
		}

		public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay, float intensity)
		{
			transform.localPosition = position;
			transform.localRotation = rotation;
			Play(intensity, delay);
		}

		public void SpawnDuration(Vector3 position, float duration)
		{
			transform.localPosition = position;
			audio.loop = false;
			Begin(0f);
			SetDuration(duration);
		}

		#endregion
	}
}
