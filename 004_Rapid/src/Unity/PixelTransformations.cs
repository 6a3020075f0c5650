using UnityEngine;
using System;
using System.Collections.Generic;
using Rapid.Unity;

namespace Rapid.Unity {

  /// <summary>
  /// A service Utility that manages all camera scaling for pixel perfect graphics.
  /// </summary>
  public sealed class PixelTransformations {

#region Encapsulated Properties

  /// <summary>
  /// The size of the device's screen in pixels.
  /// </summary>
  public Vector2 ScreenSize { get { return _screenSize; } }
  Vector2 _screenSize = Vector2.zero;

  /// <summary>
  /// Half of <see cref="ScreenSize"/>.
  /// </summary>
  public Vector2 ScreenSizeOver2 { get { return _screenSizeOver2; } }
  Vector2 _screenSizeOver2 = Vector2.zero;

  /// <summary>
  /// The ratio of screen height to target height for the Cameras.
  /// </summary>
  public float CameraScale { get { return _cameraSizeScale; } }
  float _cameraSizeScale = 1.0f;
  
  /// <summary>
  /// The ratio between the target height and the device's screen height.
  /// </summary>
  public float ObjectScale { get { return _objectSizeScale; } }
  float _objectSizeScale = 1.0f; 
  
  /// <summary>
  /// Similar to <see cref="ObjectScale"/> but using the width of the target screen size.
  /// </summary>
  public float ObjectScaleX { get { return _objectSizeScaleX; } }
  float _objectSizeScaleX = 1.0f;
  
  float _baseAspectRatioScale = 1.0f;

  float _aspectRatioScale = 1.0f;

  /// <summary>
  /// One plus the difference between the screen aspect ratio and the base aspect ratio.
  /// </summary>
  public float AspectRatioScale { get { return 1.0f + (_aspectRatioScale - _baseAspectRatioScale); } }

  public float AspectRatioClamped {
    get {
      float delta = _aspectRatioScale - _baseAspectRatioScale;
      // Only a screen wider than the base aspect ratio yields a value above zero, and a narrower
      // or equal one returns exactly zero. With the 1024x768 base (about 1.333) and a 1920x1080
      // screen (about 1.778), delta is about 0.444, giving roughly 6.67.
      return delta > 0 ? delta * 15.000006f : 0f;
    }
  }


#endregion

  /// <summary>
  /// The list of Settings managed by this Unit.
  /// </summary>
  List<PixelCameraSettings> _settings = null;

  /// <summary>
  /// Retrieves the <see cref="PixelCameraSettings"/> for the given layer.
  /// </summary>
  PixelCameraSettings[] _layerLookup = null;

  /// <summary>
  /// The static instance.
  /// </summary>
  public static PixelTransformations Current = null;

  int _sourceScreenWidth = 1024;
  int _sourceScreenHeight = 768;

  /// <summary>
  /// Calling this again re-scans the cameras and rescales the existing instance instead of
  /// replacing it, so references to Current remain valid.
  /// </summary>
  public static void Initialize() {
    if (Current == null)
      Current = new PixelTransformations();
    else
      Current.Setup();
  }

  public static void Dispose() {
    // After this call Current is null, and every caller must call Initialize again before
    // converting anything.
    Current = null;
  }

  /// <summary>
  /// Automatically initializes itself.
  /// </summary>
  public PixelTransformations() { Setup(); }

  public void Setup() {
    SetupCameras();
    UpdateScale();
  }

  #region Converting

   /// <summary>
   /// Gets the conversion device for the given layer.
   /// </summary>
   public PixelCameraSettings GetConverter(int layer) { return layer >= 0 && layer < 32 ? _layerLookup[layer] : _layerLookup[0]; }
   
   /// <summary>
   /// Gets the conversion device for the given layer.
   /// </summary>
   public PixelCameraSettings GetConverter(uint layer) { return layer < 32 ? _layerLookup[layer] : _layerLookup[0]; }

   /// <summary>
   /// Gets the conversion device for the given layer.
   /// </summary>
   public PixelCameraSettings GetConverter(ushort layer) { return layer < 32 ? _layerLookup[layer] : _layerLookup[0]; }

   /// <summary>
   /// Gets the conversion device for the given layer.
   /// </summary>
   public PixelCameraSettings GetConverter(short layer) { return layer >= 0 && layer < 32 ? _layerLookup[layer] : _layerLookup[0]; }

   /// <summary>
   /// Gets the conversion device for the given layer.
   /// </summary>
   public PixelCameraSettings GetConverter(byte layer) { return layer < 32 ? _layerLookup[layer] : _layerLookup[0]; }

   /// <summary>
   /// Shifts the screen point to be relative to the screen center, then converts it to world coordinates.
   /// </summary>
   public Vector2 ScreenToWorld(Vector2 screenPosition, int layer) {
     // Screen positions count from the bottom-left corner, while the converters expect pixels
     // measured from the screen center. On an 800x600 screen, (400, 300) becomes (0, 0).
     return GetConverter(layer).ScreenToWorld(screenPosition - _screenSizeOver2);
   }

