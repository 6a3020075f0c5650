/*
 * Moves a catching net with a drag pointer and plays its "catch" animation until that animation
 * state is no longer enabled, then clears the pointer and deactivates itself. Drag stores the
 * pointer and activates the object. OnEnable restarts the animation and snaps the net to the
 * pointer without turning it. Each frame Update follows the pointer and lets fast leftward drags
 * speed up the animation. UpdateDragPosition mirrors the net to face the direction it moves.
 */
using Rapid;
using Rapid.Unity;
using Rapid.Sprites;
using Rapid.Input;
using UnityEngine;

public class Game2BugCatcher : MonoExtended
{
    public Vector3 Offset;

    public Transform Net;

    public Animation _animation;
    AnimationState _catchAnim;

    public override void CacheComponents()
    {
        base.CacheComponents();

        // Must run before OnEnable or Update use _catchAnim, since both read it without a null
        // check.
        _catchAnim = _animation["catch"];
    }

    void OnEnable()
    {
        ResetAnimation();

        if (DragPointer != null)
        {
            // Passing false places the net at the pointer without turning it, because the previous
            // position may come from an earlier drag.
            UpdateDragPosition(false);
        }
    }
    public InputPointer DragPointer = null;
    public void Drag(InputPointer pointer)
    {
        DragPointer = pointer;
        SetActive(true);
    }

    public float NetRadius = 80;
    public float AnimationSpeedScale = 1;

   	private void ResetAnimation()
    {
        _catchAnim.time = 0;
        // Restores the base speed, which Update may have raised during an earlier drag.
        _catchAnim.speed = AnimationSpeedScale;
        _catchAnim.enabled = true;
        _catchAnim.weight = 1;
    }

	// Update is called once per frame
	void Update()
    {
		if(DragPointer != null)
        {
            if(DragPointer.State == ActionState.Up)
            {
                DragPointer = null;
                return;
            }

            // Speed is the leftward screen delta as a fraction of screen width, times 10 and the
            // scale. For example, -96 px on a 960 px screen with scale 1 gives 1.0. It only ever
            // raises the speed, so the animation never slows mid-drag.
            if (DragPointer.ScreenDelta.x < 0 && ((DragPointer.ScreenDelta.x.Abs() / Screen.width * 10 * AnimationSpeedScale) > _catchAnim.speed))
            {
                _catchAnim.speed = DragPointer.ScreenDelta.x.Abs() / Screen.width * 10 * AnimationSpeedScale;
            }

            UpdateDragPosition();
        }

        // Ending the animation releases the pointer and hides the catcher even while the player is
        // still dragging.
        if(!_catchAnim.enabled)
        {
            DragPointer = null;

            SetActive(false);
        }
    }

    bool _flipped = false;
    void UpdateDragPosition(bool changeDir = true)
    {
        // Once the animation has ended the net stays where it is, so a later pointer does not move
        // it.
        if(!_catchAnim.enabled)
        {
            return;
        }

        Vector3 dest = Camera.main.ScreenToWorldPoint(DragPointer.ScreenPosition);
        dest += Offset;
        // Pins the net to the sprite plane, whatever depth the camera conversion returned.
        dest.z = 0;

        var lastPos = transform.position;
        transform.position = dest;

        if(!changeDir)
        {
            return;
        }

        var delta = dest - lastPos;
        // Moves of 12 world units or less keep the current facing, which stops the net flipping
        // back and forth on small jitters. A move beyond 12 turns it 180 degrees about Y when
        // moving left, or back to identity when moving right.
        if(delta.x.Abs() > 12f)
        {
            if (_flipped && delta.x > 12f)
            {
                _flipped = false;
                transform.rotation = Quaternion.identity;
            }
            else if(!_flipped && delta.x < -12f)
            {
                _flipped = true;
                transform.rotation = Quaternion.Euler(0, 180, 0);
            }
        }
    }
}
