// Stand-in for the Unity engine (UnityEngine): AudioSource, AudioClip, AudioListener. No sound is played; play state and time are kept. Only the members the project's code calls.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		bool _playing, _paused;
		float _startedAt, _pausedTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float panLevel { get; set; } = 1f;
		public int priority { get; set; } = 128;
		public AudioRolloffMode rolloffMode { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public bool bypassEffects { get; set; }
		public bool bypassListenerEffects { get; set; }

		float Elapsed()
		{
			if (!_playing) return 0f;
			if (_paused) return _pausedTime;
			return Mathf.Max(0f, (Time.realtimeSinceStartup - _startedAt) * Mathf.Abs(pitch));
		}

		public float time
		{
			get
			{
				float t = Elapsed();
				if (clip == null || clip.length <= 0f) return t;
				return loop ? t % clip.length : Mathf.Min(t, clip.length);
			}
			set
			{
				_startedAt = Time.realtimeSinceStartup - value / Mathf.Max(Mathf.Abs(pitch), 0.0001f);
				_pausedTime = value;
			}
		}

		public bool isPlaying
		{
			get
			{
				if (!_playing || _paused) return false;
				if (loop || clip == null) return _playing;
				return Elapsed() < clip.length;
			}
		}

		public void Play()
		{
			_playing = true;
			_paused = false;
			_startedAt = Time.realtimeSinceStartup;
		}

		public void Play(ulong delay) { PlayDelayed(delay / 44100f); }

		public void PlayDelayed(float delay)
		{
			Play();
			_startedAt += delay;
		}

		// As in Unity: a temporary object holds the voice and is destroyed when the clip is over.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, clip == null ? 0f : clip.length);
		}

		public void Stop()
		{
			_playing = false;
			_paused = false;
		}

		public void Pause()
		{
			if (!_playing || _paused) return;
			_pausedTime = Elapsed();
			_paused = true;
		}

		public void UnPause()
		{
			if (!_paused) return;
			_paused = false;
			_startedAt = Time.realtimeSinceStartup - _pausedTime / Mathf.Max(Mathf.Abs(pitch), 0.0001f);
		}
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; }
		public int samples { get; set; }
		public int frequency { get; set; } = 44100;
		public int channels { get; set; } = 1;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}

		public delegate void PCMReaderCallback(float[] data);
		public delegate void PCMSetPositionCallback(int position);

		/// <summary>
		/// The reader and position callbacks are dropped and never called, unlike Unity, which
		/// calls them to fill and seek the clip's data.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
		{
			return Create(name, lengthSamples, channels, frequency, stream);
		}
	}

	/// <summary>
	/// Setting pause here stops nothing, and AudioSource.isPlaying never reads it, unlike Unity,
	/// where it pauses the audio sources listening to it.
	/// </summary>
	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
}
