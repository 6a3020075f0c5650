/*
 * Drives SpriteAnimated components from this object's Animation component. CacheComponents
 * collects the sprites that GetComponentsRecursive finds, and while the animation is enabled and
 * playing, each Update makes every sprite refresh its animated properties.
 */
using System;
using System.Collections.Generic;

using Object = UnityEngine.Object;
using UnityEngine;
using Rapid.Unity;

namespace Rapid.Sprites {
    [AddComponentMenu("Rapid/Sprites/Sprite Animator")]
    public class SpriteAnimator : Unity.ComponentExtended {
        private List<SpriteAnimated> _sprites;
        private Animation _animator;

        public new Animation animation { get { return _animator; } }
        public List<SpriteAnimated> Sprites { get { return _sprites; } }

        public override void CacheComponents() {
            base.CacheComponents();

            _animator = GetComponent<Animation>();
            _sprites = _sprites ?? new List<SpriteAnimated>();
            // The list is reused and cleared, so repeated calls replace the sprites rather than
            // append them.
            _sprites.Clear();
            _sprites.AddRange(gameObject.GetComponentsRecursive<SpriteAnimated>());

            if (Application.isEditor) {
                foreach (var sprite in _sprites) sprite.EditorInitialize();
            }

            // Without an Animation the component disables itself, so Update never reads a null
            // _animator.
            if (_animator == null) enabled = false;
        }

        public void EditorInitialize() {
            CacheComponents();
        }

        public void CheckInitialized() {
            _animator = _animator ?? GetComponent<Animation>();
            // Rebuilds the sprite list only when it is missing or empty.
            if (_sprites == null || _sprites.Count == 0) CacheComponents();
        }

        private void Update() {
            if (!_animator.enabled || !_animator.isPlaying) return;

            UpdateAnimatedProperties();
        }

        public void UpdateAnimatedProperties() {
            foreach (var sprite in _sprites) {
                sprite.UpdateAnimatedProperties();
            }
        }
    }
}
