/*
 * Shows a loading overlay that plays its open animation on activation. When hidden, or when an
 * optional maximum duration runs out, it plays the animation in reverse and deactivates once the
 * animation stops.
 */
using Rapid;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio {
public class PopupLoader : MonoExtended {
    public EaseAnimator2 Animator;

    float _timer = 0;

    public static PopupLoader Instance = null;
    public static void Show() {
        Instance.SetActive(true);
    }
    public static void Show(float maxDuration) {
        Instance.SetActive(true);
        Instance.Duration = maxDuration;
    }
    public static void Hide() {
        Instance.HideAnim();
    }
    public float Duration { get { return _timer; } set { _timer = value; if (Duration > 0) enabled = true; } }

    protected override void Awake() {
        base.Awake();
        Instance = this;
        SetActive(false);
    }
    public override void SetActive(bool active) {
        if (active == Active)
            return;

        // Activation leaves the component disabled, so without a duration Update stays idle until
        // HideAnim enables it to wait for the reverse animation.
        enabled = false;
        _timer = 0;
        base.SetActive(active);
        if (active) {
            Animator.Play(0, false, 0.01f);
        }
    }

    public void HideAnim() {
        // Returns if the overlay is inactive, or if it is already closing: enabled with no time
        // left on the timer.
        if(!Active || (enabled && _timer <= 0))
            return;

        Animator.Play(0, true, 0.01f);
        enabled = true;
        _timer = 0;
    }
    void Update() {
        if (_timer > 0) {
            _timer -= RTime.Delta;
            if (_timer <= 0) {
                enabled = false;
                HideAnim();
            }
        } else if (!Animator.IsPlaying) {
            SetActive(false);

        }
    }

}
}
