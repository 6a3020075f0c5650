/*
 * Shows a grid of flag buttons that sets the current language, then runs a one-shot callback.
 * Awake registers the static instance, prepares the sounds and the button pool, and lays out one
 * pooled button per enabled language. While open, Show and Hide limit the global GUI hit mask to
 * GuiLayer2, and Hide restores it. OnClick parses the clicked button's name back into a language.
 * This works because each button is named from its enum value.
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
public class LanguagePopup : MonoExtended, IGuiEventReciever {
    /// <summary>
    /// Static signleton
    /// </summary>
    public static LanguagePopup Instance = null;
    public LanguageDialogDone OnDone;

    public EaseAnimator2 Animator;
    public ColorTweener Fade;
    public AudioReference SelectSound;
    public AudioReference CancelSound;
    public Scale9Quad Container;

    public float AnchorYPos;
    public Transform Anchor;
    public PoolReference LangButtonPool;
    public Vector2 Inset;
    public Vector2 Spacing;
    public SystemLanguageExtended[] AvailableLanguages;
    /// <summary>
    /// Read by the same index as AvailableLanguages and FlagIcons, so all three arrays need
    /// matching entries.
    /// </summary>
    public bool[] EnabledLanguages;
    public string[] FlagIcons;
    public float ContainerWidth = 200;
    public int XColumns = 5;


    private int _prevMask = -1;

    public static void ShowPopup(LanguageDialogDone onDone) {
        Instance.OnDone = onDone;
        Instance.Show();
    }
    public void Show() {
        this.SetActive(true);
        this.enabled = false;


        Animator.Play(0, false, 0.01f);
        Fade.DisableWhenDone = false;
        Fade.In();
        this.SetActive(true);
        // The old mask is kept so Hide can give input back to the rest of the GUI.
        _prevMask = GuiControl.HitMask;
        GuiControl.HitMask = Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer2"), true);
    }
    public void Hide() {
        Fade.DisableWhenDone = true;
        Fade.Out();
        Animator.Play(0, true, 0);
        GuiControl.HitMask = _prevMask;
        _prevMask = -1;
    }

	// Update is called once per frame
	void Update () {
        if (!Animator.IsPlaying) {
            this.SetActive(false);
        }
	}
    protected override void Awake() {
        base.Awake();
        Instance = this;
        SelectSound.TryInitialize();
        CancelSound.TryInitialize();
        LangButtonPool.TryInitialize();
        SetActive(false);
        UpdateButtons();
    }
    [ContextMenu("Update buttons")]
    void UpdateButtons() {
        // Layout starts at the container's left edge at AnchorYPos, offset by Inset. Each button
        // is centred in a square cell: ContainerWidth / XColumns wide, plus Spacing.
        var tlpos = new Vector2(ContainerWidth * -0.5f, AnchorYPos) + Inset;
        Vector3 pos = tlpos;
        pos.z = -1f;

        float size_x = ContainerWidth / XColumns;
        var cell_size = new Vector2(size_x, size_x) + Spacing;

        pos += (Vector3)(cell_size * 0.5f);

        // Despawning and unreserving the earlier buttons first lets this context-menu command
        // rebuild the grid without piling up old ones.
        LangButtonPool.DespawnAndUnReserveAll();

        for (int i = 0; i < AvailableLanguages.Length; i++) {
            if (!EnabledLanguages[i])
                continue;
            var b = LangButtonPool.GetObject<LanguageButton>();
            b.Reserved = true;
            b.name = AvailableLanguages[i].ToString();
            b.FlagIcon.SetType(FlagIcons[i]);
            b.FlagButton.EventReciver = this;
            b.transform.SetParent(Anchor, pos);
            b.transform.localScale = Vector3.one;
            b.SetActive(true);

            // The row wraps once x reaches the right edge. Example: width 200, 5 columns, zero
            // Inset and Spacing give 40-wide cells centred at -80, -40, 0, 40 and 80. The next
            // step, 120, passes 100, so x returns to -80 and y drops by 40.
            pos.x += cell_size.x;
            if (pos.x >= -tlpos.x) {
                pos.x = tlpos.x + cell_size.x * 0.5f;
                pos.y -= cell_size.y;
            }
        }

    }

    public void OnClick(IGuiClickable sender, WorldPointer pointer) {
        switch (sender.Name) {
            case "close":
               CancelSound.Play();
                break;
            default:
                LanguageDatabase.CurrentLanguage = Enum<SystemLanguageExtended>.Parse(sender.Name);
                SelectSound.Play();
                break;
        }
        // The callback is cleared after it runs, so a later click without a new ShowPopup calls
        // nothing.
        Hide();
        if (OnDone != null)
            OnDone();
        OnDone = null;
    }

    public void OnSubmit(TextInput sender) {
    }

    public void OnSnap(ScrollList sender) {
    }

}
}
