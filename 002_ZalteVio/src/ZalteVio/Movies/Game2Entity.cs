/*
 * Moves a pooled flying creature from left to right across the play area. It flies at a constant
 * horizontal speed that grows with the level, and it weaves up and down by easing its vertical
 * velocity toward randomly chosen targets. A creature that gets past the right edge costs the
 * player points and despawns.
 */
using System;
using System.Collections.Generic;
using Rapid;
using Rapid.Collections;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio.Movies
{
    public class Game2Entity : PooledObject
    {
        const float MinRandomX = 140;
        const float MaxRandomX = 250;

        const float MinRandomY = 25;
        const float MaxRandomY = 150;

        public const float XBound = 900;
        public const float YBound = 300;

        float _timer = 0f;
        Vector2 _velocity = Vector2.zero;
            /// <summary>
            /// Previous step's velocity, used to average movement over the step.
            /// </summary>
            Vector2 _oldVelocity = Vector2.zero;
        float _speedScale = 1.0f;
        float _speed = 80;
        
        float _targetYVelocity = 80;
        /// <summary>
        /// Rate in units per second squared at which vertical velocity approaches its target.
        /// </summary>
        float _yAcceleration = 150;

        const float MinYBound = -150;

        const float MinTime = 0.1f;
        const float MaxTime = 0.6f;

        List<SpriteEdit> _sprites;

        public override void Spawn()
        {
            base.Spawn();

            // Should move at level.
            _speedScale = (6 + Game2.Instance.Level) / 5.0f;

            _speed = UnityEngine.Random.Range(MinRandomX, MaxRandomX) * _speedScale;

            if(_sprites == null)
            {
                // The child sprites are looked up on the first spawn only, and the pooled object
                // reuses the list after that.
                _sprites = new List<SpriteEdit>(GetComponentsInChildren<SpriteEdit>());
            }

            if (_sprites != null)
            {
                foreach (var sprite in _sprites)
                {
                    sprite.Initialize();
                }
            }
        }

        void FixedUpdate()
        {
            var delta = RTime.Clock.FixedDelta;

            // Constant movement:
            _velocity.x = _speed;

            // Y-Axis bounds.
            float y = this.Position3.y;
            // Outside the vertical band, the target direction is turned back toward the band and
            // the velocity gets an immediate push of 150 units per second times delta.
            if(y > YBound)
            {
                _targetYVelocity = -Mathr.Abs(_targetYVelocity);
                _velocity.y -= MaxRandomY * delta;
            }
            else if(y < MinYBound)
            {
                _targetYVelocity = Mathr.Abs(_targetYVelocity);
                _velocity.y += MaxRandomY * delta;
            }

            if(_timer <= 0)
            {
                float newYVelocity = _velocity.y;
                // The target changes only once the stepping call returns true, and only while the
                // hold timer has run out.
                if (Mathr.SeekLinear(ref newYVelocity, _targetYVelocity, _yAcceleration * delta))
                {
                    if (y < MinYBound)
                    {
                        // Out of the band, the new target is a full-strength return: 150 times
                        // scale upward from below, or -150 times scale downward from above.
                        _targetYVelocity = MaxRandomY * _speedScale;
                    }
                    else if (y > YBound)
                    {
                        _targetYVelocity = MinYBound * _speedScale;
                    }
                    else
                    {
                        // Reverses direction. A creature heading down gets an upward target of 25
                        // to 150, otherwise a downward target of -25 to -150, both times the
                        // scale.
                        bool dirUp = _targetYVelocity < 0;
                        _targetYVelocity = UnityEngine.Random.Range(dirUp ? MinRandomY : -25, dirUp ? MaxRandomY : MinYBound) * _speedScale;
                    }
                    // Holds the new target for 0.1 to 0.6 seconds before the velocity is eased
                    // again.
                    _timer += UnityEngine.Random.Range(MinTime, MaxTime);
                }
                _velocity.y = newYVelocity;
            }
            else
            {
                _timer -= delta;
            }

            // Averages this step's and the last step's velocity, like a trapezoid, so the position
            // changes smoothly when the velocity jumps.
            var travel = (_velocity + _oldVelocity) * 0.5f * delta;
            _oldVelocity = _velocity;

            var pos = transform.position;
            pos.x += travel.x;
            pos.y += travel.y;

            transform.position = pos;

            // Crossing x = 900 means the creature escaped, so the player loses points.
            if (pos.x > XBound)
            {
                // Score decrease
                Game2.Instance.LosePoints();

                this.DeSpawn();
            }
        }
    }
}
