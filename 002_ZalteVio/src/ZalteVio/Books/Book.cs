/*
 * Runs an interactive picture book with two MeshPaper meshes that take turns as the front and back
 * page. SetActive(true) loads the cover and first page and waits in WaitForOption until a
 * "readself" or "readauto" click calls SelectMode, which starts the cover turn. Update then drives
 * a state machine: swipes in UpdatePageInput call TurnPage, Turn advances _turnTimer and fades the
 * text, and OnDoneTurning settles the meshes and starts any queued turns. Page depth comes from
 * each mesh's turn amount in UpdateOffsets. Quit waits for the app fader, then deactivates and
 * returns to the menu.
 */
using UnityEngine;
using System.Collections;
using Rapid;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Sprites;
using Rapid.Unity.Behaviours;
using Rapid.Input;

namespace ZalteVio.Books
{
    public class Book : MonoExtended, IGuiEventReciever, ICloneable
    {
        public EaseAnimator2 ReadSelfAnimator, ReadAutoAnimator;

        public TextMesh Text;
        public Renderer TextRenderer;
        public Scale9Quad TextShade;
        public Vector2 TextShadeOffset = Vector2.zero;
        public Vector2 TextShadeExtend = Vector2.zero;

        public float ShadeAlpha = 0.25f;
        public float DefaultCharacterScale = 6.88f;

        public AudioSource SpeachSource, FxSource;
        public AudioReference PaperTurnSound, ReadSelectSound;

        public Renderer Background;
        public SpriteQuad BackgroundQuad;
        public Scale9Quad InnerShadow;
        public MeshPaper PageMeshA;
        public MeshPaper PageMeshB;

        public float CoverTurnSpeed = 2f, TurnSpeed = 2f;
        /// <summary>
        /// Equals min(t, 1-t) for a timer between 0 and 1. It peaks at 0.5 mid-turn; for example t
        /// = 0.8 gives 0.2.
        /// </summary>
        public float TurnPercent { get { return Mathr.Min(_turnTimer, 1.0f - Mathr.Abs(_turnTimer)); } }
        /// <summary>
        /// The mesh with the lower local z counts as front. That z is set by UpdateOffsets from the
        /// turn amount.
        /// </summary>
        public MeshPaper FrontMesh { get { return PageMeshA.transform.localPosition.z < PageMeshB.transform.localPosition.z ? PageMeshA : PageMeshB; } }
        public MeshPaper BackMesh { get { return PageMeshA.transform.localPosition.z < PageMeshB.transform.localPosition.z ? PageMeshB : PageMeshA; } }
        /// <summary>
        /// Right turns count the timer down to 0 and left turns count it up to 1.
        /// </summary>
        public bool IsDoneTurning { get { return _animDirection == TurnDirection.Right ? _turnTimer <= 0.0f : _turnTimer >= 1.0f; } }
        public EaseType TurnAnim;

        private bool _autoRead;
        private float _autoTurnTimer = 0f;

        private float _delayTimer = 0f;
        private float _turnTimer = 0f, _turnValue = 0f, _turnScale = 1f;
        public float PageWidthIOS = 980f, PageWidthAndroid = 1188f, PageWidthAndroid_3by2 = 1108f;
        private float _aspect = 1.3333334f, _widthScale = 1f;
        public float XScale = 0.5f;

        public const float TurnPageDragThreshold = 28f;

        public enum State { WaitForOption, CoverTurn, WaitForInput, PageTurn, Quit }
        private State _state;
        private TurnDirection _animDirection;
        private bool _turnA;
        private float _dragX;
        /// <summary>
        /// Pending turns recorded while a turn was already running: positive values are right
        /// turns, negative values are left turns. OnDoneTurning uses one per completed turn.
        /// </summary>
        private int _queuePageTurns;

        public Story Story;
        private int _pageIndex;
        private bool _isWide;

        public void Quit()
        {
            _state = State.Quit;
        }

