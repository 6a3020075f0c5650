/*
 * Turns a control's input into a click. On a press it marks the assigned pointer as down, then
 * clicks at once or, with ClickOnRelease, only if the pointer is released inside its bounds. A
 * click goes to the event receiver, plays the sound and releases the pointer.
 */
using Rapid.Input;
using UnityEngine;
using Rapid.Unity.Gui;
using Rapid;


namespace Rapid.Unity.Gui
{
  [AddComponentMenu("Rapid/Gui/Button")]
  public class Button : Control, IGuiClickable
  {
    public AudioReference ClickSound;

    public bool ClickOnRelease;
    public bool ErrorIfNull = true;

    protected virtual void Start()
    {
      ClickSound.TryInitialize(null);
    }

    public override void OnInput()
    {
      base.OnInput();
      _assignedInput.SetState(ActionState.Down);

      if (!ClickOnRelease) OnClick();
    }

    public override void Release(WorldPointer pointer)
    {
      if (ClickOnRelease && Touches(pointer.WorldPosition))
      {
        OnClick();
      }
      base.Release(pointer);
    }

    public virtual void OnClick()
    {
      if (_reciever == null)
      {
        if (ErrorIfNull)
          Debug.LogError("Button " + name + " has no reciever.");
        return;
      }

      _reciever.OnClick(this, _assignedInput);
      ClickSound.Play();

      // The pointer is freed after each click, so one press yields one click.
      _assignedInput.Release();
    }
  }
}
