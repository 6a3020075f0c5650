/*
 * A serializable two-keyframe animation clip that turns a progress value into color, position,
 * rotation and scale by easing from a start keyframe to an end keyframe, with a separate ease type
 * per channel. Initialize should run before use outside the editor: it sets the link to the
 * following clip and refreshes the cached inverse length through the TimeLength setter.
 */
using UnityEngine;
using System;

namespace Rapid.Unity
{
  [Serializable]
  public class EaseAnimation2 : Rapid.Collections.IResource
  {
    [SerializeField]
    string name = "animation1";

    [SerializeField]
    EaseType easeType = EaseType.Linear;

    [SerializeField]
    EaseType _positionEase = EaseType.Linear;

    [SerializeField]
    EaseType _rotationEase = EaseType.Linear;

    [SerializeField]
    EaseType _scaleEase = EaseType.Linear;

    [SerializeField]
    EaseType _colorEase = EaseType.Linear;

    [SerializeField]
    float time = 1.0f;

    [SerializeField]
    EaseAnimationKeyframe2 startKey;
    [SerializeField]
    EaseAnimationKeyframe2 endKey;

    /// <summary>
    /// Cached reciprocal of time. It is refreshed only by the TimeLength setter, so it holds 0.1
    /// until that setter or Initialize runs.
    /// </summary>
    float _timeInverse = 0.1f;
    EaseAnimation2 _next = null;

    public string Name
    {
      get{return name;}
    }

    public string Id 
    {
      get{return name;}
    }

    public EaseType EaseType
    {
      get{return easeType;}
      set{easeType = value;}
    }

    public EaseType PositionEase
    {
      get{
        return _positionEase;
      }set{
        _positionEase = value;
      }
    }

    public EaseType RotationEase
    {
      get{
        return _rotationEase;
      }set{
        _rotationEase = value;
      }
    }

    public EaseType ScaleEase
    {
      get{
        return _scaleEase;
      }set{
        _scaleEase = value;
      }
    }

    public float TimeLength
    {
      get { return time; }
      set {
        time = value;
        // For example, a time of 0.5 caches 2. A time of 0 gives float infinity rather than an
        // exception.
        _timeInverse = 1 / time;
      }
    }

    public float TimeLengthInverse
    {
      // In the editor this is recomputed from time on each call, so inspector edits apply without
      // calling Initialize again.
      get { return Application.isEditor ? 1 / time : _timeInverse; }
    }

    public EaseAnimation2 Next
    {
      get { return _next; }
    }

    public EaseAnimationKeyframe2 StartKey{ get{return startKey;} }
    public EaseAnimationKeyframe2 Endkey{ get{return endKey;} }

    public void Initialize()
    {
      // Passes the existing link, so re-initializing keeps the chain intact.
      Initialize(_next);
    }

    public void Initialize(EaseAnimation2 next)
    {
      _next = next;
      // Assigns through the setter only to refresh _timeInverse from the serialized time.
      TimeLength = time;
      this.EaseType = easeType;
    }

    public Color32 GetColor(float percent)
    {
		// Color32.Lerp clamps its factor, so an ease that overshoots 1 stops at the end color.
		return Color32.Lerp(startKey.Color, endKey.Color, EaseMath.Animate(_colorEase, percent, 0, 1));
	}

    public Vector2 GetPosition(float percent)
    {
			// The eased factor is the first argument to Mathr.LerpUnclamped, followed by the start
			// and end values.
			float a = EaseMath.Animate(_positionEase, percent, 0, 1);
			return new Vector2(
				Mathr.LerpUnclamped(a, startKey.Position.x, endKey.Position.x),
				Mathr.LerpUnclamped(a, startKey.Position.y, endKey.Position.y)
			);
    }

    public float GetRotation(float percent)
    {
			// Eases straight between the two angles instead of producing a 0..1 factor first.
			return EaseMath.Animate (_rotationEase, percent, startKey.Rotation, endKey.Rotation);
    }

    public Vector2 GetScale(float percent)
    {
			float a = EaseMath.Animate(_scaleEase, percent, 0, 1);
			return new Vector2(
				Mathr.LerpUnclamped(a, startKey.Scale.x, endKey.Scale.x),
				Mathr.LerpUnclamped(a, startKey.Scale.y, endKey.Scale.y)
			);
    }

    public Vector2 GetDistanceVector()
    {
      // End minus start: (0,0) to (3,4) gives (3,4).
      return endKey.Position - startKey.Position;
    }
  }

}
