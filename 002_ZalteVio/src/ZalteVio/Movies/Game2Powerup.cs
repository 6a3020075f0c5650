/*
 * Flies a pooled power-up jar along a ballistic arc from its spawn point and spins it faster the
 * higher its vertical speed. It despawns past the right edge or far below the screen.
 */
using System;
using Rapid;
using Rapid.Collections;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio.Movies
{
    public class Game2Powerup : PooledObject
    {
        const float Gravity = -3.0f;

        SpriteEdit _sprite;

        Vector2 _velocity = Vector2.zero;
        Vector2 _oldVelocity = Vector2.zero;

        public float RotationSpeed = 0.1f;

        public ParticleEmitter Emitter;

        public override void Spawn()
        {
            // Clears the trail left from its last use before the pooled object reappears.
            Emitter.ClearParticles();

            base.Spawn();

            // Launches right at 200 to 400 and up at 100 to 300 units per second.
            _velocity.x = UnityEngine.Random.Range(200f, 400f);
            _velocity.y = UnityEngine.Random.Range(100f, 300f);

            _sprite = _sprite ?? GetComponent<SpriteEdit>();
            _sprite.Initialize();
        }

        void FixedUpdate()
        {
            var delta = RTime.Clock.FixedDelta;

            // Gravity
            _velocity.y += Gravity;

            var travel = (_velocity + _oldVelocity) * 0.5f * delta;
            _oldVelocity = _velocity;

            var pos = transform.position;
            pos.x += travel.x;
            pos.y += travel.y;

            if(pos.x > 900 || pos.y < -800)
            {
                this.DeSpawn();
            }

            transform.position = pos;
            // Spin rate grows with vertical speed. For example, at a speed of 300 and the default
            // 0.1 it turns 100 degrees per second.
            transform.Rotate(0, 0, (_velocity.y + 700) * RotationSpeed * delta);
        }
    }
}
