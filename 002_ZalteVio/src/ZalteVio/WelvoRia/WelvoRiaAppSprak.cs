/*
 * Drives the app's main menu. It routes GUI clicks to info screens, the movie manager, a language
 * toggle, links, movie playback and two mini-games, and it tracks the open screen so that pointer
 * handling and the GUI hit mask match it. The unlock state lives in PlayerPrefs; UpdatePurchased
 * pushes it to the lock icons and movies, while Purchase, RestorePurchases and the store callbacks
 * OnPurchased and FailedStoreAction move it and the loader popup along. Update polls the store for
 * restore and purchase timeouts, fades the menu music back in after a video, and plays a
 * punch-scale bounce on the snapped list item and on the last clicked button.
 */
#pragma warning disable 0414
using UnityEngine;
using System;
using System.Collections.Generic;
using Rapid;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;

namespace ZalteVio.WelvoRia
{
    public class WelvoRiaAppSprak : MonoExtended, IPointerHandler, IGuiEventReciever, IMovieCollection
    {
        private enum AppScreen
        {
            MainMenu,
            Info,
            InfoPopup,
            MovieManager,
            LanguageSelect,
            InGame
        }

        private const string UnlockedPrefId = "UnlockedAll";
        /// <summary>
        /// Set in Awake so other code can reach this component; a later instance overwrites it.
        /// </summary>
        public static WelvoRiaAppSprak Instance;
        public  GameObject  TextAv, TextPa;
        public  GameObject  Quad;
        public GameObject[] hands;
        /// <summary>
        /// The open screen. AssignPointer reads it to decide what a tap no control took does, and
        /// the click handlers and LanguageSelected set it.
        /// </summary>
        private             AppScreen _screen;

        public SpriteQuad BgQuad;
        public SpriteQuad TopKuliss;
        public SpriteQuad BottomKuliss;

        public GameObject Menu;
        public GameObject BackMenuBtn;
        public ScrollList MainOptions;

        public AudioReference ForwardSound;
        public AudioReference BackwardSound;
        public AudioReference SnapSound;
        public AudioReference LockedSound;

        public float BounceSpeed = 1.5f;
        private float _musicVolume = 1f;

        /// <summary>
        /// Item bouncing after a scroll-list snap, with its 0-to-1 progress in _bounceScaleTimer;
        /// null means no snap bounce is running.
        /// </summary>
        private Transform _bounceScale;
        private          float     _bounceScaleTimer;
        /// <summary>
        /// The same bounce for the last clicked button, driven by AnimateButton and by Update at
        /// 1.5 times BounceSpeed.
        /// </summary>
        private          float     _animElemTimer;
        private          Transform _animateElement;

        public PopupDialog InfoDialog;
        public Rapid.Unity.Behaviours.ColorTweener InfoDialogFade;
        public GameObject InfoScreen;
        public Rapid.Unity.EaseAnimator2 InfoAnimator;
        public Rapid.Unity.Behaviours.ColorTweener InfoFade;

        public MovieManagerScreen MovieManager;
        public MovieInfo[] Movies;
        public MemoryGameBasic MemoryGame;
        public PuzzleGame PuzzleGame;

        public Rapid.Unity.Behaviours.ColorTweener Fader;
        public Rapid.Unity.Behaviours.ColorTweener LoadFader;

        public GameObject[] Locks;
        public static bool IsPurchased
        {
            // Needs the key and a value above 1. OnPurchased stores 2, so a missing key or a
            // stored 0 or 1 both read as not purchased.
            get { return PlayerPrefs.HasKey(UnlockedPrefId) && PlayerPrefs.GetInt(UnlockedPrefId) > 1; }
        }

        public TextMesh PurchasePriceText;
        public WelvoRiaStore Store;

        public AudioSource Music;
        /// <summary>
        /// Nonzero while the music is being brought back after a video; OnPlayVideo sets it to 1,
        /// and Update clears it once the volume is restored.
        /// </summary>
        [HideInInspector] public int MusicFade;
        public bool AdHoc;
        public bool ForceSwedish;

        /// <summary>
        /// Chooses which half of Movies the movie buttons play and which texts, quad and hands are
        /// shown; the "purchase" click flips it.
        /// </summary>
        public bool Sprak = false;

        private float _musicFaderTimer;
        private bool _pausedMusic;
        private bool _loading;

        public MovieInfo[] MovieData
        {
            get { return Movies; }
        }