        #region Updating
        public void UpdateText(StoryPage page)
        {
            Text.text = page.Text;
            // A CharacterScale of zero or less falls back to DefaultCharacterScale.
            Text.characterSize = page.CharacterScale > 0f ? page.CharacterScale : DefaultCharacterScale;
            Text.anchor = page.TextScreenAnchor.ToTextAnchor();

            // The layout box is the page mesh width times XScale, with a fixed height of 384.
            // ScreenOffset is passed again with its sign flipped as the last argument.
            Vector2 size = new Vector2(this.PageMeshA.Size.x * XScale, 384);
            float x = AnchorHelper.GetRelativeX(page.TextScreenAnchor, -size.x, 0f, size.x) + AnchorHelper.GetRelativeX(page.TextScreenAnchor, page.ScreenOffset.x, 0f, -page.ScreenOffset.x);
            float y = AnchorHelper.GetRelativeY(page.TextScreenAnchor, -size.y, 0f, size.y) + AnchorHelper.GetRelativeY(page.TextScreenAnchor, page.ScreenOffset.y, 0f, -page.ScreenOffset.y);
            Text.transform.localPosition = new Vector3(x, y, 0f);

            // Page 0 is the cover, which shows no text shade.
            if (_pageIndex == 0)
            {
                TextShade.Size2 = Vector2.zero;
                TextShade.SetActive(false);
            }
            else
            {
                // The shade is fitted to the text renderer bounds, read only after the text and
                // its position have been set above.
                Bounds bounds = TextRenderer.bounds;
                TextShade.transform.position = (Vector2)bounds.center + this.TextShadeOffset;
                TextShade.Size2 = (Vector2)bounds.size + this.TextShadeExtend;
                TextShade.SetActive(true);
            }
        }

        public override void SetActive(bool active)
        {
            // Restores background running and the system sleep timeout, then unloads the story,
            // all before the base deactivates.
            if (!active)
            {
                Application.runInBackground = false;
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
                this.Story.Unload();
            }

            base.SetActive(active);

            if (active)
            {
                // Keeps the app running in the background and the screen awake while a book is
                // open.
                Application.runInBackground = true;
                Screen.sleepTimeout = SleepTimeout.NeverSleep;

                StoryText storyText = this.Story.GetStoryText();

                SpeachSource.volume = storyText.SpeachVolumeScale;
                if (!this.ReadSelectSound.IsInitialized)
                    this.ReadSelectSound.Initialize(null);
                if (!this.PaperTurnSound.IsInitialized)
                    this.PaperTurnSound.Initialize(null);

                Background.material.color = this.Story.MainColor;
                AppUtils.CoverScreen(BackgroundQuad);
                InnerShadow.Size2 = AppUtils.ScreenSizeWorld;

                _pageIndex = 0;
                // The cover goes on PageMeshB and page 1 on PageMeshA, so the story needs at least
                // two pages.
                PageMeshB.renderer.material.mainTexture = this.Story.Pages[0].Image;
                PageMeshA.renderer.material.mainTexture = this.Story.Pages[1].Image;
                Text.text = string.Empty;
                Text.font = storyText.Font;
                Text.renderer.material = storyText.Font.material;

                UpdateText(this.Story.Pages[0]);
                SpeachSource.clip = this.Story.Pages[0].Speach;
                SpeachSource.PlayDelayed(0.5f);

                UpdateSizes();

                // With A at 1 and B at 0, UpdateOffsets puts A at z 0 and B at z -1. The cover
                // mesh is therefore the front one.
                PageMeshA.UpdateTurnAmount(1.0f);
                PageMeshB.UpdateTurnAmount(0.0f);

                _state = State.WaitForOption;
                _animDirection = TurnDirection.Left;
                _turnScale = 1f;
                UpdateOffsets();

                _turnA = false;

                _delayTimer = 0.4f;

                // Clip 0 of both option animators plays, with the auto button starting 0.1 later.
                ReadSelfAnimator.Play(0, false, 0f);
                ReadAutoAnimator.Play(0, false, 0.1f);
            }
        }

