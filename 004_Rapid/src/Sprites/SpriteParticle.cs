/*
 * Per-particle state for pooled sprite particles: motion, 2D spin, age and a timer for spawning
 * from a sub-emitter, plus the flags a pool reads to decide when an instance can be handed out
 * again.
 */
using UnityEngine;
using System;
using Rapid.Collections;
using Rapid.IO;
using Rapid.Xml;
using Object = System.Object;
using Rapid.Unity;

namespace Rapid.Sprites
{
    [AddComponentMenu("Rapid/Sprites/Sprite Particle")]
    public sealed class SpriteParticle : SpriteAnimated, Rapid.Unity.IPooled, Rapid.Unity.ICloneable
    {
        [HideInInspector]
        public SpriteParticleEmitter SubEmitter;
        [HideInInspector]
        public Vector3 Velocity = Vector3.zero;

        [HideInInspector]
        public float LifeTime = 0f;

        [HideInInspector]
        public float Rotation2D = 0f;

        [HideInInspector]
        public float AngularVelocity = 0f;

        [HideInInspector]
        public float SubTimer = 0f;

        [HideInInspector]
        public float SubInterval = 0.2f;

        public bool IsRecycable
        {
            // A particle can be recycled only when the inherited Active flag is off and no one has
            // reserved it.
            get { return !Active && !Reserved; }
        }

        public byte Priority
        {
            // Every sprite particle reports the same fixed priority of 128.
            get { return (byte)128; }
        }

        private bool _reserved = false; 
        public bool Reserved
        {
            get { return _reserved; }
            set { _reserved = value; }
        }

        public void Reset()
        {
            // Only the age and the sub-emitter timer are zeroed; velocity, rotation, angular
            // velocity and SubEmitter keep their old values until the emitter overwrites them.
            LifeTime = 0f;
            SubTimer = 0f;
        }
    }
}