        protected override void Awake()
        {
            // The static is assigned before base.Awake runs, so it is already in place during that
            // call.
            WelvoRiaAppSprak.Instance = this;
            base.Awake();

            if (ForceSwedish)
            {
                LanguageDatabase.CurrentLanguage = SystemLanguageExtended.Swedish;
            }
        }


        void Start()
        {
            Application.targetFrameRate = 60;
            ForwardSound.Initialize();
            BackwardSound.Initialize();
            SnapSound.Initialize();
            LockedSound.Initialize();

            AppUtils.CoverScreen(BgQuad);
            AppUtils.CoverScreenX(TopKuliss, Camera.main);
            AppUtils.CoverScreenX(BottomKuliss, Camera.main);

            // The inspector volume becomes the target that the post-video fade climbs back to.
            _musicVolume = Music.volume;

            for (int i = 0; i < Movies.Length; i++)
            {
                var info = Movies[i];
                info.Initialize();
                info.UpdateState();
            }

            // Lock icons and movie locks reflect the saved state before any restore finishes.
            UpdatePurchased();

            // Try to restore purchases.
            if (!IsPurchased && Application.internetReachability != NetworkReachability.NotReachable)
            {
                Store.AutoDisableOnRestored = true;
                StartCoroutine(CheckPurchases());
            }
        }

