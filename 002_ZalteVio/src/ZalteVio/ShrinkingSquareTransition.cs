/*
 * An easing animator that, after each base update, moves T and D apart along y and L and R apart
 * along x. Each moves by the eased animation value times MoveScale.
 */
using Rapid;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio {
public class ShrinkingSquareTransition : EaseAnimator2 {
    public Transform T;
    public Transform L;
    public Transform R;
    public Transform D;
    public Vector2 MoveScale = new Vector2(1f, 1f);
    protected override void Awake() {
        ActivateOnPlay = true;
        base.Awake();
        SetActive(false);
    }

    private void UpdateAnim() {
        if (CurrentAnimation == null)
            return;
        // Example: an eased value of 0.5 with MoveScale (2, 3) puts T at y 1.5, D at -1.5, L at x
        // -1 and R at 1.
        float val = EaseMath.Animate(CurrentAnimation.ScaleEase, AnimationPercent, 0, 1f);

        T.localPosition = new Vector3(0, MoveScale.y * val, 0);
        D.localPosition = new Vector3(0, MoveScale.y * -val, 0);
        L.localPosition = new Vector3(MoveScale.x * -val, 0, 0);
        R.localPosition = new Vector3(MoveScale.x * val, 0, 0);

    }

    protected override void Update() {
        base.Update();
        UpdateAnim();
    }
}
}
