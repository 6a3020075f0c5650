using System;
using Object = UnityEngine.Object;

using UnityEngine;
using Rapid.Unity.Behaviours;

namespace Rapid.Unity {
    /// <summary>
    /// Keyframe used for the simple easing keyframe animator.
    /// </summary>
    [Serializable]
    public sealed class EaseAnimationKeyframe2 {
        /// <summary>
        /// Defaults are the identity pose: no offset, unit scale, no rotation, opaque white.
        /// </summary>
        public Vector2 Position = Vector2.zero;
        public Vector2 Scale = Vector2.one;
        public float Rotation = 0;
        public Color32 Color = new Color32(255, 255, 255, 255);
    }
}