        void UpdateSizes()
        {
            _aspect = (float)Screen.width / (float)Screen.height;

            // _widthScale is set here and clamped in the narrow branch; nothing else shown reads
            // it.
            _widthScale = Mathr.InterpolateUnclamped(_aspect, 1.333333f, 1.5f, 1f, 1.1f);
            Vector2 pageSize = PageMeshA.Size;

            // The iPhone player and the macOS editor always get the narrow page width.
            bool isMobile = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor;
            if (isMobile || _aspect <= 1.3333334f) //Error margin
            {
                _isWide = false;
                pageSize.x = PageWidthIOS;
                _widthScale = Mathr.Clamp(_widthScale, 1f, 1.2f);
            }
            else
            {
                _isWide = true;
                // Wide screens pick the width by aspect. 1920x1080 (1.78) gets PageWidthAndroid,
                // while exactly 3:2 is not above 1.5 and gets PageWidthAndroid_3by2. 1024x768
                // divides to the same float as 4:3 and falls in the narrow branch.
                pageSize.x = _aspect > 1.5f ? PageWidthAndroid : PageWidthAndroid_3by2;
            }

            PageMeshA.Size = pageSize;
            PageMeshB.Size = pageSize;
        }

        void Update()
        {
            float dt = RTime.SmoothDelta;

            // In the editor, holding Space re-runs the layout every frame.
            if (Application.isEditor && Input.GetKey(KeyCode.Space))
            {
                UpdateSizes();
                UpdateText(this.Story.Pages[_pageIndex]);
            }

            switch (_state)
            {
                case State.WaitForOption:
                    break;

                case State.CoverTurn:
                    // The selection delay counts down first; the turn sound plays on the frame the
                    // delay runs out, and the cover only starts moving next frame.
                    if (_delayTimer > 0f)
                    {
                        _delayTimer -= dt;
                        if (_delayTimer <= 0f)
                            PaperTurnSound.Play();
                        return;
                    }

                    Turn(CoverTurnSpeed * dt);

                    // B turns from 0 to 1 while A follows from -1 to 0, so the cover lifts off the
                    // first page underneath.
                    PageMeshB.TurnAmount = _turnValue;
                    PageMeshA.TurnAmount = _turnValue - 1.0f;
                    // The cover turn does not use MoveIndex, so the index moves to page 1 here
                    // once the turn is past halfway.
                    if (_pageIndex == 0 && _turnTimer > 0.5f)
                    {
                        ++_pageIndex;
                        UpdateText(this.Story.Pages[_pageIndex]);
                    }
                    
                    if (_turnTimer >= 1.0f)
                    {
                        // Ending with A at 0 and B at 1 leaves A, the first page, at the lower z
                        // and in front.
                        PageMeshA.TurnAmount = 0f;
                        PageMeshB.TurnAmount = 1f;
                        _state = State.WaitForInput;
                        _turnTimer = 0f;

                        SpeachSource.clip = this.Story.Pages[1].Speach;
                        // Speech for page 1 only plays in auto mode.
                        if (_autoRead && SpeachSource.clip != null)
                            SpeachSource.PlayDelayed(1.5f);
                    }

                    UpdateOffsets();
                    break;

                case State.WaitForInput:
                    if(_autoRead && !SpeachSource.isPlaying)
                    {
                        // Auto mode waits 2 s of unsmoothed time after the speech stops, then
                        // turns forward. On the last page TurnPage refuses, and the timer resets
                        // and tries again every 2 s.
                        _autoTurnTimer += RTime.Delta;
                        if (_autoTurnTimer > 2f)
                        {
                            TurnPage(TurnDirection.Left);
                            _autoTurnTimer = 0f;
                        }
                    }
                    UpdatePageInput();
                    break;

                case State.PageTurn:
                    // Input is still read during a turn, so a swipe can reverse the turn or be
                    // queued.
                    UpdatePageInput();
                    Turn(TurnSpeed * dt);
                    // _turnA decides which mesh lifts with the positive amount and which follows
                    // with the amount minus 1.
                    if (_turnA)
                    {
                        PageMeshA.TurnAmount = _turnValue - 1.0f;
                        PageMeshB.TurnAmount = _turnValue;
                    }
                    else
                    {
                        PageMeshA.TurnAmount = _turnValue;
                        PageMeshB.TurnAmount = _turnValue - 1.0f;
                    }

                    UpdateOffsets();

                    if (IsDoneTurning)
                        OnDoneTurning();
                    break;
                
                case State.Quit:
                    if (!BookApp.Instance.Fader.IsPlaying)
                    {
                        SetActive(false);
                        BookApp.Instance.BackToMenu();
                    }
                    break;
            }
        }

