/*
 * Pins the transform to a viewport point of a camera, shifted by a pixel-scaled offset and a world
 * offset, with each axis optionally left where it is. The position is recomputed only in Awake,
 * Start, OnEnable or when UpdatePosition is called from outside.
 */
using Rapid;
using Rapid.Unity;
using Rapid.Unity.Gui;
using UnityEngine;

namespace ZalteVio
{
    public class CameraRelative : MonoExtended
    {
        /// <summary>
        /// Viewport coordinates, where (0,0) is bottom-left and (1,1) is top-right.
        /// </summary>
        public Vector2 Position;
        public Vector2 PixelOffset;
        public Vector2 WorldOffset;

        public Camera TargetCamera;
        public bool Local;
        public bool IgnoreX;
        public bool IgnoreY;
        public bool DisableOnStart;

        protected override void Awake()
        {
            base.Awake();

            UpdatePosition();
        }

        private void Start()
        {
            UpdatePosition();

            if (DisableOnStart)
            {
                enabled = false;
            }
        }

        private void OnEnable()
        {
            UpdatePosition();
        }

        public void UpdatePosition()
        {
            if (TargetCamera == null)
            {
                TargetCamera = this.AppropriateCamera;
            }

            if (TargetCamera == null) return;

            if (IgnoreX && IgnoreY) return;

            // Re-enables a disabled camera as a side effect before using it.
            if (!TargetCamera.enabled)
            {
                TargetCamera.enabled = true;
            }

            // Ignored axes and z keep their current value, read from the local or the world
            // position to match where the result is written.
            var pos = Local
                          ? this.transform.localPosition
                          : this.Position3;

            var worldPos = TargetCamera.ViewportToWorldPoint(Position);
            var orthoSize = TargetCamera.orthographicSize;
            // For example, orthographicSize 5 with pixelHeight 1000 makes each PixelOffset unit
            // worth 0.005 world units.
            var pixelSize = orthoSize/TargetCamera.pixelHeight;

            if (IgnoreX)
            {
                worldPos.x = pos.x;
            }
            else
            {
                worldPos.x += (PixelOffset.x*pixelSize + WorldOffset.x);
            }
            if (IgnoreY)
            {
                worldPos.y = pos.y;
            }
            else
            {
                worldPos.y += (PixelOffset.y*pixelSize + WorldOffset.y);
            }
            worldPos.z = pos.z;

            if (Local)
            {
                // With Local set, the point computed from the camera is written to localPosition
                // unchanged.
                this.transform.localPosition = worldPos;
            }
            else
            {
                this.transform.position = worldPos;
            }
        }
    }
}
