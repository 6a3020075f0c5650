using UnityEngine;

namespace Rapid.Sprites {
    /// <summary>
    /// Serializable so it can be edited as a field of the component below.
    /// </summary>
    [System.Serializable]
    public sealed class SpriteCameraSetting {
        //the camera that the sprites originaly were adjusted to.
        public Camera ReferenceCamera;
        /// <summary>
        /// world-unit to pixel ratio where we use an orthographic camera.
        /// </summary>
        public float PixelsPerUnit = 32f;
        /// <summary>
        /// The scale factor to give to the sprite renderer based off the pixelPerUnit setting.
        /// </summary>
        private float _scale = 1f;

        /// <summary>
        /// Scale stays 1 until UpdateScale runs; constructors never compute it.
        /// </summary>
        public SpriteCameraSetting() { }
        public SpriteCameraSetting(float pixelsPerUnit) {
            PixelsPerUnit = pixelsPerUnit;
        }
        public SpriteCameraSetting(Camera c) {
            ReferenceCamera = c;
        }
        public SpriteCameraSetting(float pixelsPerUnit, Camera c) {
            PixelsPerUnit = pixelsPerUnit;
            ReferenceCamera = c;
        }

        /// <summary>
        /// Scale that the sprite renderer should have that makes it act like a pixel per unit setting.
        /// </summary>
        public float Scale { get { return _scale; } }

        /// <summary>
        /// recalculates the _scale value
        /// </summary>
        public void UpdateScale() {
            // Must be called after PixelsPerUnit changes; for example 32 gives 0.03125. Zero gives
            // infinity.
            _scale = 1f / PixelsPerUnit;
        }
    }
}
