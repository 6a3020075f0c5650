/*
 * Gates an action behind a random digit code. Each activation draws a new digit per field and
 * shows its localized name, and the user must click the matching digit buttons in order. A full
 * correct entry plays the unlock sound and reports true through OnDone. Any wrong click reports
 * false and closes the popup. While shown, the global GUI hit mask is limited to GuiLayer3 until
 * Hide restores it, and Update deactivates the object once the closing animation ends.
 */
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Behaviours;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using UnityEngine;
using GuiControl = Rapid.Unity.Gui.Control;

namespace ZalteVio {
public class ParentLockedPopup : MonoExtended, IGuiEventReciever {
    public ParentControlUnlocked OnDone;

    /// <summary>
    /// Static reference
    /// </summary>
    public static ParentLockedPopup Instance = null;

    public Scale9Quad Window;
    public EaseAnimator2 Animator;
    public ColorTweener Fade;
    int[] _codes;
    int _position;
    public TextMesh[] CodeNameFields;
    public TextMesh[] CodeFields;

    public AudioReference ClickSound;
    public AudioReference FailSound;
    public AudioReference UnlockSound;

    private int _prevHitMask = -1;
    private bool _hide;


    public static void Show(ParentControlUnlocked onDone) {
        Instance.ShowPopup(onDone);
    }

    protected override void Awake() {
        base.Awake();
        Instance = this;
        SetActive(false);
        ClickSound.Initialize();
        FailSound.Initialize();
        UnlockSound.Initialize();
    }

    /// <summary>
    /// Every activation, including the one from ShowPopup, resets the entry, so each opening asks
    /// for a new code.
    /// </summary>
    public override void SetActive(bool active) {
        base.SetActive(active);
        if (active) {
            _hide = false;
            Reset();
        }
    }

    void Reset() {
        // The array is allocated once, sized from CodeNameFields; CodeFields needs at least as
        // many entries.
        if (_codes == null)
            _codes = new int[CodeNameFields.Length];

        _position = 0;
        for (int i = 0; i < CodeNameFields.Length; i++) {
            _codes[i] = UnityEngine.Random.Range(0, 9);
            // The field shows the localized text stored under the digit's string, such as key "3",
            // not the digit itself.
            CodeNameFields[i].text = LanguageDatabase.GetText(_codes[i].ToString());
            CodeFields[i].text = string.Empty;
        }
    }

    // Update is called once per frame
    void Update() {
        if (_hide) {
            if (!Animator.IsPlaying)
                SetActive(false);
            return;
        }
    }

    public void ShowPopup(ParentControlUnlocked onDone) {
        _prevHitMask = GuiControl.HitMask;
        GuiControl.HitMask = Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer3"), true);

        OnDone = onDone;
        _hide = false;
        enabled = true;
        Animator.Play(0, false, 0.01f);
        Fade.DisableWhenDone = false;
        Fade.In();
        SetActive(true);
    }
    public void Hide() {
        Fade.DisableWhenDone = true;
        Fade.Out();
        Animator.Play(0, true, 0f);
        GuiControl.HitMask = _prevHitMask;
        _prevHitMask = -1;
        _hide = true;
    }

    #region Gui events

    public void OnClick(IGuiClickable sender, WorldPointer pointer) {
        
        // Only the first character of the button's name is read as the digit, while the whole name
        // is written into the field.
        int code = sender.Name[0].ToDigit();
        if (code == _codes[_position]) {
            CodeFields[_position].text = sender.Name;
            _position += 1;
            if (_position >= CodeFields.Length) {
                UnlockSound.Play();
                Hide();
                OnDone(true);
            } else {
                ClickSound.Play();
            }
        } else {
            FailSound.Play();
            OnDone(false);
            Hide();
        }
    }

    public void OnSubmit(TextInput sender) {
    }

    public void OnSnap(ScrollList sender) {
    }

    #endregion

}
}
