// Stand-in for the Unity engine (UnityEngine): AnimationCurve (Hermite keyframe curve). Only the members the project's code calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		readonly List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			if (keys != null) this.keys = keys;
		}

		public AnimationCurve() { }

		public WrapMode postWrapMode { get; set; }

		// A copy: edits come back only through the setter.
		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set
			{
				m_Keys.Clear();
				m_Keys.AddRange(value);
				m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		// Returns the index of the added key, or -1 when a key already sits at that time.
		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
			if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
			m_Keys.Insert(i, key);
			return i;
		}

		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if (n == 0) return 0f;
			if (n == 1) return m_Keys[0].value;
			float start = m_Keys[0].time, end = m_Keys[n - 1].time;
			if (time > end) time = Wrap(time, start, end, postWrapMode);
			// Any time before the first key gives that key's value, since this stub has no
			// preWrapMode, unlike Unity, where the curve wraps by it when it is set.
			if (time <= start) return m_Keys[0].value;
			if (time >= end) return m_Keys[n - 1].value;
			int k = 1;
			while (m_Keys[k].time < time) k++;
			Keyframe k0 = m_Keys[k - 1], k1 = m_Keys[k];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (time - k0.time) / dt;
			float s2 = s * s, s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		static float Wrap(float time, float start, float end, WrapMode mode)
		{
			float len = end - start;
			if (len <= 0f) return start;
			switch (mode)
			{
				case WrapMode.Loop:
					{
						float r = (time - start) % len;
						if (r < 0f) r += len;
						return start + r;
					}
				case WrapMode.PingPong:
					{
						float r = (time - start) % (2f * len);
						if (r < 0f) r += 2f * len;
						return start + (r <= len ? r : 2f * len - r);
					}
				default:
					return time;
			}
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}
}