        void UpdateOffsets()
        {
            // Depth is -1 + |turn amount|. A flat page sits at -1, a fully turned one at 0 and a
            // half-turned one at -0.5.
            PageMeshA.transform.localPosition = new Vector3(0, 0, -1.0f + Mathr.Abs(PageMeshA.TurnAmount));
            PageMeshB.transform.localPosition = new Vector3(0, 0, -1.0f + Mathr.Abs(PageMeshB.TurnAmount));
        }

        void OnDoneTurning()
        {
            FxSource.Stop();

            // Left turns finish at 1, where IsZero is false, and right turns finish at 0. In both
            // cases the two sides match and the meshes swap roles. A right turn from rest also
            // swapped them once in TurnPage.
            if (_turnTimer.IsZero() == (_animDirection == TurnDirection.Right))
                _turnA = !_turnA;

            SpeachSource.clip = this.Story.Pages[_pageIndex].Speach;
            if (_autoRead && SpeachSource.clip != null)
                SpeachSource.PlayDelayed(0.75f);

            PageMeshA.TurnAmount = 0f;
            PageMeshB.TurnAmount = 0f;
            _turnTimer = 0f;
            _state = State.WaitForInput;

            //Queue page moves
            if (_queuePageTurns != 0)
            {
                // One queued turn is used per completed turn, even if CanTurn refuses it, so the
                // count always moves toward zero. _turnScale is kept, so queued turns run at the
                // drag speed.
                if (_queuePageTurns > 0)
                {
                    if (CanTurn(TurnDirection.Right))
                        TurnPage(TurnDirection.Right);
                    _queuePageTurns--;
                }
                else
                {
                    if (CanTurn(TurnDirection.Left))
                        TurnPage(TurnDirection.Left);
                    _queuePageTurns++;
                }
            }
            else
            {
                _state = State.WaitForInput;
                _turnScale = 1f;
            }
        }

        void Turn(float delta)
        {
            // The previous timer is kept to detect crossing the 0.5 midpoint.
            float a = _turnTimer;

            _turnTimer += (_animDirection == TurnDirection.Right ? -delta : delta) * _turnScale;

            //Critical point for text updating
            if (_animDirection == TurnDirection.Right)
            {
                // Text switches to the current page at the midpoint in whichever direction the
                // turn moves. MoveIndex has already changed _pageIndex when the turn began.
                if (_turnTimer <= 0.5f && a > 0.5f)
                    UpdateText(this.Story.Pages[_pageIndex]);
            }
            else
            {
                if (_turnTimer >= 0.5f && a < 0.5f)
                    UpdateText(this.Story.Pages[_pageIndex]);
            }

            if (_animDirection == TurnDirection.Right)
                _turnValue = 1f - EaseMath.Animate(TurnAnim, _turnTimer, 1f, 0f);
            else
                _turnValue = EaseMath.Animate(TurnAnim, _turnTimer, 0f, 1f);

            Color c = TextRenderer.material.color;
            // Alpha is (max(t, 1-t) - 0.8) * 5. It is 1 at t = 0 or 1, 0.5 at t = 0.9 and zero or
            // less from t = 0.2 to 0.8, so the text is hidden mid-turn.
            c.a = (Mathr.Max(_turnTimer, 1f - _turnTimer) - 0.8f) * 5f;
            TextRenderer.material.color = c;
            TextShade.OpacityPercent = c.a * ShadeAlpha;
        }

        bool CanTurn(TurnDirection dir)
        {
            // Right moves back one page and is blocked on the cover; Left moves forward and is
            // blocked on the last page.
            if (_pageIndex == 0 && dir == TurnDirection.Right)
                return false;
            if (_pageIndex == this.Story.Pages.Length - 1 && dir == TurnDirection.Left)
                return false;

            return true;
        }

        void MoveIndex(TurnDirection dir)
        {
            PaperTurnSound.Play();

            _pageIndex += dir == TurnDirection.Left ? 1 : -1;
            _pageIndex = Mathr.Clamp(_pageIndex, 0, this.Story.Pages.Length - 1);

            // The new page image goes onto the back mesh, the one at higher z, before the turn
            // reveals it.
            BackMesh.renderer.material.mainTexture = this.Story.Pages[_pageIndex].Image;
        }

