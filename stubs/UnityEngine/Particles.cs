// Stand-in for the Unity engine (UnityEngine): legacy ParticleEmitter and ParticleSystem. Nothing is drawn; emitted particles are counted until their lifetime ends. Only the members the project's code calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		readonly List<float> _ends = new List<float>();

		public bool enabled { get; set; } = true;
		/// <summary>
		/// In Unity, an emitter with emit set spawns particles by itself every frame. Here
		/// particles appear only through Emit calls, and this flag changes nothing.
		/// </summary>
		public bool emit { get; set; } = true;
		public float minEnergy { get; set; } = 3f;
		public float maxEnergy { get; set; } = 3f;
		public float minEmission { get; set; } = 50f;
		public float maxEmission { get; set; } = 50f;
		public Vector3 worldVelocity { get; set; }
		public Vector3 localVelocity { get; set; }

		public int particleCount
		{
			get
			{
				_ends.RemoveAll(e => e <= Time.time);
				return _ends.Count;
			}
		}

		public void Emit() { Emit((int)Random.Range(minEmission, maxEmission)); }

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++) _ends.Add(Time.time + Random.Range(minEnergy, maxEnergy));
		}

		public void ClearParticles() { _ends.Clear(); }
	}

	public sealed class ParticleSystem : Component
	{
		readonly List<float> _ends = new List<float>();
		bool _playing = true;

		public float startLifetime { get; set; } = 5f;
		public bool enableEmission { get; set; } = true;
		public uint randomSeed { get; set; }
		public bool isPlaying { get { return _playing; } }

		public int particleCount
		{
			get
			{
				_ends.RemoveAll(e => e <= Time.time);
				return _ends.Count;
			}
		}

		/// <summary>
		/// Play and Stop only set isPlaying. A playing Unity system emits particles by itself, but
		/// here particles appear only through Emit.
		/// </summary>
		public void Play() { _playing = true; }
		public void Stop() { _playing = false; }
		public void Clear() { _ends.Clear(); }

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++) _ends.Add(Time.time + startLifetime);
		}
	}
}
