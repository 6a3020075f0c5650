/*
 * Pooled obstacle that stays still until Hit, then flies off. Hit gives it a velocity and a tilt
 * and enables Update, which applies gravity, moves it, blinks its sprite and despawns it after two
 * seconds. Spawn puts it back in the still, unhit state for reuse.
 */
using Rapid;
using Rapid.Sprites;
using Sprite = Rapid.Sprites.Sprite;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio.Movies
{
    public class Game5Obstacle : PooledObject
    {
        [SerializeField]
        float radius = 10f;
        /// <summary>
        /// Matches the default radius of 10; CacheComponents recomputes it from the serialized
        /// radius.
        /// </summary>
        float _radsqr = 100f;

        const float Gravity = 3000f, BlinkInterval = 0.1f;

        bool _hit;
        Sprite _sprite;
        float _blinkTimer, _timer;
        Vector3 _velocity;

        public float RadiusSquared { get { return _radsqr; } }

        public override void CacheComponents()
        {
            base.CacheComponents();
            _sprite = GetComponent<Sprite>();
            _radsqr = radius * radius;
        }

        public override void Spawn()
        {
            base.Spawn();

            _hit = false;
            _sprite.renderer.enabled = true;
            // Update stays off until Hit enables it.
            enabled = false;
            _velocity = Vector3.zero;
            transform.rotation = Quaternion.identity;
        }

        public void Hit(Vector2 vel)
        {
            _hit = true;
            _velocity = vel;
            _timer = 0f;
            enabled = true;

            transform.rotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(15f, 55f));
        }

        void Update()
        {
            if (!_hit)
                return;

            var rd = RTime.Delta;
            _blinkTimer += rd;

            // Gravity of 3000 per second² turns an upward speed of 500 to 1000 into a fall after
            // about 0.17 to 0.33 s.
            _velocity.y -= Gravity * rd;
            transform.position += _velocity * rd;

            // Visible while the timer is under 0.15 s and hidden under 0.1 s, but subtracting only
            // 0.1 carries 0.05 over, so the sprite shows for about 0.15 s and hides for about 0.05
            // s.
            if (_blinkTimer > (_sprite.renderer.enabled ? 0.15f : BlinkInterval))
            {
                _blinkTimer -= BlinkInterval;
                _sprite.renderer.enabled = !_sprite.renderer.enabled;
            }

            _timer += rd;

            if (_timer > 2f)
                DeSpawn();
        }
    }
}
