/*
 * A pooled trampoline sprite. Bounce swaps to the bounce frame and enables Update, which restores
 * the static frame after 0.1 seconds and disables itself again. The Bounced flag is cleared on
 * every Spawn, so Game7 can boost from each spawned trampoline only once.
 */
using UnityEngine;

using Rapid;
using Rapid.Sprites;
using Rapid.Unity;

namespace ZalteVio.Movies
{
    public class Trampoline : PooledObject
    {
        public SpriteType StaticFrame;
        public SpriteType BounceFrame;

        Rapid.Sprites.Sprite _sprite;
        float _bounceTimer;
        bool _bounced;

        public bool Bounced { get { return _bounced; } }

        public override void CacheComponents()
        {
            base.CacheComponents();
            // The cached sprite is used by SetFrames, Update and Bounce.
            _sprite = GetComponent<Rapid.Sprites.Sprite>();
        }

        public override void Spawn()
        {
            base.Spawn();
            _bounced = false;
        }

        public void SetFrames(SpriteType staticFrame, SpriteType bounceFrame)
        {
            StaticFrame = staticFrame;
            BounceFrame = bounceFrame;
            // The static frame shows immediately, so a reused trampoline never keeps its bounce
            // frame.
            _sprite.SpriteType = StaticFrame;
        }

        void Update()
        {
            _bounceTimer -= RTime.Delta;
            if (_bounceTimer <= 0.0f)
            {
                _sprite.SpriteType = StaticFrame;
                enabled = false;
            }
        }

        public void Bounce()
        {
            _bounceTimer = 0.1f;
            _sprite.SpriteType = BounceFrame;
            _bounced = true;
            enabled = true;
        }
    }
}
