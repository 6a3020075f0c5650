/*
 * Runs the garage screens as one state machine: picking a garage behind scrolling doors, fading in
 * and loading the chosen Garage asset, letting the player drag part and interior icons onto a car,
 * and handing off to a content menu, the driving game or another scene. OnClick starts each
 * transition by setting _state and playing EaseAnimator2 or ColorTweener animations. Update polls
 * those animations every frame and moves _state on once they stop. Buttons, icons and tab entries
 * come from object pools and are released by deactivating and unparenting them after their hide
 * animation ends. The chosen parts and interior are saved to PlayerPrefs under the garage's PrefId
 * before leaving the builder and read back when a garage loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rapid;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Behaviours;
using Rapid.Unity.Gui;
using UnityEngine;
using Gui = Rapid.Unity.Gui;
using Sprite = Rapid.Sprites.Sprite;

namespace ZalteVio.ToddlerGarage
{
    /// <summary>
    /// Every button this class shows gets EventReciver set to this instance, so their clicks arrive
    /// in OnClick. AssignPointer decides which raw pointers it claims while building.
    /// </summary>
    public class GarageScreen : MonoExtended, IPointerHandler, IGuiEventReciever
    {
        /// <summary>
        /// Smallest horizontal step between neighbouring tab entries. A sprite entry wider than
        /// this step minus 10 widens the step to its own width plus 10.
        /// </summary>
        private const float TabButtonSpacing = 190f;

        /// <summary>
        /// Width of the bottom button row, scaled from 1200 at a 4:3 aspect. If AspectRatio is 16:9
        /// (about 1.778), the ratio to 1.333 is 1.333, so the width is about 1600.
        /// </summary>
        private float MenuWidth
        {
            get
            {
                return 1200f * ((float)AppUtils.AspectRatio / (4f / 3));
            }
        }

        /// <summary>
        /// Camera whose screen-to-world mapping places dragged pieces and whose x position centres
        /// the part button row.
        /// </summary>
        public Camera VectorCamera;
        /// <summary>
        /// Cached in Start and read by AnimateGarageDoors to place the incoming door relative to
        /// the camera.
        /// </summary>
        private Transform _vectorCameraTransform;

        /// <summary>
        /// Pointer that holds the current drag. While it is non-null, OnClick ignores clicks, and
        /// Update moves the dragged object with it until release.
        /// </summary>
        private InputPointer _dragPointer;
        /// <summary>
        /// Car part being dragged. For a sprite tab icon this is a separate mesh instance taken
        /// from the variation pool, not the icon itself.
        /// </summary>
        private CarPart _dragPiece;
        /// <summary>
        /// Interior instance being dragged from the interior tab. Update checks it only when
        /// _dragPiece is null.
        /// </summary>
        private GameObject _dragInterior;
        /// <summary>
        /// Tab button the drag started from. A non-sprite piece is reparented back under it when
        /// dropped.
        /// </summary>
        private Transform _dragParent;
        /// <summary>
        /// Sprite tab icon hidden while its pooled mesh copy is dragged. DropCarPart re-shows it on
        /// a failed drop or a wheel drop.
        /// </summary>
        private GameObject _dragParentIcon;
        /// <summary>
        /// Tab icon hidden because its variation was last applied. It is re-shown when another drop
        /// succeeds, so only one applied icon stays hidden.
        /// </summary>
        private GameObject _previousDragPart;
        /// <summary>
        /// Interior tab icon for the selected interior, kept hidden. A successful interior drop
        /// re-shows it and takes over the newly dropped icon.
        /// </summary>
        private GameObject _previousSelectedPart;
        /// <summary>
        /// Scale a non-sprite piece had before the drag, restored when it goes back under its tab
        /// button. Sprite drags reset it to one.
        /// </summary>
        private Vector3 _dragOrgScale = Vector3.one;

        /// <summary>
        /// Current step of the screen flow. The To*, From* and Load* steps are advanced by Update,
        /// and HasControl blocks clicks during most of them.
        /// </summary>
        public State _state;

        /// <summary>
        /// Set while a door scroll or a garage opening is under way so that the scroll and car
        /// buttons are ignored. MoveNextDoor and the end of FadeOutLoader clear it.
        /// </summary>
        public bool BDontMove;

        /// <summary>
        /// Repositioned against the camera each time the screen is enabled and each time the
        /// builder opens.
        /// </summary>
        public CameraRelative[] CameraAnchored;

        //GARAGE SELECTION SCENE
        private Garage _currentGarage;

        /// <summary>
        /// Animator on the "inner" child next to the clicked car button. While it is non-null
        /// another garage cannot be opened. CloseCurrentGarage nulls it.
        /// </summary>
        public EaseAnimator2 _garageDoorAnimator;
        public CameraZoomAnimator CameraZoomAnimator;
        public GameObject GarageSelectRoot;
        public GameObject GarageBuilderRoot;

        /// <summary>
        /// GarageDoors and GarageDoorsHandles are indexed together by _currentDoorIndex.
        /// </summary>
        public GameObject[] GarageDoors;
        public Transform[] GarageDoorsHandles;
        /// <summary>
        /// Horizontal distance from the camera at which the next door is placed before it scrolls
        /// in.
        /// </summary>
        const float DoorOffset = 2128;

        /// <summary>
        /// Scroll direction (-1 back, 1 forward) that MoveNextDoor applies once the MoveDoor state
        /// sees the scroll end.
        /// </summary>
        private int _doorAnimDirecion = -1;
        private int _currentDoorIndex;
        /// <summary>
        /// Clip 0 scrolls backward and clip 1 forward. LoadGarage state also waits for it to stop.
        /// </summary>
        public EaseAnimator2 GarageDoorScroll;

        public GameObject LoadingScreen;

        /// <summary>
        /// Each sound is initialized in Start before any Play call.
        /// </summary>
        public AudioReference OpenGarageSfx;
        public AudioReference StartEngineSfx;
        public AudioReference GrabPartSfx;
        public AudioReference DropPartSfx;
        public AudioReference DropFailPartSfx;

        //GARAGE BUILDER
        public Transform CarRoot;

        /// <summary>
        /// Parts currently on the car, one entry per slot. Wheels may fill several slots told apart
        /// by PositionIndex. SerializeParts and ParseParts both walk this list in order, so the
        /// saved record depends on its count and order.
        /// </summary>
        public List<CarPart> _activeParts = new List<CarPart>(8);
        /// <summary>
        /// Bottom row in display order: one pooled button per part collection, then InteriorButton
        /// and BackButton. ClearCarPartButtons empties it.
        /// </summary>
        public List<Gui.Button> _activeButtons = new List<Gui.Button>(8);
        /// <summary>
        /// Set by HideCarPartButtons. Update clears the row once the last button's end animation
        /// stops, then resets this flag.
        /// </summary>
        private bool _removePartButtons;
        /// <summary>
        /// Parent for the shown interior. SetInterior and FromDriver set its scale to 0.9.
        /// </summary>
        public Transform InteriorRoot;
        /// <summary>
        /// Interior instance currently attached under InteriorRoot and linked to DrivingUi.
        /// </summary>
        private GameObject _currentInterior;
        public DrivingUi DrivingUi;

        public Gui.Button CarButton;
        public Sprite CarButtonSprite;
        public Gui.Button InteriorButton;
        public Gui.Button BackButton;
        public Gui.Button BackButton2;
        /// <summary>
        /// GetButton cycles through these pools in turn.
        /// </summary>
        public PoolReference[] ButtonPools;

        // TAB INTERIOR HUD
        public EaseAnimator2 CarAnimator;
        public EaseAnimator2 InteriorAnimator;

        // TAB CAR HUD
        public EaseAnimator2 QuickDriveAnimator;
        /// <summary>
        /// Played together with a 0.1 stagger per animator by PlayToolAnim. The ToMenu state waits
        /// on the last one.
        /// </summary>
        public EaseAnimator2[] ToolAnimators;

        /// <summary>
        /// Container that holds the tab entries. Its animation state decides when queued tabs may
        /// be rebuilt and when icons may be cleared.
        /// </summary>
        public EaseAnimator2 TabAnimator;
        /// <summary>
        /// CarPart of each entry in the open parts tab, kept so ClearTabIcons can reset and despawn
        /// them.
        /// </summary>
        public List<CarPart> _activeTabParts = new List<CarPart>(8);
        /// <summary>
        /// Buttons whose end animation HideInteriorPartButtons plays.
        /// </summary>
        public List<Gui.Button> _activeInteriorButtons = new List<Gui.Button>(8);
        /// <summary>
        /// Local position given to an interior when it is attached under InteriorRoot.
        /// </summary>
        public Vector3 InteriorPartsOffset = new Vector3(140f, 140f, 0f);
        public Vector3 InteriorDriverOffset = new Vector3(-155f, -200f, 0f);
        /// <summary>
        /// Starts at -1 so the first GetButton call uses pool 0.
        /// </summary>
        private int _lastButtonPool = -1;
        /// <summary>
        /// Invisible buttons of the interior tab. ClearTabIcons deactivates them and detaches their
        /// icons.
        /// </summary>
        public List<Gui.Button> _activeInteriorTabButtons = new List<Gui.Button>(8);
        /// <summary>
        /// Set by HideTab. Update calls ClearTabIcons once TabAnimator is no longer active.
        /// </summary>
        private bool _clearTabIcons;
        /// <summary>
        /// Pool of invisible hit buttons. Each tab entry is one of these with the icon as its
        /// child.
        /// </summary>
        public PoolReference InvinsibleButtonPool;
        public PoolReference SpritePool;
        public PoolReference SpritePoolInterior;

        /// <summary>
        /// Part tab requested while another tab is still shown. Update shows it once the current
        /// tab has finished hiding. NoPart means nothing is queued.
        /// </summary>
        private CarPartId _queueTabParts = CarPartId.NoPart;
        /// <summary>
        /// Part type of the open tab, or NoPart. ShowPartsTab returns early for the same type, and
        /// tab_left and tab_right step from this value.
        /// </summary>
        private CarPartId _currentTabParts = CarPartId.NoPart;

        //ANIMATE
        private float _animElemTimer;
        /// <summary>
        /// Transform getting the punch scale animation. _animElemTimer runs from 0 to 1 for it in
        /// Update.
        /// </summary>
        private Transform _animateElement;
        public float BounceSpeed = 1f;

        public ShrinkingSquareTransition Transition;
        public EaseAnimator2 GarageScaleInnerTween;

        //GARGE CHANGE LOAD
        public ColorTweener Fader;

        /// <summary>
        /// Scales the garage view in and out. Played forward when a garage opens and reversed when
        /// returning to garage selection.
        /// </summary>
        public EaseAnimator2 ToGarageAnimator;

        //GARAGE DRIVER
        public ColorTweener LoadingFader;

        /// <summary>
        /// Driving game enabled by SwitchToDriver. It calls back through FromDriver, and OnClick's
        /// "quit" asks it to quit.
        /// </summary>
        public DrivingGame Driver;
        /// <summary>
        /// Tab icon hidden when a parts tab opened because it matches the variation on the car. The
        /// first successful drop re-shows it.
        /// </summary>
        private GameObject _firstShownPart;
        public ParticleType DropParticles;

        /// <summary>
        /// Index into the garage's InteriorInstances. It is saved as the last field of the record.
        /// </summary>
        private int _selectedInterior;
        /// <summary>
        /// Frames counted after the loader has faded in, before the city scene is loaded.
        /// </summary>
        private int _loadTicker;
        public StarScoreScreen StarScoreScreen;
        /// <summary>
        /// Set by ToInterior. Update rebuilds the tab as the interior tab once TabAnimator stops
        /// playing.
        /// </summary>
        private bool _queueTabInteriorParts;
        public ToddlerContentMenu ContentMenu;

        /// <summary>
        /// False in every loading and transition state listed, so OnClick ignores input until the
        /// animation driving that state finishes. Otherwise it follows Active.
        /// </summary>
        public bool HasControl
        {
            get
            {
                switch (_state)
                {
                    case State.LoadGarage:
                    case State.LoadCityBuilder:
                    case State.FadeOutLoader:
                    case State.MoveDoor:
                    case State.ToGarageSelect:
                    case State.FromGarageSelect:
                    case State.FromContentMenu:
                    case State.ToMenu:
                    case State.ToBuilder:
                    case State.ToBuilderInterior:
                    case State.ToDriver:
                        return false;
                    default:
                        return Active;
                }
            }
        }

        /// <summary>
        /// Starts the punch animation on t, run by Update. An element still animating is snapped
        /// back to unit scale first so it is not left distorted.
        /// </summary>
        public void AnimateButton(Transform t)
        {
            if (_animateElement != null)
            {
                _animateElement.localScale = Vector3.one;
            }

            _animateElement = t;
            _animElemTimer = 0f;
        }

        /// <summary>
        /// Plays clip index on each tool animator, with 0.1 more delay per animator. For example,
        /// with addDelay 0.7 the third animator starts after 0.9.
        /// </summary>
        private void PlayToolAnim(int index, float addDelay)
        {
            for (int i = 0; i < ToolAnimators.Length; i++)
            {
                ToolAnimators[i].Play(index, false, (i * 0.1f) + addDelay);
            }
        }

        //******************************
        // BUTTON POOLING
        //******************************

        private Gui.Button GetButton()
        {
            // Takes buttons from the pools in rotation. With three pools, successive calls use
            // pools 0, 1, 2, 0 and so on. Each button is moved to local z -30.
            _lastButtonPool++;
            if (_lastButtonPool >= ButtonPools.Length) _lastButtonPool = 0;

            var btn = ButtonPools[_lastButtonPool].GetObject().GetComponent<Gui.Button>();
            btn.transform.SetLocalPositionZ(-30f);
            return btn;
        }

        //******************************
        // CAR PART BUTTONS
        //******************************

        private void ShowCarPartButtons(float addDelay)
        {
            // Lays out one button per part collection, then InteriorButton and BackButton, evenly
            // spaced and centred on the camera's x. For example, with 4 collections and MenuWidth
            // 1600, buttonTotal is 6, spacing is 1600/6 + 48 ≈ 314.7, and the first button sits
            // 314.7 × 5 × 0.5 ≈ 786.7 left of the camera.
            const float BtnZ = -5f;
            Vector3 camPos = VectorCamera.transform.position;

            float menuWidth = MenuWidth;
            List<CarPartCollection> parts = _currentGarage.Parts;
            // The two extra slots are for InteriorButton and BackButton, which follow the part
            // buttons.
            int buttonTotal = parts.Count + 2;
            float spacing = menuWidth / buttonTotal;
            spacing += 48f;

            Vector3 pos = new Vector3(camPos.x - (spacing * (buttonTotal - 1) * 0.5f), 180f, BtnZ * 4);

            for (int i = 0; i < parts.Count; i++)
            {
                CarPartCollection collection = parts[i];
                // The button shows the default variation, so any icon sprite in the collection
                // means its first sprite is used.
                bool hasSprites = collection.IconSprites.Count > 0;
                // A collection with icon sprites shows a pooled sprite. Otherwise it shows a
                // pooled mesh of its first variation.
                IPooled icon = hasSprites ? SpritePool.GetObject() : collection.VariationPools[0].GetObject();

                var btn = GetButton();
                _activeButtons.Add(btn);
                btn.transform.parent = GarageBuilderRoot.transform;
                // The icon becomes the button's last child. ClearCarPartButtons and the partbutton
                // click handler both read the last child as the icon.
                icon.transform.SetParent(btn.transform, new Vector3(0f, 0f, -6f));

                if (hasSprites)
                {
                    var icx = icon.GetComponent<Sprite>();
                    icx.SetType(collection.IconSprites[0]);

                    if (icx.SpriteType == null)
                    {
                        UnityEngine.Debug.LogWarning("No such sprite: " + collection.IconSprites[0]);
                    }
                    try
                    {
                        // Scale comes from UiScales[0], or 0.5 when UiScales is null. Any
                        // exception is only logged so the button still appears.
                        icx.Scale = collection.UiScales != null ? Vector2.one*collection.UiScales[0] : new Vector2(0.5f, 0.5f);
                    }
                    catch (Exception)
                    {
                        Debug.Log("Problem with sprite! " + collection.IconSprites[0]);
                    }
                        
                    icx.Anchors = SpriteFlags.AnchorCenter;
                    // Copies the default variation's identity onto the sprite icon so a click on
                    // this button can open the tab for cp.Id.
                    var cpx = icon.GetOrAddComponent<CarPart>();
                    CarPart defVariation = collection.Variations[0];
                    cpx.Id = defVariation.Id;
                    cpx.CanDrop = defVariation.CanDrop;
                    cpx.Prefab = defVariation.Prefab;
                    cpx.CarIndex = defVariation.CarIndex;
                    cpx.IsSprite = true;
                }
                else
                {
                    // Mesh icons take the first UiScales entry without the null guard used for
                    // sprites.
                    float s = parts[i].UiScales[0];
                    icon.transform.localScale = new Vector3(s, s, 1f);
                }
                icon.SetActive(true);

                btn.transform.position = pos;
                btn.SetActive(true);
                // Pop-in animations are staggered by 0.1 per button after addDelay.
                btn.GetComponent<EaseAnimator2>().Play((int)ToolState.StartPopup, false, (i * 0.1f) + addDelay);
                btn.EventReciver = this;

                pos.x += spacing;
            }

            // InteriorButton and BackButton continue the same spacing and stagger, so BackButton
            // animates last.
            InteriorButton.transform.position = pos;
            InteriorButton.SetActive(true);
            InteriorButton.GetComponent<EaseAnimator2>().Play((int)ToolState.StartPopup, false, (parts.Count * 0.1f) + addDelay);
            InteriorButton.EventReciver = this;
            _activeButtons.Add(InteriorButton);

            pos.x += spacing;

            BackButton.transform.position = pos;
            BackButton.SetActive(true);
            BackButton.GetComponent<EaseAnimator2>().Play((int)ToolState.StartPopup, false, ((parts.Count + 1) * 0.1f) + addDelay);
            BackButton.EventReciver = this;
            _activeButtons.Add(BackButton);
        }

        /// <summary>
        /// Only starts the end animations, staggered by index. Update clears the row once the last
        /// button stops, which relies on the last button having the longest delay.
        /// </summary>
        private void HideCarPartButtons(float addDelay)
        {
            _removePartButtons = true;
            for (int i = 0; i < _activeButtons.Count; i++)
            {
                _activeButtons[i].GetComponent<EaseAnimator2>().Play((int)ToolState.EndPopup, false, (i * 0.1f) + addDelay);
            }
        }

        /// <summary>
        /// Deactivates each button. A last child carrying a CarPart (a part icon placed by
        /// ShowCarPartButtons) is detached and deactivated. Children without one stay in place.
        /// </summary>
        private void ClearCarPartButtons()
        {
            for (int i = 0; i < _activeButtons.Count; i++)
            {
                Gui.Button btn = _activeButtons[i];
                Transform icon = btn.transform.GetChild(btn.transform.childCount - 1);
                btn.SetActive(false);
                var cp = icon.GetComponent<CarPart>();
                if (cp != null)
                {
                    icon.parent = null;
                    icon.gameObject.SetActive(false);
                }
            }
            _activeButtons.Clear();
        }

        //******************************
        // CAR/TOOL PART TABS
        //******************************

        private void ShowPartsTab(CarPartId partType, float addDelay)
        {
            // Re-requesting the open tab does nothing.
            if (partType == _currentTabParts) return;

            // When a tab is showing, the request is queued and the tab is told to hide. If it is
            // already animating, only the request is stored. Update finishes the switch.
            if (TabAnimator.Active)
            {
                _queueTabParts = partType;
                if (TabAnimator.IsPlaying) return;

                TabAnimator.Play((int)ToolState.EndPopup);
                return;
            }

            // While a request is pending, direct calls are refused. Update clears _queueTabParts
            // before its own call, so that call is the one that proceeds.
            if (_queueTabParts != CarPartId.NoPart) return;

            _currentTabParts = partType;

            // A negative index means the car has no slot of this type, so no tab is built.
            int ci = GetActivePartIndex(partType);
            if (ci < 0 || ci >= _activeParts.Count)
            {
                UnityEngine.Debug.LogWarning("WTF " + ci + " : " + partType);
                return;
            }
            // Variation index currently fitted in that slot, used below to hide its icon.
            int activeIndex = _activeParts[ci].CarIndex;

            Transform refer = TabAnimator.transform;
            CarPartCollection collection = _currentGarage.GetCarPartCollection(partType);
            // Centres the row. For example, with 3 variations the first entry starts at -190,
            // before sprite widths widen later steps.
            Vector3 pos = new Vector3(((collection.VariationPools.Count - 1) * TabButtonSpacing) * -0.5f, 0f, -5f);

            for (int i = 0; i < collection.VariationPools.Count; i++)
            {
                // A missing pool produces no entry and does not advance the position.
                if (collection.VariationPools[i] == null) continue;

                IPooled invBtn = InvinsibleButtonPool.GetObject();
                invBtn.transform.SetParent(refer.transform, pos);
                invBtn.SetActive(true);
                invBtn.GetComponent<Gui.Button>().EventReciver = this;

                // Variations below the IconSprites count get a sprite icon. Later variations use a
                // pooled mesh.
                bool isSprite = i < collection.IconSprites.Count;
                IPooled icon = isSprite ? SpritePool.GetObject() : collection.VariationPools[i].GetObject();

                CarPart c;
                if (isSprite)
                {
                    var scx = icon.GetComponent<Sprite>();
                    scx.SetType(collection.IconSprites[i]);

                    if (scx.SpriteType == null)
                    {
                        UnityEngine.Debug.LogWarning("No such sprite: " + collection.IconSprites[0]);
                    }
                    try
                    {
                        scx.Scale = collection.UiScales != null ? Vector2.one * collection.UiScales[i] : new Vector2(0.5f, 0.5f);
                    }
                    catch (Exception)
                    {
                        Debug.Log("Problem with sprite! " + collection.IconSprites[0]);
                    }

                    scx.Anchors = SpriteFlags.AnchorCenter;
                    c = icon.GetOrAddComponent<CarPart>();
                    CarPart parVar = collection.Variations[i];
                    c.Id = parVar.Id;
                    c.CanDrop = parVar.CanDrop;
                    c.Prefab = parVar.Prefab;
                    // CarIndex here is the variation's position in the tab, which DropCarPart and
                    // the drag code use to fetch the matching variation.
                    c.CarIndex = i;
                    c.IsSprite = true;
                    // Wide sprites push the next entry by their width plus 10, otherwise by
                    // TabButtonSpacing.
                    pos.x += Mathr.Max(scx.Width + 10f, TabButtonSpacing);
                }
                else
                {
                    c = icon.GetComponent<CarPart>();
                    float s = collection.UiScales[i];
                    icon.transform.localScale = new Vector3(s, s, 1f);
                    c.IsSprite = false;
                    pos.x += TabButtonSpacing;
                }

                icon.transform.SetParent(invBtn.transform, Vector3.zero);

                // The variation already on the car is hidden, so it cannot be dragged again. Wheel
                // icons are always shown. The hidden icon is recorded so that a later drop can
                // re-show it.
                bool showObj = i != activeIndex || partType == CarPartId.Wheels;
                icon.SetActive(showObj);
                if (!showObj) _firstShownPart = icon.gameObject;

                // Resets the holder button and icon to unit scale, since pooled objects may return
                // with scales left from earlier use.
                c.transform.parent.localScale = new Vector3(1f, 1f, 1f);
                c.transform.localScale = new Vector3(1f, 1f, 1f);

                _activeTabParts.Add(c);
            }

            // DisableWhenDone is false so the tab stays active after popping in. HideTab switches
            // it back to true.
            TabAnimator.Play((int)ToolState.StartPopup, false, addDelay);
            TabAnimator.DisableWhenDone = false;
            TabAnimator.SetActive(true);
        }

        /// <summary>
        /// Returns the first active slot with this id, or -1 when none.
        /// </summary>
        private int GetActivePartIndex(CarPartId id)
        {
            for (int i = 0; i < _activeParts.Count; i++)
            {
                CarPart act = _activeParts[i];
                if (act.Id == id)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the index of the active part whose bounds are nearest toPoint by squared
        /// distance. Parts are filtered by id (NoPart matches any) and, if asked, by CanDrop. With
        /// sortZ, a part that is not strictly closer still wins when its distance is within 0.00001
        /// of the best and its local z is below bestZ, which only that branch lowers. With no
        /// match, it returns -1 and dist keeps float.MaxValue in both components.
        /// </summary>
        private int GetClosestActiveCarPart(CarPartId id, Vector2 toPoint, bool sortZ, bool mustBeAbleToDrop, out Vector2 dist)
        {
            Vector2 bestDist = new Vector2(float.MaxValue, float.MaxValue);
            float bestSqrDist = float.MaxValue;
            int bestIndex = -1;
            float bestZ = float.MaxValue;

            for (int i = 0; i < _activeParts.Count; i++)
            {
                CarPart act = _activeParts[i];
                if (act.Id != id && id != CarPartId.NoPart) continue;
                if (mustBeAbleToDrop && !act.CanDrop) continue;

                float actZ = act.transform.localPosition.z;

                Vector2 curDist = act.DistanceFromBounds(toPoint);
                float sqrDist = curDist.SqrMagnitude();
                if (sqrDist < bestSqrDist)
                {
                    bestIndex = i;
                    bestSqrDist = sqrDist;
                    bestDist = curDist;
                }
                else if (sortZ)
                {
                    if (sqrDist <= bestSqrDist + 0.00001f && actZ < bestZ)
                    {
                        bestZ = actZ;
                        bestIndex = i;
                        bestSqrDist = sqrDist;
                        bestDist = curDist;
                    }
                }
            }

            dist = bestDist;
            return bestIndex;
        }

        private int GetOtherWheel(int positionIndex)
        {
            // Positions 0 and 1 form one wheel group, and 2 and up another. For example, position
            // 1 finds the wheel at 0 and position 3 finds the one at 2. Returns the first such
            // slot index, or -1.
            bool requireRightDown = positionIndex <= 1;
            for (int i = 0; i < _activeParts.Count; i++)
            {
                CarPart act = _activeParts[i];
                if (act.Id != CarPartId.Wheels) continue;

                bool isRDW = act.PositionIndex <= 1;
                if ((isRDW == requireRightDown) && (act.PositionIndex != positionIndex))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Called by Update when the drag pointer is released. The closest droppable slot of the
        /// same Id accepts the piece if its bounds are within 200 units (squared 40000).
        /// isFarEnough is true in that case. With no matching slot, dist stays at float.MaxValue,
        /// whose square overflows to infinity, so the test fails and partAt is never used.
        /// </summary>
        private void DropCarPart()
        {
            CarPartId id = _dragPiece.Id;
            Vector2 dist;
            int partAt = GetClosestActiveCarPart(id, _dragPiece.transform.position, false, true, out dist);
            bool isFarEnough = dist.SqrMagnitude() <= 200 * 200;

            if (isFarEnough)
            {
                // The icon hidden when the tab opened is re-shown once another variation is
                // fitted.
                if (_firstShownPart != null)
                {
                    _firstShownPart.SetActive(true);
                    _firstShownPart = null;

                }

                if (_previousDragPart != null)
                {
                    _previousDragPart.SetActive(true);
                }
                // The icon kept hidden is the sprite tab icon for sprite drags, or the mesh piece
                // itself otherwise.
                _previousDragPart = _dragParentIcon != null ? _dragParentIcon : _dragPiece.gameObject;

                // The new part takes the replaced slot's PositionIndex, so wheel slots keep their
                // positions.
                int newPos = _activeParts[partAt].PositionIndex;

                _activeParts[partAt].DeSpawn();
                // Spawns the chosen variation under CarRoot and stores it in the same slot,
                // keeping _activeParts order intact for saving.
                CarPart newPart = _currentGarage.GetCarPartCollection(id).GetPart(_dragPiece.CarIndex, newPos, CarRoot);
                newPart.Spawn();
                _activeParts[partAt] = newPart;

                if (newPart.Id == CarPartId.Wheels)
                {
                    // Dropping one wheel also refits the other wheel of its group with the same
                    // variation.
                    int pair = GetOtherWheel(newPos);
                    if (pair >= 1)
                    {
                        _activeParts[pair].DeSpawn();
                        newPart = _currentGarage.GetCarPartCollection(id).GetPart(_dragPiece.CarIndex, _activeParts[pair].PositionIndex, CarRoot);
                        newPart.Spawn();
                        _activeParts[pair] = newPart;
                    }
                }

                DropPartSfx.Play();
            }
            else DropFailPartSfx.Play();

            // Sprite drags despawn the pooled mesh copy. The tab icon comes back only on a failed
            // or wheel drop, and otherwise stays hidden as the applied variation.
            if (_dragParentIcon != null)
            {
                if (!isFarEnough || id == CarPartId.Wheels)
                {
                    _dragParentIcon.SetActive(true);
                    _dragParentIcon = null;
                }
                _dragPiece.DeSpawn();
                _dragPiece = null;
                _dragParent = null;
            }
            else
            {
                // A mesh piece goes back under its tab button at z -1 with its original scale. It
                // stays visible only for wheels or a failed drop.
                _dragPiece.transform.SetParent(_dragParent);
                _dragPiece.transform.SetLocalPositionZ(-1f);
                _dragPiece.transform.localScale = _dragOrgScale;
                _dragPiece.SetActive(id == CarPartId.Wheels || !isFarEnough);
                _dragPiece = null;
            }
        }

        private void ChangePart(CarPartId id, int carIndex, int positionIndex)
        {
            // A non-negative positionIndex selects the slot by position (wheels). Otherwise the
            // slot with a negative PositionIndex is used. A slot that is not found gives index -1,
            // so the list access throws, and LoadParts catches that.
            int index = positionIndex >= 0 ? _activeParts.FindIndex(p => p.Id == id && p.PositionIndex == positionIndex)
                : _activeParts.FindIndex(p => p.Id == id && p.PositionIndex < 0);
            _activeParts[index].DeSpawn();
            CarPart newPart = _currentGarage.GetCarPartCollection(id).GetPart(carIndex, positionIndex, CarRoot);
            newPart.Spawn();
            newPart.PositionIndex = positionIndex;
            _activeParts[index] = newPart;
        }

        /// <summary>
        /// Builds one invisible button per interior with its icon from InteriorIcons, and hides the
        /// icon of the selected interior. Icons are named with a two-digit index ("00", "01"), and
        /// the tabbutton click reads the last character back to pick the interior to drag.
        /// </summary>
        private void ShowInteriorPartsTab(float addDelay)
        {
            int total = _currentGarage.InteriorInstances.Length;

            Transform refer = TabAnimator.transform;
            Vector3 pos = new Vector3(((total - 1) * TabButtonSpacing) * -0.5f, 0f, -5f);

            for (int i = 0; i < total; i++)
            {
                var btn = InvinsibleButtonPool.GetObject().GetComponent<Gui.Button>();
                btn.transform.SetParent(refer.transform, pos);
                btn.SetActive(true);
                btn.EventReciver = this;

                var icon = SpritePoolInterior.GetObject().GetComponent<Sprite>();
                icon.SetType(_currentGarage.InteriorIcons[i]);
                icon.OverwriteAnchorFlag(SpriteFlags.AnchorCenter);
                icon.UpdateQuad();

                icon.transform.SetParent(btn.transform, Vector3.zero);
                icon.SetActive(i != _selectedInterior);
                if (i == _selectedInterior) _previousSelectedPart = icon.gameObject;
                icon.name = i.ToString("00");

                // Same width rule as part sprites: at least TabButtonSpacing, or the icon width
                // plus 10.
                pos.x += Mathr.Max(icon.Width + 10f, TabButtonSpacing);

                btn.transform.localScale = new Vector3(1f, 1f, 1f);
                btn.transform.GetChild(0).localScale = new Vector3(1f, 1f, 1f);
                _activeInteriorTabButtons.Add(btn);
            }

            TabAnimator.Play((int)ToolState.StartPopup, false, addDelay);
            TabAnimator.DisableWhenDone = false;
            TabAnimator.SetActive(true);
        }

        private void HideInteriorPartButtons(float addDelay)
        {
            for (int i = 0; i < _activeInteriorButtons.Count; i++)
            {
                _activeInteriorButtons[i].GetComponent<EaseAnimator2>().Play((int)ToolState.EndPopup, false, (i * 0.1f) + addDelay);
            }
        }

        //******************************
        // DRIVING UI
        //******************************

        private void LinkDrivingUi()
        {
            // Called whenever the interior changes: SetInterior, a successful interior drop in
            // Update, and LoadGarage.
            DrivingUi.Clear();
            DrivingUi.LinkParts(_currentInterior, _currentGarage);
        }

        private void UnlinkDrivingUi()
        {
            DrivingUi.Clear();
        }

        /// <summary>
        /// Acts only when the tab is active and playing or holding its StartPopup clip, so a tab
        /// already hiding is left alone. It makes the tab deactivate after EndPopup and flags
        /// Update to clear the icons once that happens.
        /// </summary>
        private void HideTab()
        {
            if (!TabAnimator.Active) return;
            if (TabAnimator.CurrentAnimation != TabAnimator.Animations.Animations[(int)ToolState.StartPopup]) return;

            TabAnimator.Play((int)ToolState.EndPopup);
            TabAnimator.DisableWhenDone = true;
            _currentTabParts = CarPartId.NoPart;
            _clearTabIcons = true;
        }

        /// <summary>
        /// Releases every tab entry. Part icons get unit scale, and their holder buttons are
        /// deactivated and detached before the part is despawned. Interior tab buttons are
        /// deactivated and their children detached. It also resets the drag references and both
        /// remembered icons, which DropCarPart and the interior drop in Update read.
        /// </summary>
        private void ClearTabIcons()
        {
            _clearTabIcons = false;

            for (int i = 0; i < _activeTabParts.Count; i++)
            {
                CarPart part = _activeTabParts[i];
                part.transform.localScale = new Vector3(1f, 1f, 1f);

                Transform partHolder = part.transform.parent;
                // A part without a holder button is still despawned.
                if (partHolder)
                {
                    if (partHolder.gameObject) partHolder.gameObject.SetActive(false);
                    partHolder.parent = null;
                    partHolder.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                part.DeSpawn();
            }
            _activeTabParts.Clear();


            for (int i = 0; i < _activeInteriorTabButtons.Count; i++)
            {
                Gui.Button btn = _activeInteriorTabButtons[i];

                btn.SetActive(false);
                btn.transform.parent = null;
                for (int c = 0; c < btn.transform.childCount; c++)
                {
                    Transform part = btn.transform.GetChild(0);
                    part.gameObject.SetActive(false);
                    part.parent = null;
                }
            }

            _activeInteriorTabButtons.Clear();
            _dragParent = null;
            _dragParentIcon = null;
            _dragPointer = null;
            _previousDragPart = null;
            _previousSelectedPart = null;
        }

        //******************************
        // UNLOAD SCREEN FROM MEMORY
        //******************************
        private void UnloadGarageBuilder()
        {
            // Tears down builder contents. The interior is detached and destroyed, and every
            // CarRoot child is removed.
            DrivingUi.Clear();

            if (_currentInterior != null)
            {
                _currentInterior.transform.parent = null;
                Destroy(_currentInterior);
                _currentInterior.SetActive(false);
            }
            _currentInterior = null;

            _previousDragPart = null;
            _previousSelectedPart = null;

            // Each child is unparented before Destroy. Unity defers Destroy to the end of the
            // frame, so without unparenting childCount would not drop and the loop would never
            // end.
            while (CarRoot.childCount > 0)
            {
                Transform child = CarRoot.GetChild(0);
                child.parent = null;
                Destroy(child.gameObject);
            }


            // Removes children until one is left. When child 0 has no InteriorPart, child 1 is
            // removed instead, so a single non-interior child at the front survives.
            while (InteriorRoot.childCount > 1)
            {
                Transform child = InteriorRoot.GetChild(0);
                if (child.GetComponent<InteriorPart>() == null) child = InteriorRoot.GetChild(1);
                child.parent = null;
                Destroy(child.gameObject);
            }

            UnityEngine.Debug.Log("Unloaded garage");
        }

        /// <summary>
        /// Last step of returning to garage selection, run by Update once the door and zoom
        /// animations stop. It destroys the CarPart components, unloads builder objects and the
        /// Garage asset, asks Unity to free unused assets, and clears _garageDoorAnimator so
        /// another garage can be opened.
        /// </summary>
        private void CloseCurrentGarage()
        {
            _state = State.GarageSelect;
            GarageBuilderRoot.SetActive(false);

            for (int i = 0; i < _activeParts.Count; i++)
            {
                CarPart part = _activeParts[i];
                Destroy(part);
                _activeParts[i] = null;
            }
            _activeParts.Clear();

            UnloadGarageBuilder();
            _currentGarage.Unload();
            _currentGarage = null;

            Resources.UnloadUnusedAssets();

            _garageDoorAnimator = null;
            ToddlerGarageApp.Instance.CurrentScreen = ToddlerGarageApp.AppScreen.MainMenu;
        }

        /// <summary>
        /// Fades the loader in and enters LoadGarage. Update loads the garage named here once the
        /// fader and the door scroll have stopped.
        /// </summary>
        private void LoadTransitionGarage(string car)
        {
            LoadingFader.SetActive(true);
            LoadingFader.DisableWhenDone = false;
            _state = State.LoadGarage;
            LoadingFader.In();

            _targetGarage = car;
        }

        /// <summary>
        /// Garage asset name, loaded from the "Garages/" folder under Resources.
        /// </summary>
        private string _targetGarage = string.Empty;

        //******************************
        // LOAD GARAGE + SCREEN TRANSITION
        //******************************
        public void OpenGarage(string toLoweredName, Gui.Control control)
        {
            // Ignored while a garage is already open. The car name is the lowered button name with
            // "button_car_" removed. While the app is locked, only one specific car name passes,
            // and the others show the locked popup.
            if (_garageDoorAnimator != null) return;

            string carName = toLoweredName.Replace("button_car_", string.Empty);
            if (carName != "paulie" && ToddlerGarageApp.Instance.Locked)
            {
                ToddlerGarageApp.ShowLockedPopup();
                return;
            }
            ToddlerGarageApp.Instance.CurrentScreen = ToddlerGarageApp.AppScreen.Garage;
            BDontMove = true;
            // The door animator is the "inner" sibling of the clicked control. It is played
            // forward on opening and reversed on closing.
            _garageDoorAnimator = control.transform.parent.FindChild("inner").GetComponent<EaseAnimator2>();
            LoadTransitionGarage(carName);
        }

        /// <summary>
        /// Enters LoadCityBuilder after starting the fade. Update loads the city scene on the 11th
        /// frame after the fade ends, because _loadTicker must exceed 10.
        /// </summary>
        private void OpenStarDoor()
        {
            LoadingFader.SetActive(true);
            LoadingFader.DisableWhenDone = false;
            LoadingFader.In();
            _state = State.LoadCityBuilder;
            _loadTicker = 0;
        }

        /// <summary>
        /// Runs from FadeOutLoader once the loader has faded out. It plays the door and zoom
        /// animations and enters FromGarageSelect, which Update completes by opening the builder.
        /// </summary>
        private void OpenGarage()
        {
            OpenGarageSfx.Play();
            GarageScaleInnerTween.Play(0, false, 0.5f);
            _garageDoorAnimator.Play(0, false, 0f);
            ToGarageAnimator.Play(0, false, 0.5f);
            ToGarageAnimator.DisableWhenDone = true;
            _state = State.FromGarageSelect;
            HideInteriorPartButtons(0.4f);
        }

        /// <summary>
        /// SetGarage must run before LoadParts, because LoadParts replaces the slots SetGarage
        /// spawned and reads the garage's PrefId.
        /// </summary>
        private void LoadGarage(string path)
        {
            Debug.Log("Loading garage: " + path);
            Garage garage = (Garage)Resources.Load(path);
            Debug.Log("Loading garage: " + path + "From resource succesfully");
            SetGarage(garage);
            Debug.Log("Set garage: " + path + " succesfully");
            LoadParts();
            Debug.Log("Loading parts succesfully");
            LinkDrivingUi();
            Debug.Log("Linking Driving UI succesfully");
            HideInteriorPartButtons(0f);
        }

        /// <summary>
        /// Sets the builder root and CarRoot to unit scale while spawning, so spawned icons and
        /// parts are sized at scale 1. It then restores CarRoot's scale, while the builder root
        /// ends at unit scale.
        /// </summary>
        private void SetGarage(Garage garage)
        {
            Transform refer = GarageBuilderRoot.transform;

            //update size so icons have correct size on spawn
            refer.localScale = new Vector3(1f, 1f, 1f);

            _currentGarage = garage;
            // spawns parts and placeholders
            _currentGarage.Load(new Vector2(100f, 70f), refer);

            Vector3 orgScale = new Vector3(1f, 1f, 1f);
            refer.localScale = new Vector3(1f, 1f, 1f);
            Vector3 carScale = CarRoot.localScale;
            CarRoot.localScale = new Vector3(1f, 1f, 1f);
            // Fills _activeParts with the starting variation 0 set, which a saved record may then
            // overwrite.
            _currentGarage.SpawnCarParts(0, CarRoot, _activeParts);

            refer.localScale = orgScale;
            CarRoot.localScale = carScale;

            // Interior 0 is the default until LoadParts restores the saved one.
            SetInterior(0);

            // set correct icons
            Transform icon = InteriorButton.transform.FindChild("icon");
            icon.GetComponent<Sprite>().SetType(_currentGarage.InteriorIconSprite);
            CarButtonSprite.SetType(_currentGarage.CarIconSprite);
        }

        /// <summary>
        /// Record format: "id;carIndex;" per slot in _activeParts order, with wheels adding
        /// "position;", then "interior;". For example, a part with Id value 1 and CarIndex 2 writes
        /// "1;2;", and a wheel with Id value 4, CarIndex 0 at position 1 writes "4;0;1;".
        /// </summary>
        private void SaveParts()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(256);
            SerializeParts(builder);
            SerializeInterior(builder);
            string data = builder.ToString();
            PlayerPrefs.SetString(_currentGarage.PrefId, data);

            if (Application.isEditor)
                Debug.Log("Saved " + _currentGarage.PrefId + "\n" + data);
        }

        private void SerializeParts(System.Text.StringBuilder builder)
        {
            for (int i = 0; i < _activeParts.Count; i++)
            {
                CarPart active = _activeParts[i];
                builder.Append((int)active.Id);
                builder.Append(';');
                builder.Append(active.CarIndex);
                builder.Append(';');
                if (active.Id == CarPartId.Wheels)
                {
                    builder.Append(active.PositionIndex);
                    builder.Append(';');
                }
            }
        }

        /// <summary>
        /// Appended after all parts, so ParseParts reads it last.
        /// </summary>
        private void SerializeInterior(System.Text.StringBuilder builder)
        {
            builder.Append(_selectedInterior);
            builder.Append(';');
        }

        /// <summary>
        /// Returns false when nothing is saved. An exception while parsing is logged and the saved
        /// key is deleted, so the same record is not tried again. A false return from ParseParts
        /// still leads to true here.
        /// </summary>
        private bool LoadParts()
        {
            if (!PlayerPrefs.HasKey(_currentGarage.PrefId)) return false;
            string data = PlayerPrefs.GetString(_currentGarage.PrefId);
            Debug.Log("Loading parts: " + data);
            int pos = 0;
            try
            {
                ParseParts(data, ref pos);
                Debug.Log("Loaded " + _currentGarage.PrefId + "\n" + data);
            }
            catch (Exception ex)
            {
                Debug.LogWarning(ex.Message);
                PlayerPrefs.DeleteKey(_currentGarage.PrefId);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads exactly one record per current slot, in list order, so the saved slot count and
        /// order must match the garage's. After each number, ++parsePos steps over the ';'
        /// separator.
        /// </summary>
        private bool ParseParts(string data, ref int parsePos)
        {
            Transform refer = GarageBuilderRoot.transform;
            // The root is set to unit scale while parts respawn so their sizes are correct, then
            // restored at the end.
            Vector3 scl = refer.localScale; //set scale temporary to correctly spawn parts
            refer.localScale = Vector3.one;

            for (int i = 0; i < _activeParts.Count; i++)
            {
                int partType;
                if (!StringTools.ParseInt(data, ref parsePos, out partType))
                {
                    Debug.LogWarning("Error parsing part " + i + " in:\n" + data);
                    return false;
                }
                ++parsePos;

                int index;
                if (!StringTools.ParseInt(data, ref parsePos, out index))
                {
                    Debug.LogWarning("Error parsing part  in:\n" + data);
                    return false;
                }
                ++parsePos;

                CarPartId type = (CarPartId)partType;

                if (type == CarPartId.Wheels)
                {
                    int posIndex; // position index for wheels
                    if (!StringTools.ParseInt(data, ref parsePos, out posIndex))
                    {
                        Debug.LogWarning("Error parsing part " + i + " in:\n" + data);
                        return false;
                    }
                    ++parsePos;

                    // Wheels are matched by their saved position. Other parts pass -1, so
                    // ChangePart picks the slot with a negative PositionIndex.
                    ChangePart(type, index, posIndex);
                }
                else
                {
                    ChangePart(type, index, -1);
                }
            }

            int interiorIndex;
            if (!StringTools.ParseInt(data, ref parsePos, out interiorIndex))
            {
                Debug.LogWarning("Error parsing interior in:\n" + data);
                return false;
            }
            SetInterior(interiorIndex);
            ++parsePos;

            refer.localScale = scl;
            return true;
        }

        /// <summary>
        /// Detaches and hides the current interior, then attaches InteriorInstances[index] at
        /// InteriorPartsOffset with unit scale while InteriorRoot is at scale 1. It relinks
        /// DrivingUi, then shrinks InteriorRoot to 0.9. Index must be within InteriorInstances.
        /// </summary>
        private void SetInterior(int index)
        {
            if (_currentInterior != null)
            {
                _currentInterior.transform.parent = null;
                _currentInterior.SetActive(false);
            }

            InteriorRoot.localScale = Vector3.one;
            var interior = _currentGarage.InteriorInstances[index];
            interior.transform.SetParent(InteriorRoot, InteriorPartsOffset);
            interior.SetActive(true);
            _currentInterior = interior;

            _currentInterior.transform.localScale = Vector3.one;

            LinkDrivingUi();
            InteriorRoot.localScale = new Vector3(0.9f, 0.9f, 1f);

            _selectedInterior = index;
        }

        //******************************
        // SETUP
        //******************************

        private void Start()
        {
            // The five star particle effects are moved onto the VectorGraphics layer.
            int vectorLayer = LayerMask.NameToLayer("VectorGraphics");
            var assets = ResourceCollector.Current.ResourceDatabase;
            (assets.TryFindEffect("StarParticlesBlue") as ParticleEmitterExtended).Layer = vectorLayer;
            (assets.TryFindEffect("StarParticlesGreen") as ParticleEmitterExtended).Layer = vectorLayer;
            (assets.TryFindEffect("StarParticlesRed") as ParticleEmitterExtended).Layer = vectorLayer;
            (assets.TryFindEffect("StarParticlesPurple") as ParticleEmitterExtended).Layer = vectorLayer;
            (assets.TryFindEffect("StarParticlesYellow") as ParticleEmitterExtended).Layer = vectorLayer;

            OpenGarageSfx.Initialize();
            StartEngineSfx.Initialize();
            GrabPartSfx.Initialize();
            DropPartSfx.Initialize();
            DropFailPartSfx.Initialize();

            _vectorCameraTransform = VectorCamera.transform;

            // Each is switched on and straight off, so Unity runs its activation callbacks once
            // while it stays hidden.
            InteriorAnimator.SetActive(true);
            InteriorAnimator.SetActive(false);

            GarageBuilderRoot.SetActive(true);
            GarageBuilderRoot.SetActive(false);

            TabAnimator.SetActive(false);

            for (int i = 0; i < ButtonPools.Length; i++)
            {
                ButtonPools[i].Initialize();
            }
            InvinsibleButtonPool.Initialize();
            SpritePool.Initialize();
            SpritePoolInterior.Initialize();
            Transition.SetActive(true);
            // The starting state follows whether the garage selection view is active in the scene.
            _state = GarageSelectRoot.activeSelf ? State.GarageSelect : State.Menu;
        }

        /// <summary>
        /// Refreshes camera-anchored objects every time the screen is re-enabled, for example when
        /// returning from the content menu.
        /// </summary>
        private void OnEnable()
        {
            foreach (var c in CameraAnchored)
            {
                c.UpdatePosition();
            }

            UpdateStarCounter();
        }

        private void UpdateStarCounter()
        {
        }

        private void OnApplicationQuit()
        {
        }

        //******************************
        // UPDATE
        //******************************
        private void Update()
        {
            // Punch over one unit of time, advanced by BounceSpeed × 1.5 × smoothed delta, so with
            // BounceSpeed 1 it lasts about 0.67. X swings up to 30% and y up to 10%, and the scale
            // is reset to one at the end.
            if (_animateElement != null)
            {
                const float AnimDuration = 1f;
                if (Mathr.SeekLinear(ref _animElemTimer, AnimDuration, BounceSpeed * 1.5f * RTime.SmoothDelta))
                {
                    _animElemTimer = 0f;
                    _animateElement.localScale = Vector3.one;
                    _animateElement = null;
                }
                else
                {
                    float punch = EaseMath.Punch(_animElemTimer, AnimDuration);
                    Vector3 d = new Vector3(1f + (punch * 0.3f), 1f + (punch * 0.1f), 1f);
                    _animateElement.localScale = d;
                }
            }

            if (_removePartButtons)
            {
                // An empty row only clears the flag. Otherwise it waits until the last button,
                // which has the longest delay, stops animating.
                if (_activeButtons.Count <= 0)
                {
                    _removePartButtons = false;
                }
                else if (!_activeButtons[_activeButtons.Count - 1].GetComponent<EaseAnimator2>().IsPlaying)
                {
                    ClearCarPartButtons();
                    _removePartButtons = false;
                }
            }

            if (_clearTabIcons && !TabAnimator.Active)
            {
                ClearTabIcons();
            }

            // While dragging, the object follows the pointer in world x and y until release. The
            // dragged car piece was unparented, so its local position equals its world position.
            if (_dragPointer != null)
            {
                if (_dragPiece != null)
                {
                    if (_dragPointer.IsReleased)
                    {
                        // DropCarPart reads the drag fields, so they are cleared only after it
                        // returns.
                        DropCarPart();
                        _animateElement = null;
                        _dragPiece = null;
                        _dragParent = null;
                        _dragPointer = null;
                    }
                    else
                    {
                        var world = VectorCamera.ScreenToWorldPoint(_dragPointer.ScreenPosition);
                        _dragPiece.transform.SetLocalPosition(world.x, world.y);
                    }
                }
                else if (_dragInterior != null)
                {
                    if (_dragPointer.IsReleased)
                    {
                        // An interior dropped within 500 units of InteriorRoot becomes the
                        // selected interior. Otherwise it is hidden and its tab icon comes back.
                        Vector3 dist = _dragInterior.transform.position - InteriorRoot.position;
                        if (dist.SqrMagnitude() <= 500 * 500)
                        {
                            _selectedInterior = _currentGarage.InteriorInstances.IndexOf(_dragInterior);

                            _currentInterior.transform.parent = null;
                            _currentInterior.SetActive(false);

                            // The previously selected icon is re-shown and the dragged one's icon
                            // stays hidden as the new selection.
                            _previousSelectedPart.SetActive(true);
                            _previousSelectedPart = _previousDragPart;

                            _dragInterior.transform.SetParent(InteriorRoot, InteriorPartsOffset);
                            _dragInterior.transform.localScale = Vector3.one;
                            _currentInterior = _dragInterior;
                            LinkDrivingUi();
                            DropPartSfx.Play();
                        }
                        else
                        {
                            _dragInterior.SetActive(false);
                            _previousDragPart.SetActive(true);
                            DropFailPartSfx.Play();
                        }
                        _previousDragPart = null;
                        _animateElement = null;
                        _dragInterior = null;
                        _dragPointer = null;

                    }
                    else
                    {
                        var world = VectorCamera.ScreenToWorldPoint(_dragPointer.ScreenPosition);
                        _dragInterior.transform.SetLocalPosition(world.x, world.y);
                    }
                }
            }

            // Each transitional state waits for its animation or fader to stop, then moves on.
            switch (_state)
            {
                case State.GarageSelect:
                    break;
                case State.LoadGarage:
                    if (!LoadingFader.IsPlaying && !GarageDoorScroll.IsPlaying)
                    {
                        LoadGarage("Garages/" + _targetGarage);
                        LoadingFader.Out();
                        LoadingFader.DisableWhenDone = true;
                        _state = State.FadeOutLoader;
                    }
                    break;
                case State.LoadCityBuilder:
                    if (!LoadingFader.IsPlaying)
                    {
                        // Sprite data is unloaded right before the scene load.
                        if (++_loadTicker > 10)
                        {
                            SpriteDatabase.Current.UnloadAll(true);
                            Application.LoadLevel("CityBuildingScene");
                        }
                    }
                    break;
                case State.FadeOutLoader:
                    if (!LoadingFader.IsPlaying)
                    {
                        OpenGarage();
                        BDontMove = false;
                    }
                    break;
                case State.MoveDoor:
                    if (!GarageDoorScroll.IsPlaying)
                    {
                        MoveNextDoor(_doorAnimDirecion);
                    }
                    break;
                case State.ToGarageSelect:
                    if (_state == State.ToGarageSelect)
                    {
                        // Closes the garage only after both the zoom and the door animations have
                        // stopped.
                        if (!ToGarageAnimator.IsPlaying && !_garageDoorAnimator.IsPlaying) 
                        {
                            CloseCurrentGarage();
                        }
                    }
                    break;
                case State.FromGarageSelect:
                    if (_state == State.FromGarageSelect)
                    {
                        // ToGarageAnimator has DisableWhenDone set when opening, so a disabled
                        // animator means its animation has finished.
                        if (!ToGarageAnimator.enabled && !GarageScaleInnerTween.IsPlaying)
                        {
                            ResetGarageDoor();
                            GarageSelectRoot.SetActive(false);
                            Resources.UnloadUnusedAssets();
                            _state = State.Menu;
                            _state = State.Builder;
                            // Tab icons are cleared before ToBuilder builds the part buttons and
                            // the Front tab.
                            ClearTabIcons();
                            ToBuilder();
                            HideInteriorPartButtons(0f);
                        }
                    }
                    break;
                case State.ToMenu:
                    // The last tool animator starts latest, so its stopping means all of them have
                    // finished.
                    if (!ToolAnimators[ToolAnimators.Length - 1].IsPlaying)
                    {
                        _state = State.Menu;
                    }
                    break;
                case State.Menu:
                    break;
                case State.ToContentMenuGames:
                case State.ToContentMenuMovies:
                    if (!Fader.IsPlaying)
                    {
                        // Returning skips the queued tab handling for this frame.
                        // SwitchContentMenu has just disabled the screen.
                        SwitchContentMenu();
                        return;
                    }
                    break;
                case State.ToBuilder:
                    if (!TabAnimator.IsPlaying)
                    {
                        _state = State.Builder;
                    }
                    break;
                case State.Builder:
                    break;
                case State.ToBuilderInterior:
                    if (!TabAnimator.IsPlaying)
                    {
                        _state = State.BuilderInterior;
                    }
                    break;
                case State.BuilderInterior:
                    break;
                case State.ToDriver:
                    if (!Fader.IsPlaying)
                    {
                        SwitchToDriver();
                    }
                    break;
                case State.Driving:
                    break;
                default:
                    break;
            }

            // Finishes a queued tab switch. It first makes sure the open tab is hiding. Once
            // TabAnimator is inactive, or has played EndPopup, the icons are cleared and the
            // queued type is shown.
            if (_queueTabParts != CarPartId.NoPart)
            {
                if (!TabAnimator.IsPlaying)
                {
                    if (TabAnimator.Active && TabAnimator.CurrentAnimation != TabAnimator.Animations.Animations[(int)ToolState.EndPopup])
                    {
                        UnityEngine.Debug.Log("Playing anim");
                        TabAnimator.Play((int)ToolState.EndPopup);
                    }
                    else
                    {
                        ClearTabIcons();
                        TabAnimator.SetActive(false);
                        CarPartId type = _queueTabParts;
                        _queueTabParts = CarPartId.NoPart;
                        ShowPartsTab(type, 0);
                    }
                }
            }

            // Builds the interior tab in place of the parts tab once the tab animation has
            // stopped.
            if (_queueTabInteriorParts && !TabAnimator.IsPlaying)
            {
                ClearTabIcons();
                TabAnimator.SetActive(false);
                _queueTabInteriorParts = false;
                ShowInteriorPartsTab(0f);
            }
        }

        /// <summary>
        /// Loads the city scene, then unloads sprite data one second later.
        /// </summary>
        private IEnumerator LaunchStarRoom()
        {
            Application.LoadLevel("CityBuildingScene");
            yield return new WaitForSeconds(1f);
            SpriteDatabase.Current.UnloadAll(true);
            yield break;
        }

        //******************************
        // POINTER HANDLING
        //******************************

        public State CurrentState { get { return _state; } }

        /// <summary>
        /// In Builder, it claims a pointer only while a drag is already running. In
        /// BuilderInterior, DrivingUi decides. In every other state it declines.
        /// </summary>
        public bool AssignPointer(InputPointer pointer)
        {
            var cstate = _state;
            switch (cstate)
            {
                case State.Builder:
                    {
                        if (_dragPointer != null) return true;
                        break;
                    }
                case State.BuilderInterior:
                    {
                        return DrivingUi.AssignPointer(pointer);
                    }
            }
            return false;
        }

        public void ReleasePointer(InputPointer pointer)
        {
        }


        /// <summary>
        /// Pointers are offered only while the screen is both active and enabled.
        /// </summary>
        public bool CanReceivePointers
        {
            get
            {
                return Active && enabled;
            }
        }

        //******************************
        // GARAGE DOORS
        //******************************

        public GameObject SelectedGarageDoor { get { return GarageDoors[_currentDoorIndex]; } }

        /// <summary>
        /// Puts the door back at y 0 so the next opening starts from its closed position.
        /// </summary>
        private void ResetGarageDoor()
        {
            Vector3 localPosition = _garageDoorAnimator.transform.localPosition;
            localPosition.y = 0f;
            _garageDoorAnimator.transform.localPosition = localPosition;
        }

        /// <summary>
        /// Ignored while a scroll is running. The next door, by wrapped index, is placed DoorOffset
        /// right of the camera for forward or left for backward, then scroll clip 1 or 0 plays.
        /// MoveNextDoor commits the index when the scroll stops.
        /// </summary>
        public void AnimateGarageDoors(int direction)
        {
            if (_state == State.MoveDoor) return;

            _doorAnimDirecion = direction;
            _state = State.MoveDoor;
            GarageDoorScroll.Play(direction < 0 ? 0 : 1);

            int nextIndex = GarageDoors.WrapIndex(_currentDoorIndex + direction);
            Vector3 pos = GarageDoorsHandles[nextIndex].position;
            pos.x = _vectorCameraTransform.position.x + (direction > 0 ? DoorOffset : -DoorOffset);
            GarageDoorsHandles[nextIndex].position = pos;
        }

        /// <summary>
        /// Commits the new door index and returns to GarageSelect so the buttons respond again.
        /// </summary>
        private void MoveNextDoor(int direction)
        {
            _currentDoorIndex += direction;
            _currentDoorIndex = GarageDoors.WrapIndex(_currentDoorIndex);

            _state = State.GarageSelect;
            BDontMove = false;
        }

        //******************************
        // MENU SCREEN
        //******************************

        private void ToContentMenu(State toState)
        {
            // Fades in. Update calls SwitchContentMenu once the fade stops, and the pending state
            // tells it which menu to open.
            _state = toState;
            Fader.In();
            Fader.DisableWhenDone = false;
        }

        /// <summary>
        /// Saves the car first, then opens movies or games according to the state set by
        /// ToContentMenu, and disables the builder and this screen until FromContentMenu.
        /// </summary>
        private void SwitchContentMenu()
        {
            SaveParts();

            State type = _state;
            _state = State.ContentMenu;
            if (type == State.ToContentMenuMovies)
            {
                ContentMenu.OpenMoviesMenu();
            }
            else
            {
                ContentMenu.OpenGamesMenu();
            }

            Fader.Out();
            GarageBuilderRoot.SetActive(false);
            SetActive(false);
        }

        /// <summary>
        /// Re-enables the screen and builder in Menu state while the fader fades out.
        /// </summary>
        public void FromContentMenu()
        {
            _state = State.Menu;
            Fader.Out();
            GarageBuilderRoot.SetActive(true);
            SetActive(true);
        }

        //******************************
        // GO TO GARAGESELECT SCREEN
        //******************************
        private void ToGarageSelect()
        {
            // Saves and unlinks before starting the close animations. CloseCurrentGarage runs
            // later from Update and destroys the parts.
            UpdateStarCounter();
            SaveParts();
            UnlinkDrivingUi();
            ToGarageSelectTransition();
            HideTab();
            HideCarPartButtons(0f);
        }

        /// <summary>
        /// Plays the opening animations reversed to close the garage. ToGarageAnimator keeps
        /// running so that Update can wait on IsPlaying.
        /// </summary>
        private void ToGarageSelectTransition()
        {
            _state = State.ToGarageSelect;
            GarageSelectRoot.SetActive(true);
            OpenGarageSfx.Play();
            GarageScaleInnerTween.Play(0, true, 0f);
            ToGarageAnimator.Play(0, true, 0f);
            ToGarageAnimator.DisableWhenDone = false;
            _garageDoorAnimator.Play(0, true, 0.5f);
        }

        //******************************
        // GO TO QUICKDRIVE SCREEN
        //******************************

        private void ToMenu()
        {
            // From the interior view, the car animator is brought back and the interior one hidden
            // before the tool row pops in.
            switch (_state)
            {
                case State.ToBuilderInterior:
                case State.BuilderInterior:
                    CarAnimator.Play((int)ToolState.StartPopup, false, 0.6f);
                    CarAnimator.DisableWhenDone = false;
                    InteriorAnimator.Play((int)ToolState.EndPopup, false, 0);
                    InteriorAnimator.DisableWhenDone = true;
                    break;
            }

            PlayToolAnim((int)ToolState.StartPopup, 0.7f);
            HideTab();
            _state = State.ToMenu;

            QuickDriveAnimator.Play((int)ToolState.EndPopup);
            QuickDriveAnimator.DisableWhenDone = true;
        }

        /// <summary>
        /// Shows the part buttons at once and the Front tab after a delay of 1, then waits in
        /// ToBuilder until the tab stops animating.
        /// </summary>
        private void ToBuilder()
        {
            foreach (var c in CameraAnchored)
            {
                c.UpdatePosition();
            }

            ShowCarPartButtons(0f);
            ClearTabIcons();
            _currentTabParts = CarPartId.NoPart;
            ShowPartsTab(CarPartId.Front, 1f);
            _state = State.ToBuilder;

            QuickDriveAnimator.Play((int)ToolState.StartPopup, false, 0f);
            QuickDriveAnimator.DisableWhenDone = false;
            QuickDriveAnimator.SetActive(true);
        }

        /// <summary>
        /// The Front tab is queued instead of shown directly, because the interior tab may still be
        /// open. Part buttons are added only when not coming from the interior view, since entering
        /// that view leaves them in place.
        /// </summary>
        private void ToCar()
        {
            HideTab();
            HideInteriorPartButtons(0f);
            if (_state != State.ToBuilderInterior && _state != State.BuilderInterior)
            {
                ShowCarPartButtons(0.05f);
            }
            _queueTabParts = CarPartId.Front;
            _state = State.ToBuilder;

            CarAnimator.Play((int)ToolState.StartPopup, false, 0.8f);
            CarAnimator.DisableWhenDone = false;
            InteriorAnimator.Play((int)ToolState.EndPopup, false, 0);
            InteriorAnimator.DisableWhenDone = true;
        }

        //******************************
        // GO TO INTERIOR SCREEN
        //******************************
        private void ToInterior()
        {
            // The interior tab is built by Update after the current tab stops animating.
            _queueTabInteriorParts = true;
            _state = State.ToBuilderInterior;

            CarAnimator.Play((int)ToolState.EndPopup, false, 0);
            CarAnimator.DisableWhenDone = true;
            InteriorAnimator.Play((int)ToolState.StartPopup, false, 0.5f);
            InteriorAnimator.DisableWhenDone = false;

            InteriorAnimator.SetActive(true);
        }

        //******************************
        // GO TO DRIVING SCREEN
        //******************************
        private void ToDriver()
        {
            // Remembers the state before driving so that FromDriver can restore it. The fader then
            // leads to SwitchToDriver via Update.
            State _tempState = _state;
            _state = State.ToDriver;
            StartEngineSfx.Play();

            _beforeDrivingState = _tempState;

            _state = State.ToDriver;
            Fader.DisableWhenDone = false;
            Fader.In();
        }
        State _beforeDrivingState = State.Builder;

        private void SwitchToDriver()
        {
            // Saves, fades out, hides the builder and its background, and picks the driving level.
            // Two specific garage names get levels 2 and 3, and any other garage gets 0 or 1 at
            // random, since Unity's integer Random.Range excludes its upper bound.
            SaveParts();

            _state = State.Driving;
            Fader.DisableWhenDone = true;
            Fader.Out();
            GarageBuilderRoot.SetActive(false);

            _currentGarage.UnloadBackground();

            if (_currentGarage.name == "Fred")
                Driver.QueuedLevel = 2;
            else if (_currentGarage.name == "Cindy")
                Driver.QueuedLevel = 3;
            else Driver.QueuedLevel = UnityEngine.Random.Range(0, 2);

            Driver.SetActive(true);
            InteriorRoot.localScale = Vector3.one;
            _currentInterior.transform.localScale = Vector3.one;
        }

        public void FromDriver()
        {
            // Restores sprites and background, resets the interior placement and scale, and shows
            // DrivingUi only when driving began from the interior view. It ends in the state saved
            // by ToDriver.
            _state = State.Builder;
            Resources.UnloadUnusedAssets();
            _currentGarage.LoadSprites();
            _currentGarage.LoadBackground(GarageBuilderRoot.transform);
            _state = _beforeDrivingState;

            SetActive(true);
            GarageBuilderRoot.SetActive(true);

            InteriorAnimator.LoopMode = LoopMode.Off;
            InteriorRoot.localPosition = new Vector3(1344.6f, -530f, 0f);
            InteriorRoot.localScale = new Vector3(0.9f, 0.9f, 1f);

            DrivingUi.BuildMode();

            if (_beforeDrivingState != State.BuilderInterior) {
                DrivingUi.SetActive(false);
            }
            else
            {
                DrivingUi.SetActive(true);
            }

            Resources.UnloadUnusedAssets();
            _state = State.ToBuilder;
            _state = _beforeDrivingState;
        }

        //******************************
        // INTERACTION
        //******************************

        public void OnClick(IGuiClickable sender, WorldPointer pointer)
        {
            // Clicks are ignored during transitions, while loading, and during a drag. The lowered
            // control name selects the action, and paths that do not return finish by
            // punch-animating the clicked control.
            if (!HasControl) return;
            if (_state == State.LoadGarage || _state == State.FadeOutLoader) return;
            if (_dragPointer != null) return;
            var control = (Gui.Control)sender;
            var name = sender.Name.ToLower();
            switch (name)
            {
                case "scrollbuttonback":
                    if (!BDontMove)
                    {
                        BDontMove = true;
                        AnimateGarageDoors(-1);
                    }
                    break;
                case "scrollbuttonforward":
                    if (!BDontMove)
                    {
                        BDontMove = true;
                        AnimateGarageDoors(1);
                    }
                    break;
                case "games":
                    ToContentMenu(State.ToContentMenuGames);
                    break;
                case "movies":
                    ToContentMenu(State.ToContentMenuMovies);
                    break;
                case "quit":
                    Driver.Quit();
                    break;
                case "garages":
                    ToGarageSelect();
                    break;
                case "drive":
                    ToDriver();
                    break;
                case "build":
                    ToBuilder();
                    break;
                case "carbtn":
                    ToCar();
                    break;
                case "interiorbtn":
                    if (_state != State.BuilderInterior)
                        ToInterior();
                    break;
                case "tab_right":
                    {
                        if (_state == State.BuilderInterior || _state == State.ToBuilderInterior)
                        {
                            ToCar();
                            return;
                        }
                        // Steps to the next part type, wrapping from Back to Front, and skips
                        // types with no slot on this car. The skip stops at COUNT.
                        int current = (int)_currentTabParts;
                        ++current;
                        if (current > (int)CarPartId.Back)
                            current = (int)CarPartId.Front;
                        while (GetActivePartIndex((CarPartId)current) < 0 && current < (int)CarPartId.COUNT)
                        {
                            ++current;
                        }

                        ShowPartsTab((CarPartId)current, 0f);
                    }
                    break;
                case "tab_left":
                    {
                        if (_state == State.BuilderInterior || _state == State.ToBuilderInterior)
                        {
                            ToCar();
                            return;
                        }
                        // Steps to the previous type, wrapping from Front to Back, and skips types
                        // with no slot down to Front.
                        int current = (int)_currentTabParts;
                        --current;
                        if (current < (int)CarPartId.Front)
                            current = (int)CarPartId.Back;
                        while (GetActivePartIndex((CarPartId)current) < 0 && current > (int)CarPartId.Front)
                        {
                            --current;
                        }
                        ShowPartsTab((CarPartId)current, 0f);
                    }
                    break;
                case "back":
                    // Leaving from the interior view hides the interior animator before the garage
                    // closes.
                    if (_state == State.BuilderInterior)
                    {
                        InteriorAnimator.Play((int)ToolState.EndPopup, false, 0.0f);
                        InteriorAnimator.DisableWhenDone = true;
                    }

                    switch (_state)
                    {
                        case State.ToBuilderInterior:
                        case State.BuilderInterior:
                            CarAnimator.Play((int)ToolState.StartPopup, false, 0.1f);
                            CarAnimator.DisableWhenDone = false;
                            InteriorAnimator.Play((int)ToolState.EndPopup, false, 0f);
                            InteriorAnimator.DisableWhenDone = true;
                            break;
                    }

                    HideInteriorPartButtons(0f);
                    HideCarPartButtons(0f);
                    ToGarageSelect();             
                    break;
                case "back2":
                    HideInteriorPartButtons(0f);
                    ToMenu(); 
                    break;
                case "tabbutton":
                    {
                        // Drags cannot start while any tab or view animation is playing, because
                        // the icons may be moving.
                        if (InteriorAnimator.IsPlaying) return;
                        if (CarAnimator.IsPlaying) return;
                        if (TabAnimator.IsPlaying) return;

                        _dragParent = control.transform;
                        Transform icon = _dragParent.GetChild(0);
                        var cp = icon.GetComponent<CarPart>();
                        if (cp != null)
                        {
                            _dragPiece = cp;
                            // A hidden icon is the variation already fitted and cannot be dragged,
                            // except wheels.
                            if (!icon.gameObject.activeSelf && _dragPiece.Id != CarPartId.Wheels)
                            {
                                _dragPiece = null;
                                return;
                            }
                            // A sprite icon is hidden and replaced during the drag by a mesh of
                            // the same variation, taken from its collection's pool.
                            if (cp.IsSprite)
                            {
                                cp.SetActive(false);
                                _dragParentIcon = cp.gameObject;
                                _dragPiece = _currentGarage.GetCarPartCollection(cp.Id).VariationPools[cp.CarIndex].GetObject().GetComponent<CarPart>();
                                _dragPiece.SetActive(true);
                                _dragOrgScale = Vector3.one;
                            }
                            else _dragOrgScale = _dragPiece.transform.localScale;
                            _dragPiece.transform.parent = null;
                            _dragPiece.transform.SetLocalPositionZ(-100f);
                            AnimateButton(_dragPiece.transform);
                            GrabPartSfx.Play();
                        }
                        else {
                            if (!icon.gameObject.activeSelf) return;
                            // The interior index comes from the icon name's last digit, which
                            // ShowInteriorPartsTab set.
                            _dragInterior = _currentGarage.InteriorInstances[StringTools.ToDigit(icon.name[icon.name.Length - 1])];
                            _dragInterior.transform.SetLocalPositionZ(-200f);
                            _dragInterior.SetActive(true);
                            AnimateButton(_dragInterior.transform);
                            icon.gameObject.SetActive(false);
                            _previousDragPart = icon.gameObject;
                            GrabPartSfx.Play();
                        }
                            
                        _dragPointer = pointer.Pointer;
                        return;
                    }
                case "button_stardoor":
                    if (ToddlerGarageApp.Instance.Locked)
                    {
                        ToddlerGarageApp.ShowLockedPopup();
                        return;
                    }
                    OpenStarDoor();
                    return;
                default:
                    // A part button opens that part's tab, switching back from the interior view
                    // first. The icon is the button's last child.
                    if (name.StartsWith("partbutton"))
                    {
                        if (_state == State.BuilderInterior) ToCar();
                        UnityEngine.Transform icon = control.transform.GetChild(control.transform.childCount - 1);
                        var cp = icon.GetComponent<CarPart>();
                        if (cp != null)
                        {
                            ShowPartsTab(cp.Id, 0f);
                        }
                    }
                    else if (name.StartsWith("button_car_"))
                    {
                        if (!BDontMove)
                        {
                            UnityEngine.Debug.Log("Button Click");
                            BDontMove = true;
                            OpenGarage(name, control);
                            return;
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.Log("No reciever code for " + name);
                    }
                    break;
            }

            AnimateButton(control.transform);
        }

        //*******************
        //IGuiEventReciever
        //*******************

        public void OnSubmit(TextInput sender)
        {
        }

        public void OnSnap(ScrollList sender)
        {
        }

        //*******************
        // Declerations
        //*******************
        public enum State
        {
            /// <summary>
            /// GarageSelect, Menu, Builder, BuilderInterior, ContentMenu and Driving are resting
            /// states. The others are transitions that Update advances or that HasControl uses to
            /// block input.
            /// </summary>
            GarageSelect,
            LoadGarage,
            LoadCityBuilder,
            FadeOutLoader,
            MoveDoor,
            ToGarageSelect,
            FromGarageSelect,
            ToContentMenuGames,
            ToContentMenuMovies,
            ContentMenu,
            FromContentMenu,
            ToMenu,
            Menu,
            ToBuilder,
            Builder,
            ToBuilderInterior,
            BuilderInterior,
            ToDriver,
            Driving
        }
    }
}
