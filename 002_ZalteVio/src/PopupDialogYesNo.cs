/*
 * Shows a text dialog with yes and no buttons and reports the choice once through a
 * DialogYesNoResult callback. Show sizes the background to the text and places both buttons just
 * below it with their labels. It then plays the open animation and fade in. OnClick reports the
 * button named "yes" or "no", then Hide reverses the animation and fades out. While the component
 * is enabled, Update deactivates the object once the animator is idle.
 */
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Behaviours;
using Rapid.Unity.Gui;
using UnityEngine;

/// <summary>
/// Local dialoggs
/// </summary>
public class PopupDialogYesNo : MonoExtended, IGuiEventReciever {
    public TextMesh Text;
    public EaseAnimator2 Animator;
    public ColorTweener Fade;
    public Vector2 BoundsExtend = new Vector2(60, 40);

    Scale9Quad _bgQuad;

    public Scale9Quad YesQuad;
    public TextMesh YesText;
    public Scale9Quad NoQuad;
    public TextMesh NoText;

    public bool IsSingleton = true;

    DialogYesNoResult _onResult;



    public static void ShowPopup(string text, DialogYesNoResult onResult, string yes = "yes", string no = "no") {
        Instance.Show(text, yes, no, onResult);
    }

    /// <summary>
    /// Statice single
    /// </summary>
    public static PopupDialogYesNo Instance = null;


    protected override void Awake() {
        base.Awake();
        if(IsSingleton)
            Instance = this;
        SetActive(false);
    }


    public override void CacheComponents() {
        base.CacheComponents();
        _bgQuad = GetComponent<Scale9Quad>();
    }


    // Update is called once per frame
    void Update() {
        if (!Animator.IsPlaying) {
            SetActive(false);
        }
    }

    public void Show(string text, string yes, string no, DialogYesNoResult onResult) {
        _onResult = onResult;
        Text.text = text;
        var t = Animator.transform;

        var ogPos = transform.localPosition;
        // The dialog is briefly activated off screen so the text renderer can be measured before
        // it is seen.
        transform.localPosition = new Vector3(-11111, 0, ogPos.z);
        t.localScale = Vector3.one;
        SetActive(true);
        _bgQuad.Size2 = Text.renderer.bounds.Bounds2().Size + BoundsExtend;
        transform.localPosition = ogPos;

        // Each button's y is set to minus half the background height minus the button's own
        // height, and its x is kept. Example: a 300x100 background gives hs.y 50, so a 40-high
        // button sits at y -90.
        var hs = _bgQuad.Size2 * 0.5f;
        YesQuad.transform.localPosition = new Vector3(YesQuad.transform.localPosition.x, -hs.y - YesQuad.Height, 0);
        YesText.text = yes;
        NoQuad.transform.localPosition = new Vector3(NoQuad.transform.localPosition.x, -hs.y - NoQuad.Height, 0);

        NoText.text = no;

        SetActive(true);
        
        enabled = false;
        Animator.Play(0, false, 0.01f);
        Fade.DisableWhenDone = false;
        Fade.In();
        SetActive(true);
    }
    public void Hide() {
        Fade.DisableWhenDone = true;
        Fade.Out();
        Animator.Play(0, true, 0f);
        // The callback is cleared so a later click cannot run it again; a click with no callback
        // set is ignored.
        _onResult = null;
    }

    #region IGuiEventReciever events

    public void OnClick(IGuiClickable sender, WorldPointer pointer) {
        if (_onResult == null)
            return;
        // A sender with any other name triggers no callback, but the dialog still closes.
        switch (sender.Name) {
            case "yes":
                _onResult(true);
                break;
            case "no":
                _onResult(false);
                break;
        }
        Hide();
    }

    public void OnSubmit(TextInput sender) {
    }

    public void OnSnap(ScrollList sender) {
    }

    #endregion
}
