/*
 * Tracks whether the mouse is over the control by testing its bounds every frame. It fires OnHover
 * once on entering and OnLeave once on leaving. LastHovered points at the control last entered and
 * is cleared only by that same control.
 */
using UnityEngine;
using Rapid.Input;
using Rapid;

namespace Rapid.Unity.Gui
{
  /// <summary>
  /// A GUI control that tracks whether the mouse is over it.
  /// </summary>
  [AddComponentMenu("Rapid/Gui/Hover Button")]
  public class HoverControl : Control, IGuiHoverable
  {
    public static HoverControl LastHovered = null;

    public AudioReference HoverSound;
    public AudioReference LeaveSound;

    private bool _isOver;
    public bool IsOver
    {
      get { return _isOver; }
    }

    protected virtual void Update()
    {
      // Checking _isOver first makes the hover sound play once per entry, not every frame.
      if (Touches(UnityEngine.Input.mousePosition))
      {
        if (!_isOver) OnHover();
      }
      else
      {
        if (_isOver) OnLeave();
      }
    }

    public virtual void OnHover()
    {
      _isOver = true;
      LastHovered = this;
      HoverSound.Play();
    }

    public virtual void OnLeave()
    {
      _isOver = false;
      if (LastHovered == this) LastHovered = null;
    }

  }
}