        public bool TurnPage(TurnDirection dir)
        {
            if (!CanTurn(dir))
                return false;

            // A zero timer means no turn is running, unless the state is already PageTurn. A right
            // turn from rest starts at 1 and counts down.
            if (_turnTimer.IsZero())
            {
                if (_state == State.PageTurn)
                    return false;
                else if (dir == TurnDirection.Right)
                {
                    _turnTimer = 1f;
                    _turnA = !_turnA;
                }
            }
            else if (_animDirection == dir)
                return false;

            _animDirection = dir;
            _state = State.PageTurn;

            MoveIndex(dir);

            return true;
        }

        void UpdatePageInput()
        {
            int pointers = 0;

            //Drag
            foreach (InputPointer pointer in InputManager.Current.Pointers)
            {
                if (pointer.IsReleased)
                    continue;
                
                pointers++;

                // Only horizontal movement of at least 28 per frame counts as a swipe.
                float delta = Mathr.Abs(pointer.ScreenDelta.x);
                if (delta < TurnPageDragThreshold)
                    continue;
                    
                // _dragX holds the largest swipe since all pointers lifted. The turn speed becomes
                // 0.02 times that, but never drops below its current value; for example, 100 gives
                // 2x speed.
                _dragX = Mathr.Max(_dragX, delta);
                _turnScale = Mathr.Max(_dragX * 0.02f, _turnScale);

                // A rightward swipe turns Right, back to the previous page.
                bool dir = pointer.ScreenDelta.x > 0f;
                TurnDirection dirE = dir ? TurnDirection.Right : TurnDirection.Left;
                if (TurnPage(dirE))
                {
                    //Fine
                }
                else if (!this.IsDoneTurning && pointer.State != ActionState.Closed)
                    _queuePageTurns += dir ? 1 : -1;

                // A closed pointer no longer queues turns, and ReleasePointer will not treat it as
                // a tap.
                pointer.State = ActionState.Closed;
                pointer.AssignedObject = null;
            }

            if (pointers == 0)
                _dragX = 0f;
        }

        #endregion

        #region IGuiEventReciever
        public bool CanReceivePointers { get { return Active; } }

        /// <summary>
        /// Every pointer is accepted and marked DownAssigned.
        /// </summary>
        public bool AssignPointer(InputPointer pointer)
        {
            pointer.State = Rapid.Input.ActionState.DownAssigned;
            return true;
        }

        public void ReleasePointer(InputPointer pointer)
        {
            // Only releases not consumed as swipes count as taps, and only while no turn is
            // running. They are converted to world space with the main camera and hit-checked
            // against the current page, with any sound played through FxSource.
            if (pointer.State != ActionState.Closed)
            {
                if (_state == State.WaitForInput || _state == State.WaitForOption)
                {
                    Vector3 mousePoint = Camera.main.ScreenToWorldPoint(pointer.ScreenPosition);
                    Story.Pages[_pageIndex].HitCheckEvents(mousePoint, _isWide, FxSource);
                }
            }
        }

        void SelectMode(bool autoRead)
        {
            // Clip 1 of both animators plays, and the cover waits 1.1 s before it turns.
            _state = State.CoverTurn;
            ReadSelfAnimator.Play(1, false, 0f);
            ReadAutoAnimator.Play(1, false, 0.1f);

            _autoRead = autoRead;

            _delayTimer = 1.1f;
        }

        public void OnClick(IGuiClickable sender, WorldPointer pointer)
        {
            switch (sender.Name)
            {
                case "readself":
                    SelectMode(false);
                    ReadSelectSound.Play();
                    break;
                case "readauto":
                    SelectMode(true);
                    ReadSelectSound.Play();
                    break;
                case "Text":
                    // Tapping the text replays the current page's speech if it is not already
                    // playing.
                    if (this.SpeachSource.clip != null && !this.SpeachSource.isPlaying)
                        this.SpeachSource.Play();
                    break;
            }
        }

        public void OnSnap(ScrollList sender)
        {
        }

        public void OnSubmit(TextInput sender)
        {
        }
        #endregion

        void OnDrawGizmos()
        {
            // Draws the current page's debug gizmos with the current wide or narrow layout.
            if (this.Story != null)
                this.Story.Pages[_pageIndex].DebugDraw(_isWide);
        }
    }

    
}
