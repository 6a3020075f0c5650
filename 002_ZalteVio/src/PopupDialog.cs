/*
 * Shows a timed text popup and closes it with the reverse animation when the time runs out.
 * ShowPopup picks between two static instances, the error one or the normal one, which Awake
 * registers by IsError. Show parks the popup off screen and locks it. ShowRoutine sizes the
 * background to the laid-out text at the end of the frame, then restores the position and unlocks.
 * Update counts the timer down only while unlocked.
 */
using System.Collections;
using UnityEngine;
using Rapid;
using Rapid.Unity;
using Rapid.Sprites;

public class PopupDialog : MonoExtended {
    /// <summary>
    /// Static signleton
    /// </summary>
    public static PopupDialog Instance = null;
    public static PopupDialog ErrorInstance;

    float _timer = 0;
    public TextMesh Text;
    public EaseAnimator2 Animator;

    Scale9Quad _bgQuad;
    public bool IsError = false;

    public Vector2 BoundsExtend = new Vector2(60, 40);

    public bool IsSingleton = true;
    bool _updateBounds = false;
    Vector2 _size = Vector2.zero;
    bool _locked = false;
    Vector3 _localOrigin = Vector3.zero;
    
    public static void ShowPopup(string text, float duration, bool error = false) {
        if (error)
            ErrorInstance.Show(text, duration);
        else
            Instance.Show(text, duration);
    }
    protected override void Awake() {
        base.Awake();
        if (IsSingleton) {
            if (IsError)
                ErrorInstance = this;
            else
                Instance = this;
        }
        SetActive(false);
    }

    public override void CacheComponents() {
        base.CacheComponents();
        _bgQuad = GetComponent<Scale9Quad>();
    }


    // Update is called once per frame
    void Update () {
        // The size measured in ShowRoutine is applied again on the next Update through _size.
        if (_updateBounds) {
            _updateBounds = false;
            _bgQuad.Size2 = _size;
        }

        // While the layout wait is pending, the timer belongs to the previous popup.
        if (_locked)
            return;

        // A negative timer means the popup is closing: it stays active until the reverse animation
        // stops playing.
        if (_timer < 0f) {
            if (!Animator.IsPlaying) {
                SetActive(false);
            }
            return;
        }

        _timer -= RTime.Delta;
        if (_timer < 0f) {
            Animator.Play(0, true, 0f);
        }

    }

    public void Show(string text, float duration) {
        Text.text = text;	
        
        // A Show during a pending layout wait only swaps the text; the duration and the
        // measurement stay with the first call.
        if (_locked)
            return;
            _locked = true;
        var t = Animator.transform;

        _localOrigin = transform.localPosition;
        // The far-left position keeps the popup out of view while it is active only so its text
        // can be measured.
        transform.localPosition = new Vector3(-11111, 0, _localOrigin.z);
        t.localScale = Vector3.one;
        SetActive(true);
        this.StartCoroutine(ShowRoutine(duration));
  }
    public void Hide() {
        // With a zero timer, the next Update subtracts once more and plays the reverse animation.
        // The timer then goes negative, so the closing branch deactivates the popup.
        _timer = 0;
        Animator.Play(0, true, 0f);
    }


    IEnumerator ShowRoutine(float duration) {
        yield return new WaitForEndOfFrame();

        _bgQuad.Size2 = Text.renderer.bounds.Bounds2().Size + BoundsExtend;
        _size = _bgQuad.Size2;
        _updateBounds = true;

        _timer = duration;
        SetActive(true);

        Animator.Play(0, false, 0.01f);
        SetActive(true);

        transform.localPosition = _localOrigin;
        _locked = false;
    }
}
