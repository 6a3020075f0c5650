// Stand-in for the Unity engine (UnityEngine): legacy Animation with its states and clips, Animator. Nothing is sampled; the states' play time runs with Time.time. Only the members the project's code calls.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> _states = new List<AnimationState>();
		List<string> _queue = new List<string>();

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in _states)
					if (s.name == name) return s;
				return null;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = this[newName];
			if (s == null) _states.Add(s = new AnimationState());
			s._owner = this;
			s.name = newName;
			s.clip = clip;
			if (this.clip == null) this.clip = clip;
		}

		// Queued clips start once nothing else plays.
		void RunQueue()
		{
			while (_queue.Count > 0)
			{
				foreach (AnimationState s in _states)
					if (s.enabled) return;
				string next = _queue[0];
				_queue.RemoveAt(0);
				Start(next);
			}
		}

		public bool isPlaying
		{
			get
			{
				RunQueue();
				foreach (AnimationState s in _states)
					if (s.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			RunQueue();
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		bool Start(string name)
		{
			AnimationState s = this[name];
			if (s == null)
			{
				Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState o in _states)
				if (o != s) o.enabled = false;
			s.time = 0f;
			s.weight = 1f;
			s.enabled = true;
			return true;
		}

		public bool Play()
		{
			if (clip == null) return false;
			foreach (AnimationState s in _states)
				if (s.clip == clip) return Play(s.name);
			return false;
		}

		public bool Play(string animation)
		{
			_queue.Clear();
			return Start(animation);
		}

		/// <summary>
		/// CrossFade here starts the state at once and drops fadeLength, stopping every other state
		/// that instant, where Unity fades the state in over fadeLength (0.3 seconds when not
		/// given) while the others fade out.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		/// <summary>
		/// This returns the named state itself, or null when the name is not found, where Unity
		/// plays and returns a new copy of the state made for the queue.
		/// </summary>
		public AnimationState PlayQueued(string animation)
		{
			_queue.Add(animation);
			RunQueue();
			return this[animation];
		}

		public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return PlayQueued(animation); }

		public void Stop()
		{
			_queue.Clear();
			foreach (AnimationState s in _states)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s == null) return;
			s.enabled = false;
			s.time = 0f;
		}

		public IEnumerator GetEnumerator() { return _states.ToArray().GetEnumerator(); }

		internal override void AfterClone()
		{
			List<AnimationState> states = _states;
			_states = new List<AnimationState>();
			foreach (AnimationState s in states)
			{
				AddClip(s.clip, s.name);
				this[s.name].CopyFrom(s);
			}
		}
	}

	public sealed class AnimationState
	{
		internal Animation _owner;
		bool _enabled;
		float _time, _stamp, _speed = 1f;
		WrapMode _wrapMode;

		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public float weight { get; set; }
		public float length { get { return clip == null ? 0f : clip.length; } }

		public WrapMode wrapMode
		{
			get
			{
				if (_wrapMode != WrapMode.Default) return _wrapMode;
				if (clip != null && clip.wrapMode != WrapMode.Default) return clip.wrapMode;
				return _owner == null ? WrapMode.Default : _owner.wrapMode;
			}
			set { _wrapMode = value; }
		}

		internal void CopyFrom(AnimationState s)
		{
			_enabled = s._enabled;
			_time = s._time;
			_stamp = s._stamp;
			_speed = s._speed;
			_wrapMode = s._wrapMode;
			weight = s.weight;
		}

		/// <summary>
		/// Only Loop and PingPong count as looping here, so a ClampForever state stops and rewinds
		/// at its length, unlike Unity, where it keeps playing on its last frame.
		/// </summary>
		bool Loops { get { WrapMode w = wrapMode; return w == WrapMode.Loop || w == WrapMode.PingPong; } }

		// Time runs from the last rebase; a clip that does not loop ends (and rewinds) at its length.
		void Settle()
		{
			if (!_enabled) return;
			float t = _time + (Time.time - _stamp) * _speed;
			_time = t;
			_stamp = Time.time;
			if (!Loops && (_speed >= 0f ? t >= length : t <= 0f))
			{
				_enabled = false;
				_time = 0f;
			}
		}

		public bool enabled
		{
			get { Settle(); return _enabled; }
			set { Settle(); _enabled = value; _stamp = Time.time; }
		}

		public float time
		{
			get { Settle(); return _time; }
			set { _time = value; _stamp = Time.time; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		public float speed
		{
			get { return _speed; }
			set { Settle(); _speed = value; }
		}
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public sealed class Animator : Behaviour
	{
		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool isPlaying { get; private set; } = true;

		public void StopPlayback() { isPlaying = false; }
	}

	public class RuntimeAnimatorController : Object { }
}