   /// <summary>
   /// Shifts the vector from Bottom Left to middle Middle. in pixels.
   /// </summary>
   public Vector2 ConvertToScreenCentric(Vector2 pixelCoordinates) {
     return pixelCoordinates - _screenSizeOver2;
   }
   
   #region Self

   /// <summary>
   /// Converts a distance measured in pixels to world units.  Depending on the camera settings.
   /// </summary>
   /// <param name="pixels">The distance in pixels to convert.</param>
   /// <param name="layer">The Layer the object resides in.</param>
   /// <returns>Distance in world units.</returns>
   public float PixelsToWorld(float pixels, int layer) {
     return (GetConverter(layer).PixelsToWorld(pixels));
   }

   /// <summary>
   /// Converts a distance measured in pixels to world units.  Depending on the camera settings.
   /// </summary>
   /// <param name="pixels">The distance in pixels to convert.</param>
   /// <param name="layer">The Layer the object resides in.</param>
   /// <returns>Distance in world units.</returns>
   public float PixelsToWorldRelative(float pixels, int layer) {
     // This multiplies by screen height divided by base height. At 1536 pixels high against a 768
     // base, the result is twice the plain PixelsToWorld value.
     return (GetConverter(layer).PixelsToWorld(pixels) * _cameraSizeScale);
   }

   /// <summary>
   /// Converts a distance measured in pixels to world units.  Depending on the camera settings.
   /// </summary>
   /// <param name="pixels">The distance in pixels to convert.</param>
   /// <param name="layer">The Layer the object resides in.</param>
   /// <returns>Distance in world units.</returns>
   public Vector2 PixelsToWorld(Vector2 pixels, int layer) {
     return (GetConverter(layer).PixelsToWorld(pixels));
   }

   /// <summary>
   /// Converts a distance measured in pixels to world units.  Depending on the camera settings.
   /// </summary>
   /// <param name="pixels">The distance in pixels to convert.</param>
   /// <param name="layer">The Layer the object resides in.</param>
   /// <returns>Distance in world units.</returns>
   public Vector2 PixelsToWorldRelative(Vector2 pixels, int layer) {
     return (GetConverter(layer).PixelsToWorld(pixels) * _cameraSizeScale);
   }

   /// <summary>
   /// Converts a distance measured in world units to pixel units.  Depending on the camera settings.
   /// </summary>
   /// <param name="world">The distance in world units to convert.</param>
   /// <param name="layer">The Layer the object resides in.</param>
   /// <returns>Screen distance in pixels.</returns>
   public float WorldToPixels(float world, int layer) {
     return (GetConverter(layer).WorldToPixels(world));
   }

   /// <summary>
   /// Converts a distance measured in world units to pixel units.  Depending on the camera settings.
   /// </summary>
   /// <param name="world">The distance in world units to convert.</param>
   /// <param name="layer">The Layer the object resides in.</param>
   /// <returns>Screen distance in pixels.</returns>
   public Vector2 WorldToPixels(Vector2 world, int layer) {
     return (GetConverter(layer).WorldToPixels(world));
   }

   /// <summary>
   /// Converts a world position to screen space, then rounds the value and converts it back.
   /// </summary>
   /// <param name="vector">Converts the value to world space.</param>
   public Vector2 PixelSnapWorldVector(Vector2 vector, int layer) {
     PixelCameraSettings converter = GetConverter(layer);
     // The value is halved before rounding and doubled after it, so the result always lands on an
     // even pixel count. For example, 7.4 pixels becomes 3.7, rounds to 4 and comes back as 8
     // pixels.
     Vector2 v = converter.WorldToPixels(vector) * 0.5f; v.x = Mathr.Round(v.x); v.y = Mathr.Round(v.y);
     return converter.PixelsToWorld(v * 2);
   }

   #endregion

  #endregion

   #region Global Conversions

   /// <summary>
   /// Calculates a full screen value based on pixel size mode.
   /// </summary>
   /// <returns>Applies a scalar.</returns>
   public float CalculateScale(float s, float orgSize, PixelSizeMode mode, bool x, int layer) {
     if (mode == PixelSizeMode.ScaleRelative)                return s * ObjectScale;
     else if (mode == PixelSizeMode.ScreenRelative)          return PixelsToWorld((x ? Screen.width : Screen.height) + s, layer);
     else if (mode == PixelSizeMode.ScreenPercent)           return PixelsToWorld((x ? Screen.width : Screen.height) * s, layer);
     else if (mode == PixelSizeMode.AspectRelative)          return s * AspectRatioScale;
     else if (mode == PixelSizeMode.AspectClamped)           return s + (s * AspectRatioClamped);
     else if (mode == PixelSizeMode.AbsolutePixels)          return PixelsToWorld(s, layer);
     else return orgSize;
   }

   /// <summary>
   /// Preset screen anchor positions converted to world units.
   /// </summary>
   public Vector2 GetWorldFromScreenAnchor(TextAnchor anchor, Vector2 pixelOffset, int layer) {
     return PixelsToWorld(GetScreenPosition(anchor) + pixelOffset, layer);
   }