        /// <summary>
        /// Only pausing is recorded; on resume, the music fade in Update waits for a touch inside
        /// the screen before continuing.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                _pausedMusic = true;
            }
        }


        /// <summary>
        /// Silences and disables the music for video playback and arms the fade-in; after 0.5 s of
        /// unpaused time, Update restarts it.
        /// </summary>
        public void OnPlayVideo()
        {
            Music.volume = 0f;
            Music.mute = true;
            Music.Stop();
            Music.gameObject.SetActive(false);
            MusicFade = 1;
            _musicFaderTimer = 0.5f;
        }

        /// <summary>
        /// Waits 2.5 s, gives up if offline, activates the store if needed and polls every 0.1 s
        /// until it is idle before asking for a restore. _isRestoring stays false here, so a
        /// restored purchase goes through the normal OnPurchased path.
        /// </summary>
        private System.Collections.IEnumerator CheckPurchases()
        {
            yield return new WaitForSeconds(2.5f);

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield break;
            }

            if (!Store.Active)
            {
                Store.SetActive(true);
            }

            while (Store.InUse)
            {
                yield return new WaitForSeconds(0.1f);
            }

            Store.RestorePurchases();
        }

        public void UpdatePurchased()
        {
            bool locked = !IsPurchased;

            for (int i = 0; i < Locks.Length; i++)
            {
                var l = Locks[i];
                l.SetActive(locked);
            }

            for (int i = 0; i < Movies.Length; i++)
            {
                var m = Movies[i];
                // Free movies stay unlocked whatever the purchase state; all other movies follow
                // it.
                m.Locked = m.Free ? false : locked;
            }
        }

        /// <summary>
        /// Works through the purchase preconditions in order, rerunning itself through
        /// PurchaseRoutine until the store is active and has its products.
        /// </summary>
        private void Purchase()
        {
            // In the editor or an AdHoc build, the unlock is granted at once without touching the
            // store.
            if (Application.isEditor || AdHoc)
            {
                OnPurchased("welvoria", false);
                PopupDialog.ShowPopup(LanguageDatabase.GetText("PurchaseSuccess"), 3f);
                UpdatePurchased();
                return;
            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupDialog.ShowPopup(LanguageDatabase.GetText("StoreRequiresInternet"), 4.5f, true);
                return;
            }

            if (!PopupLoader.Instance.Active)
            {
                PopupLoader.Show(16f);
            }

            // Each pass waits 1 s through PurchaseRoutine and then runs every check again from the
            // top.
            if (!Store.Active)
            {
                Store.SetActive(true);
                StartCoroutine(PurchaseRoutine(1f));
                return;
            }

            if (!Store.HasRecievedProducts)
            {
                StartCoroutine(PurchaseRoutine(1f));
                return;
            }

            Store.Purchase("welvoria_unlock_swe");
            // Arms the 16 s watchdog that Update counts down while the store reports it is in use.
            _purchaseTimer = 16f;
        }

        private System.Collections.IEnumerator PurchaseRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            Purchase();
        }

        /// <summary>
        /// Called on store failure, and by Update when a restore ends with the store idle; clearing
        /// the flag lets pointers and clicks through again.
        /// </summary>
        public void FailedStoreAction()
        {
            _isRestoring = false;
            PopupLoader.Hide();
        }

        public void OnPurchased(string id, bool silent)
        {
            Debug.Log("Saving purchase.. " + id);
            // Saved first so IsPurchased is already true on every path below.
            PlayerPrefs.SetInt(UnlockedPrefId, 2);

            // A restore result clears the loader and updates the locks. It shows no popup.
            if (_isRestoring)
            {
                _isRestoring = false;
                PopupLoader.Hide();
                UpdatePurchased();
                return;
            }

            PopupLoader.Hide();

            if (silent)
            {
            }
            else
            {
                PopupDialog.ShowPopup(LanguageDatabase.GetText("PurchaseSuccess"), 3f);
            }

            Debug.Log("Done!");
            UpdatePurchased();
            // Disarms the purchase watchdog so Update does not later report lost contact.
            _purchaseTimer = -1f;
        }

        /// <summary>
        /// Refuses when offline or already restoring. Otherwise it shows the loader and sets
        /// _isRestoring, which also blocks pointers and clicks through IsLoading, then starts the
        /// store restore.
        /// </summary>
        private void RestorePurchases()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupDialog.ShowPopup(LanguageDatabase.GetText("StoreRequiresInternet"), 4.5f, true);
                return;
            }

            if (_isRestoring)
            {
                return;
            }

            if (!PopupLoader.Instance.Active)
            {
                PopupLoader.Show(6f);
            }

            _isRestoring = true;
            Store.RestorePurchases();
        }

        private System.Collections.IEnumerator RestoreRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            RestorePurchases();
        }

        private float _purchaseTimer = -1f;
        private bool _isRestoring;

        void Update()
        {
            // The store is idle again: a restore that brought nothing back ends here.
            if (_isRestoring && !Store.InUse)
            {
                FailedStoreAction();
            }

            // Purchase watchdog: it counts down only while the store is busy. Reaching zero
            // reports lost contact; the store going idle first just closes the loader. Both paths
            // reset the hit mask to -1.
            if (_purchaseTimer > 0f)
            {
                if (Store.InUse)
                {
                    _purchaseTimer -= RTime.Delta;

                    if (_purchaseTimer <= 0f)
                    {
                        _purchaseTimer = -1f;
                        PopupDialog.ShowPopup(LanguageDatabase.GetText("LostContactStore"), 7f, true);
                        PopupLoader.Hide();
                        Control.HitMask = -1;
                    }
                }
                else
                {
                    _purchaseTimer = -1f;
                    PopupLoader.Hide();
                    Control.HitMask = -1;
                }
            }

            if (MusicFade > 0)
            {
                // After an app pause, the music stays off until a touch lands inside the screen
                // bounds.
                if (_pausedMusic)
                {
                    if (Input.touchCount > 0)
                    {
                        var p = Input.touches[0].position;

                        if (p.x >= 0 && p.y >= 0 && p.x < Screen.width && p.y < Screen.height)
                        {
                            _pausedMusic = false;
                        }
                    }
                }
                else
                {
                    if (_musicFaderTimer > 0)
                    {
                        _musicFaderTimer -= RTime.Delta;
                    }
                    else
                    {
                        if (!Music.isPlaying)
                        {
                            Music.mute = false;
                            Music.gameObject.SetActive(true);
                            Music.Play();
                        }

                        float v = Music.volume;
                        // Volume climbs by 0.6 per unit of SmoothDelta, so going from 0 to a saved
                        // volume of 1 takes about 1.7 s. The fade ends when SeekLinear returns
                        // true.
                        if (Rapid.Mathr.SeekLinear(ref v, _musicVolume, 0.6f * RTime.SmoothDelta))
                        {
                            MusicFade = 0;
                        }

                        Music.volume = v;
                    }
                }
            }

            if (_bounceScale != null)
            {
                // Dragging the list cancels the bounce at once and restores normal scale; the
                // return also skips the button animation for this frame.
                if (MainOptions.IsDragging)
                {
                    _bounceScaleTimer = 0f;
                    _bounceScale.localScale = Vector3.one;
                    _bounceScale = null;
                    return;
                }
                else
                {
                    if (Rapid.Mathr.SeekLinear(ref _bounceScaleTimer, 1f, BounceSpeed * RTime.SmoothDelta))
                    {
                        _bounceScaleTimer = 0f;
                        _bounceScale.localScale = Vector3.one;
                        _bounceScale = null;
                        return;
                    }
                    else
                    {
                        // Punch gives the bounce offset, and width grows three times as much as
                        // height; for example, v = 0.5 gives a scale of (1.15, 1.05, 1).
                        float v = Rapid.EaseMath.Punch(_bounceScaleTimer);
                        var s = new Vector3(1f + v * 0.3f, 1f + v * 0.1f, 1f);
                        _bounceScale.localScale = s;
                    }
                }
            }

            if (_animateElement != null)
            {
                // At the default BounceSpeed of 1.5, this advances 2.25 per unit of SmoothDelta,
                // so the button bounce lasts about 0.44 s.
                if (Rapid.Mathr.SeekLinear(ref _animElemTimer, 1f, BounceSpeed * 1.5f * RTime.SmoothDelta))
                {
                    _animElemTimer = 0f;
                    _animateElement.localScale = Vector3.one;
                    _animateElement = null;
                }
                else
                {
                    float v = Rapid.EaseMath.Punch(_animElemTimer);
                    var s = new Vector3(1f + v * 0.3f, 1f + v * 0.1f, 1f);
                    _animateElement.localScale = s;
                }
            }
        }

        /// <summary>
        /// A button already bouncing is snapped back to normal scale before the new one starts, so
        /// only one button animates at a time.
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

        #region input

        /// <summary>
        /// Only a running restore counts as loading; the _loading flag set by the game coroutines
        /// is not read here.
        /// </summary>
        private bool IsLoading
        {
            get
            {
                return _isRestoring;
            }
        }

        public bool CanReceivePointers
        {
            get
            {
                return true;
            }
        }

        private List<WorldPointer> _pointers;

        /// <summary>
        /// Offers the pointer to the GUI through one WorldPointer per camera; if a control takes
        /// it, the pointer is locked and claimed.
        /// </summary>
        public bool AssignPointer(InputPointer pointer)
        {
            if (IsLoading)
            {
                Debug.Log("Loading..");
                return false;
            }

            var cams = CameraManager.Current.AllCameras;
            // The list is reused across calls and cleared each time, so it only holds the current
            // pointer's per-camera entries.
            _pointers = _pointers ?? new List<WorldPointer>(cams.Length);
            _pointers.Clear();

            for (int i = 0; i < cams.Length; i++)
            {
                _pointers.Add(new WorldPointer(pointer, cams[i]));
            }

            bool canContinue = Control.AssignPointer(_pointers, UnityEngine.Application.isEditor);
            if (canContinue)
            {
                pointer.State = ActionState.Locked;
                return true;
            }

            // From here on, no control took the pointer, so the open screen decides the outcome.
            if (_screen == AppScreen.Info)
            {
                // do nothing.
                return false;
            }

            if (_screen == AppScreen.InfoPopup)
            {
                // A tap anywhere ends the info-popup state and restores the full hit mask.
                _screen = AppScreen.MainMenu;
                Control.HitMask = -1;
                return true;
            }

            if (_screen == AppScreen.MovieManager)
            {
                // do nothing
                return false;
            }

            // Both mini-games can receive the same pointer; the method still returns false,
            // because canContinue is false at this point.
            if (MemoryGame.Active)
            {
                MemoryGame.AssignPointer(pointer);
            }

            if (PuzzleGame.Active)
            {
                PuzzleGame.AssignPointer(pointer);
            }

            return canContinue;
        }

        /// <summary>
        /// Only the puzzle is told about releases; the memory game gets no release call.
        /// </summary>
        public void ReleasePointer(InputPointer pointer)
        {
            if (PuzzleGame.Active)
            {
                PuzzleGame.ReleasePointer(pointer);
            }
        }

        private void ShowInfo()
        {
            InfoScreen.SetActive(true);
            _screen = AppScreen.Info;
            // Replaces the hit mask with one built from just the GuiLayer2 flag; the close
            // handlers restore it by setting -1.
            Control.HitMask = Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer2"), true);
            InfoAnimator.Play(0, false, 0f);
            InfoFade.In();
        }

        private void ShowInfoPopup(String text)
        {
            _screen = AppScreen.InfoPopup;
            Control.HitMask = Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer2"), true);
            // The dialog is given a 99999-second duration; the popup state ends through a tap in
            // AssignPointer or the close button.
            InfoDialog.Show(text, 99999f);
            InfoDialogFade.SetActive(true);
            InfoDialogFade.In();
            InfoDialogFade.DisableWhenDone = false;
        }

        #endregion

        #region screens

        /// <summary>
        /// Started after the caller fades LoadFader in; after the delay, the game replaces the menu
        /// and the fader goes back out.
        /// </summary>
        private System.Collections.IEnumerator LaunchMemory(float delay)
        {
            _loading = true;
            yield return new WaitForSeconds(delay);
            MemoryGame.LoadGame();
            MemoryGame.SetActive(true);
            Menu.SetActive(false);
            BackMenuBtn.SetActive(true);
            _loading = false;

            LoadFader.Out();
        }

        private System.Collections.IEnumerator LaunchPuzzle(float delay)
        {
            _loading = true;
            yield return new WaitForSeconds(delay);
            PuzzleGame.SetActive(true);
            Menu.SetActive(false);
            BackMenuBtn.SetActive(true);
            _loading = false;

            LoadFader.Out();
        }

        /// <summary>
        /// Fades in and polls every 0.1 s until the fader component disables itself, then closes
        /// whichever game is active and brings the menu back.
        /// </summary>
        private System.Collections.IEnumerator QuitGameRoutine()
        {
            _loading = true;
            LoadFader.In();

            while (LoadFader.enabled)
            {
                yield return new WaitForSeconds(0.1f);
            }

            if (MemoryGame.Active)
            {
                MemoryGame.SetActive(false);
            }

            if (PuzzleGame.Active)
            {
                PuzzleGame.SetActive(false);
            }

            Menu.SetActive(true);
            BackMenuBtn.SetActive(false);
            LoadFader.Out();
        }

        #endregion

        private void LanguageSelected()
        {
            _screen = AppScreen.MainMenu;
            Control.HitMask = -1;
        }

        #region gui

        /// <summary>
        /// Dispatches on the lower-cased control name. Cases that break end with the button bounce
        /// and ForwardSound; cases that return skip both.
        /// </summary>
        public void OnClick(IGuiClickable sender, WorldPointer pointer)
        {
            if (IsLoading)
            {
                return;
            }

            if (sender == null)
            {
                Debug.Log("Sender == null");
            }

            string s = sender.Name.ToLower();
            string clickedName = sender.Name;

            switch (s)
            {
                case "back":
                    // Run-in-background and the sleep timeout are restored only when the file
                    // streamer is not enabled.
                    if (!FileStreamer.Instance.enabled)
                    {
                        Application.runInBackground = false;
                        Screen.sleepTimeout = SleepTimeout.SystemSetting;
                    }
                    Control backControl = sender as Control;
                    if (backControl != null)
                    {
                        AnimateButton(backControl.transform);
                    }
                    return;
                case "btn_info":
                    ShowInfo();
                    break;
                case "btn_info_close":
                    _screen = AppScreen.MainMenu;
                    Control.HitMask = -1;
                    InfoAnimator.Play(0, true, 0f);
                    InfoFade.Out();
                    break;
                case "btn_info_popup_close":
                    _screen = AppScreen.MainMenu;
                    Control.HitMask = -1;
                    break;
                case "btn_moviedownloader_close":
                    _screen = AppScreen.MainMenu;
                    MovieManager.Hide();
                    Control.HitMask = -1;
                    break;
                case "btn_info_games":
                    ShowInfoPopup(LanguageDatabase.GetText("InfoGames"));
                    break;
                case "btn_info_movies":
                    ShowInfoPopup(LanguageDatabase.GetText("InfoMovies"));
                    break;
                case "btn_info_store":
                    ShowInfoPopup(LanguageDatabase.GetText("InfoStore"));
                    break;
                case "btn_info_prizes":
                    ShowInfoPopup(LanguageDatabase.GetText("InfoPrizes"));
                    break;
                case "btn_downloads":
                    _screen = AppScreen.MovieManager;
                    MovieManager.Show();
                    break;
                case "back_menu":
                    StartCoroutine(QuitGameRoutine());
                    break;
                case "reactivate":
                    RestorePurchases();
                    break;
                case "purchase":
                    // Visibility is set from the old value before Sprak is flipped: with Sprak
                    // false, TextPa and the hands show, the quad hides, and Sprak becomes true.
                    if (Sprak)
                    {
                        TextAv.SetActive(true);
                        TextPa.SetActive(false);
                    }
                    else
                    {
                        TextAv.SetActive(false);
                        TextPa.SetActive(true);
                    }
                    Quad.SetActive(Sprak);
                    foreach (var hand in hands)
                    {
                        hand.SetActive(!(Sprak));
                    }
                    Sprak = !(Sprak);
                    break;
                case "btn_lang":
                    _screen = AppScreen.LanguageSelect;
                    LanguagePopup.ShowPopup(LanguageSelected);
                    break;
                case "trailer":
                    FreeAppPopup.Instance.PlayTrailer();
                    break;
                case "memo":
                    // Only the element currently snapped in MainOptions launches a game; a tap on
                    // another item returns without sound or bounce.
                    if ((object) sender != (object) MainOptions.SnappedElement)
                    {
                        return;
                    }

                    LoadFader.In();
                    StartCoroutine(LaunchMemory(0.7f));
                    break;
                case "puzzle":
                    if ((object) sender != (object) MainOptions.SnappedElement)
                    {
                        return;
                    }

                    // The puzzle also needs the unlock; while locked, the click is ignored without
                    // feedback.
                    if (IsPurchased == false)
                    {
                        return;
                    }

                    LoadFader.In();
                    StartCoroutine(LaunchPuzzle(0.7f));
                    break;
                default:
                    if (clickedName.StartsWith("movie"))
                    {
                        // The digits after "movie" are a 1-based number: "movie2" plays Movies[1],
                        // or Movies[5] when Sprak is true. A remainder that is not an integer
                        // makes Int32.Parse throw.
                        string str = clickedName.Replace("movie", String.Empty);
                        int id = Int32.Parse(str);

                        if (Sprak == false)
                        {
                            PlayMovie(Movies[id-1]);
                        }
                        else
                        {
                            PlayMovie(Movies[id - 1 + 4]);
                        }
                        return;
                    }
                    else if (clickedName.StartsWith("link"))
                    {
                        // The URL opens only after ParentLockedPopup calls back with true.
                        string link = clickedName.Replace("link:", string.Empty);
                        ParentLockedPopup.Show(code =>
                        {
                            if (!code)
                            {
                                return;
                            }
                            Application.OpenURL(link);
                            Debug.Log(link);
                        });
                        return;
                    }
                    else if (Application.isEditor)
                    {
                        Debug.LogWarning("Unhandled button click: " + sender.Name);
                    }

                    break;
            }

            Control c = sender as Control;
            if (c != null)
            {
                AnimateButton(c.transform);
            }

            ForwardSound.Play();
        }

        private static Dictionary<string, int> ey;

        /// <summary>
        /// Restarts the bounce on the newly snapped element, first resetting any element still
        /// mid-bounce.
        /// </summary>
        public void OnSnap(ScrollList sender)
        {
            var snap = sender.SnappedElement;

            if (snap == null)
            {
                return;
            }

            if (_bounceScale != null)
            {
                _bounceScale.localScale = Vector3.one;
            }

            _bounceScale = snap.transform;
            _bounceScaleTimer = 0f;
            SnapSound.Play(0.5f);
        }

        public void OnSubmit(TextInput sender)
        {
        }

        #endregion

        #region MovieManager

        public void AutoPlay()
        {
        }

        public void StopAutoPlay(bool userCancel)
        {
        }

        public void NextMovie()
        {
        }

        /// <summary>
        /// In the editor, holding Left Control opens MovieLinker's LocalPath instead of playing.
        /// Downloading entries are ignored, locked ones get a popup and a sound, and every streamed
        /// case ends with OnPlayVideo silencing the music.
        /// </summary>
        public void PlayMovie(MovieInfo video)
        {
            if (UnityEngine.Application.isEditor)
            {
                UnityEngine.Debug.Log("Clicked " + video.Id + " " + MovieLinker.Instance.GetServerUrl(video.Id));

                if (Input.GetKey(KeyCode.LeftControl))
                {
                    UnityEngine.Application.OpenURL(MovieLinker.Instance.LocalPath);
                    return;
                }
            }

            if (video.Downloading)
            {
                return;
            }

            if (video.Locked)
            {
                PopupDialog.ShowPopup(LanguageDatabase.GetText("LockedMovies"), 2f, true);
                LockedSound.Play();
                return;
            }

            if (video.Local)
            {
                MovieLinker.Instance.StreamMovie(video.Id, true);
            }
            else if (video.Free && !video.FreeStreaming)
            {
                video.StreamedFree();
                MovieLinker.Instance.StreamMovie(video.Id, false);
            }
            else
            {
                MovieLinker.Instance.StreamMovie(video.Id, false);
            }

            OnPlayVideo();
        }

        #endregion
    }
}
