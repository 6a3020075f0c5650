/*
 * Pooled per-particle state for a 2D sub-emitting effect: the emitter to fire, motion and rotation
 * values, and an emission timer with its interval, all hidden from the inspector.
 */
using UnityEngine;
using Rapid;
using Rapid.Unity;

namespace Rapid.Unity
{
    [AddComponentMenu("Rapid/Effects/Sub Emitter Particle 2D")]
    public sealed class SubEmitterParticle2 : PooledObject
    {
        [HideInInspector]
        public IEffectSpawner Emitter;
        [HideInInspector]
        public Vector3 Velocity = Vector3.zero;
        [HideInInspector]
        public float LifeTime = 0f;
        [HideInInspector]
        public float Rotation2D = 0f;
        [HideInInspector]
        public float AngularVelocity = 0f;
        [HideInInspector]
        public float EmitTimer = 0f;
        [HideInInspector]
        public float Interval = 0.2f;

        /// <summary>
        /// Clears only the lifetime and timer; velocity, rotation, interval and emitter keep their
        /// values.
        /// </summary>
        public void Reset()
        {
            LifeTime = 0f;
            EmitTimer = 0f;
        }
    }
}