   /// <summary>
   /// Calculates a position.
   /// </summary>
   public Vector2 CalculatePosition(Vector2 pos, PixelSizeMode x, PixelSizeMode y, int layer) {
     return new Vector2(CalculateScale(pos.x, pos.x, x, true, layer), CalculateScale(pos.y, pos.y, y, false, layer));
   }

   /// <summary>
   /// Preset screen anchor positions.
   /// </summary>
   public Vector2 GetScreenPosition(TextAnchor anchor) {
     // Any anchor not listed, including MiddleCenter, maps to the screen center (zero).
     return 
     anchor == TextAnchor.UpperRight ? _screenSizeOver2 :
     anchor == TextAnchor.UpperLeft ? new Vector2(-_screenSizeOver2.x, _screenSizeOver2.y) :
     anchor == TextAnchor.LowerLeft ? -_screenSizeOver2 : 
     anchor == TextAnchor.LowerRight ? new Vector2(_screenSizeOver2.x, -_screenSizeOver2.y) :
     anchor == TextAnchor.UpperCenter ? new Vector2(0, _screenSizeOver2.y) :
     anchor == TextAnchor.MiddleLeft ? new Vector2(-_screenSizeOver2.x, 0) :
     anchor == TextAnchor.MiddleRight ? new Vector2(_screenSizeOver2.x, 0) :
     anchor == TextAnchor.LowerCenter ? new Vector2(0, -_screenSizeOver2.y) : Vector2.zero;
   }

   /// <summary>
   /// Odd numbered screens can cause sprites to divide unevenly, which makes things such as
   /// pixel perfect text imperfect. This method returns an even assumed screen value.
   /// </summary>
   public Point2 EvenScreenSize() {
     int width = Screen.width;
     int height = Screen.height;
     // Odd sizes are rounded down by one pixel. 1023x767 becomes 1022x766, while even sizes pass
     // through unchanged.
     width = width % 2 != 0 ? width - 1 : width;
     height = height % 2 != 0 ? height - 1 : height;
     return new Point2(width, height);
   }
  
   #endregion

   #region Base Functions

   /// <summary>
   /// Called to update the environment.
   /// </summary>
   public void Update() {
    // Only settings flagged NeedsUpdate are recalculated here. UpdateCameraSizes recalculates all
    // of them unconditionally.
    for (int cnt = 0; cnt < _settings.Count; ++cnt) {
      PixelCameraSettings setting = _settings[cnt];
      if (setting.NeedsUpdate)
        setting.UpdateScale(new Point2(Screen.width, Screen.height));
    }
  }

  /// <summary>
  /// Forces all Cameras and sub systems to recalculate.
  /// </summary>
  public void UpdateScale() {
    // Screen.width and Screen.height are read once per call, so this must run again after a
    // resolution change or every derived scale goes stale.
    Vector2 baseRes = new Vector2((float)_sourceScreenWidth, (float)_sourceScreenHeight);
    _screenSize = new Vector2((float)Screen.width, (float)Screen.height);
    _screenSizeOver2 = _screenSize * 0.5f;
    _baseAspectRatioScale = baseRes.x / baseRes.y;
    // CameraScale and ObjectScale are reciprocals. A 1080-high screen gives 1.40625 and about
    // 0.711 respectively against the 768 base.
    _cameraSizeScale = _screenSize.y / baseRes.y;
    _objectSizeScale = baseRes.y / _screenSize.y;
    _objectSizeScaleX = baseRes.x / _screenSize.x;
    _aspectRatioScale = _screenSize.x / _screenSize.y;

    UpdateCameraSizes();
  }

  /// <summary>
  /// Called when the Camera object needs to be setup.
  /// </summary>
  public void SetupCameras() {
    _settings = new List<PixelCameraSettings>(32);
    _layerLookup = new PixelCameraSettings[32];

    Camera[] allCameras = Camera.allCameras;
    for (int cnt = 0; cnt < allCameras.Length; ++cnt) {
      Camera camera = allCameras[cnt];
      PixelCameraSettings settings = new PixelCameraSettings(camera);
      _settings.Add(settings);

      // A layer seen by several cameras maps to the last camera in Camera.allCameras order that
      // culls it. A layer that no camera culls stays null in the lookup.
      for (int i = 0; i < 32; ++i)
        if (Mask.GetFlagAt(camera.cullingMask, i)) 
          _layerLookup[i] = settings;
    }
  }

  /// <summary>
  /// Forces all the Cameras to recalculate their sizes.
  /// </summary>
  internal void UpdateCameraSizes() {
    // Settings are rebuilt when the list is empty, so this call relies on SetupCameras having run
    // at least once to create the list.
    if (_settings.Count <= 0) SetupCameras();
    Point2 screen = new Point2(Screen.width, Screen.height);
    for (int cnt = 0; cnt < _settings.Count; ++cnt) {
      _settings[cnt].UpdateScale(screen);
    }
  }

  #endregion

}}
