using UnityEngine;

namespace Rapid.Unity {

  /// <summary>
  /// Pixel to world conversion for one camera, from its orthographic size and the screen height.
  /// </summary>
  public sealed class PixelCameraSettings {

    public Camera Camera;

    float _orthographicSize = 0f;
    float _pixelsToWorld = 1f;
    float _worldToPixels = 1f;

    public PixelCameraSettings(Camera camera) { Camera = camera; }

    /// <summary>
    /// True once the camera's orthographic size differs from the one the scale was computed for.
    /// </summary>
    public bool NeedsUpdate { get { return Camera != null && Camera.orthographicSize != _orthographicSize; } }

    public void UpdateScale(Point2 screen) {
      _orthographicSize = Camera.orthographicSize;
      // The orthographic size is half the view height in world units.
      _pixelsToWorld = _orthographicSize * 2f / screen.y;
      _worldToPixels = 1f / _pixelsToWorld;
    }

    public float PixelsToWorld(float pixels) { return pixels * _pixelsToWorld; }
    public Vector2 PixelsToWorld(Vector2 pixels) { return pixels * _pixelsToWorld; }
    public float WorldToPixels(float world) { return world * _worldToPixels; }
    public Vector2 WorldToPixels(Vector2 world) { return world * _worldToPixels; }

    /// <summary>
    /// Takes pixels measured from the screen center.
    /// </summary>
    public Vector2 ScreenToWorld(Vector2 screenCentric) {
      Vector3 p = Camera.transform.position;
      return new Vector2(p.x, p.y) + PixelsToWorld(screenCentric);
    }
  }
}
