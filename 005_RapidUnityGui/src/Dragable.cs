/*
 * Turns a held pointer into a drag once it has moved far enough in the allowed direction. OnInput
 * records the start position and the allowed direction. LateUpdate then polls while the pointer is
 * assigned: it starts the drag, calls Drag each frame once dragging, or releases when the mouse
 * button is up. It also releases when the pointer strays too far before the drag starts.
 */
using Rapid.Input;
using UnityEngine;
using Rapid;


namespace Rapid.Unity.Gui
{
  [AddComponentMenu("Rapid/Gui/Drag Limited")]
  public class Dragable : Control, IDragable
  {
    protected bool _dragging;
    public bool IsDragging
    {
      get { return _dragging; }
    }

    private Vector2 _startDrag = Vector2.zero;
    protected Vector2 _dragDirectionVector = Vector2.up;

    [SerializeField]
    protected float _minDragDelta = 0.1f;
    [SerializeField]
    protected float _maxDragDelta = 2f;

    [SerializeField]
    protected float _dragDirectionAngle = 0;
    [SerializeField]
    protected float _dragDirectionLimitDegrees = 0;


    public override void OnInput()
    {
      _assignedInput.SetState(ActionState.Down);
      _dragging = false;
      _startDrag = _assignedInput.WorldPosition;

      // The allowed direction is up, turned by a rotation built from _dragDirectionAngle.
      Quaternion q = Radians2.EulerDegreesZ(_dragDirectionAngle);
      _dragDirectionVector = q * UnityEngine.Vector3.up;
    }

    public override void Release(WorldPointer pointer)
    {
      ReleaseDrag();
    }

    protected virtual void LateUpdate()
    {
      if (_assignedInput.IsAssigned)
      {
        // The button state is read from the mouse directly, not from the assigned pointer.
        if (!UnityEngine.Input.GetMouseButton(0))
        {
          ReleaseDrag();
        }
        else
        {
          if (_dragging)
          {
            Drag();
          }
          else
          {
            // The pointer position is refreshed only while waiting for the drag to start; once
            // dragging, this method no longer calls Update.
            _assignedInput.Update();
            Vector2 delta = _assignedInput.WorldPosition - _startDrag;
            float dragSqrDistance = delta.sqrMagnitude;

            // Squared lengths avoid a square root. With the defaults of 0.1 and 2, a move of 0.05
            // keeps waiting, a move of 1.0 starts the drag and a move of 2.5 releases the pointer.
            if (dragSqrDistance > _maxDragDelta * _maxDragDelta)
            {
              ReleaseDrag();
            }
            else if (dragSqrDistance >= _minDragDelta * _minDragDelta)
            {
              // With a limit of 30, the drag starts only if the move is within 30 degrees of the
              // allowed direction; otherwise it keeps waiting until the pointer moves too far. A
              // limit of 0 allows any direction.
              if (_dragDirectionLimitDegrees > 0)
              {
                Vector3 delta3 = delta.normalized;
                if (Vector3.Angle(_dragDirectionVector, delta3) < _dragDirectionLimitDegrees)
                  StartDrag();
              }
              else
              {
                StartDrag();
              }

            }
          }
        }
      }
    }

    public virtual void StartDrag()
    {
      _dragging = true;
      _assignedInput.SetState(ActionState.Dragging);
    }

    public virtual void ReleaseDrag()
    {
      _dragging = false;
      _assignedInput.Release();
    }

    public virtual void Drag()
    { }
  }
}
