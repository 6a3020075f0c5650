/*
 * Runs the app: Start sets up sounds, screen covers and movies, applies the stored purchase state
 * and may restore purchases in the background. Button clicks are routed by name to info screens,
 * the movie manager, the store, the two games and movie playback, and _screen records which
 * overlay is open so AssignPointer knows whether pointers may reach a game. Purchase state lives
 * in one PlayerPrefs integer, and UpdatePurchased copies it onto the lock objects and each movie's
 * Locked flag. Update drives store timeouts, fades the music back in after a video and plays the
 * punch-scale animation on snapped and clicked buttons.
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
using Rapid.Unity.Localization;
using UnityEngine;

namespace ZalteVio.WelvoRia
{
    /// <summary>
    /// Entry point of the WelvoRia application, controller class for the whole app.
    /// </summary>
    public class WelvoRiaApp : MonoExtended, IPointerHandler, IGuiEventReciever, IMovieCollection
    {
        private const string UnlockedPrefId = "UnlockedAll";

        public static WelvoRiaApp Instance = null;

        /// <summary>
        /// Only a stored value above 1 counts. OnPurchased writes 2, which passes; the 0 written by
        /// AutoLock in the editor fails, and a missing key fails.
        /// </summary>
        public static bool IsPurchased
        {
            get { return PlayerPrefs.HasKey(UnlockedPrefId) && PlayerPrefs.GetInt(UnlockedPrefId) > 1; }
        }

        private enum AppScreen
        {
            MainMenu,
            Info,
            InfoPopup,
            MovieManager,
            LanguageSelect,
            InGame,
        }

        /// <summary>
        /// Read by AssignPointer: Info and MovieManager keep pointers away from the games, and
        /// InfoPopup closes on the next tap that no GUI control takes.
        /// </summary>
        private AppScreen _screen;

        // References

        public SpriteQuad BgQuad;
        public SpriteQuad TopKuliss, BottomKuliss;

        public GameObject Menu;
        public GameObject BackMenuBtn;
        public ScrollList MainOptions;

        public AudioReference ForwardSound, BackwardSound, SnapSound, LockedSound;

        /// <summary>
        /// Element last snapped in MainOptions, scaled by Update while _bounceScaleTimer runs from
        /// 0 to 1.
        /// </summary>
        private Transform _bounceScale;
        private float _bounceScaleTimer;
        private float _animElemTimer;
        /// <summary>
        /// Button last clicked, animated the same way as _bounceScale but faster.
        /// </summary>
        private Transform _animateElement;

        public PopupDialog InfoDialog;
        public ColorTweener InfoDialogFade;
        public GameObject InfoScreen;
        public EaseAnimator2 InfoAnimator;
        public ColorTweener InfoFade;

        public MovieManagerScreen MovieManager;
        /// <summary>
        /// Also returned as MovieData; a button named movieN plays Movies[N - 1].
        /// </summary>
        public MovieInfo[] Movies;

        public MemoryGameBasic MemoryGame;

        public PuzzleGame PuzzleGame;

        public ColorTweener Fader;
        public ColorTweener LoadFader;

        public GameObject[] Locks;

        public TextMesh PurchasePriceText;
        public WelvoRiaStore Store;

        public AudioSource Music;
        /// <summary>
        /// Nonzero while the music still has to come back after a video: OnPlayVideo sets 1, and
        /// Update clears it once the volume reaches _musicVolume.
        /// </summary>
        [HideInInspector] public int MusicFade = 0;

        public float BounceSpeed = 1.5f;

        public bool AdHoc;
        
        public bool AutoLock;

        public bool ForceSwedish;

        /// <summary>
        /// Volume taken from Music at Start and used as the fade-in target.
        /// </summary>
        private float _musicVolume = 1.0f;

        /// <summary>
        /// True from RestorePurchases until OnPurchased or FailedStoreAction; while set, IsLoading
        /// blocks clicks and pointers.
        /// </summary>
        private bool _isRestoring;
        /// <summary>
        /// Seconds left before a running purchase counts as lost; -1 means no purchase is being
        /// timed.
        /// </summary>
        private float _purchaseTimer = -1.0f;

        private List<WorldPointer> _pointers;
        private float _musicFaderTimer;

        private bool _pausedMusic;
        private static Dictionary<String, int> fm;

        public MovieInfo[] MovieData
        {
            get { return Movies; }
        }

        protected override void Awake()
        {
            Instance = this;
            base.Awake();

            // Swedish overrides the language before any Start runs text lookups.
            if (ForceSwedish)
            {
                LanguageDatabase.CurrentLanguage = SystemLanguageExtended.Swedish;
            }
        }

        void Start()
        {
            // In the editor AutoLock wipes all saved prefs and stores 0, so IsPurchased starts
            // false.
            if (Application.isEditor && AutoLock)
            {
                PlayerPrefs.DeleteAll();
                PlayerPrefs.SetInt(UnlockedPrefId, 0);
            }

            Application.targetFrameRate = 60;

            ForwardSound.Initialize();
            BackwardSound.Initialize();
            SnapSound.Initialize();
            LockedSound.Initialize();

            AppUtils.CoverScreen(BgQuad);
            AppUtils.CoverScreenX(TopKuliss, Camera.main);
            AppUtils.CoverScreenX(BottomKuliss, Camera.main);

            _musicVolume = Music.volume;

            // Every movie is initialized and its state updated before UpdatePurchased sets Locked
            // on it.
            for (int i = 0; i < Movies.Length; i++)
            {
                var mov = Movies[i];
                mov.Initialize();

                mov.UpdateState();
            }

            UpdatePurchased();

            // The background restore runs only when not yet unlocked and a network is reachable.
            if (!IsPurchased && Application.internetReachability != NetworkReachability.NotReachable)
            {
                Store.AutoDisableOnRestored = true;
                StartCoroutine(CheckPurchases());
            }
        }

        /// <summary>
        /// Waits 2.5 s, gives up if offline, activates the store and polls every 0.1 s until it is
        /// idle, then waits 2 s more before restoring. It calls the store directly and leaves
        /// _isRestoring false, so input stays open and Update does not treat the end as a failure.
        /// </summary>
        private IEnumerator CheckPurchases()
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

            Store.SetActive(true);

            // Sleep to be sure
            yield return new WaitForSeconds(2.0f);

            Store.RestorePurchases();
        }

        /// <summary>
        /// Free movies are never locked. Example: unpurchased, a free movie gets Locked = false and
        /// a paid one true; once purchased every movie is unlocked and every lock object hidden.
        /// </summary>
        public void UpdatePurchased()
        {
            bool l = !IsPurchased;
            for (int i = 0; i < Locks.Length; i++)
            {
                var g = Locks[i];
                g.SetActive(l);
            }

            for (int i = 0; i < Movies.Length; i++)
            {
                var m = Movies[i];
                m.Locked = !m.Free && l;
            }
        }

        private void Purchase()
        {
            // In the editor or with AdHoc the unlock is granted at once without the store.
            if (Application.isEditor || AdHoc)
            {
                OnPurchased("welvoria", false);
                PopupDialog.ShowPopup(LanguageDatabase.GetText("PurchaseSuccess"), 3.0f, false);

                UpdatePurchased();
                return;
            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupDialog.ShowPopup(LanguageDatabase.GetText("StoreRequiresInternet"), 4.5f, true);
                return;
            }

            // The loader stays for 16 s, matching _purchaseTimer set below.
            if (!PopupLoader.Instance.Active)
            {
                PopupLoader.Show(16.0f);
            }

            // An inactive store is activated and the purchase retried after 1 s; retries repeat
            // each second as long as products have not arrived.
            if (!Store.Active)
            {
                Store.SetActive(true);
                StartCoroutine(PurchaseRoutine(1.0f));
                return;
            }

            if (!Store.HasRecievedProducts)
            {
                StartCoroutine(PurchaseRoutine(1.0f));
                return;
            }

            Store.Purchase("welvoria_unlock_swe");
            // Update counts this down while the store is busy and reports lost contact when it
            // runs out.
            _purchaseTimer = 16.0f;
        }

        private IEnumerator PurchaseRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            Purchase();
        }

        /// <summary>
        /// Ends a restore and hides the loader; Update calls it once the store goes idle during a
        /// restore.
        /// </summary>
        public void FailedStoreAction()
        {
            _isRestoring = false;

            PopupLoader.Hide();
        }

        /// <summary>
        /// Writes 2, which IsPurchased accepts. A restore takes the quiet path: no success popup
        /// and _purchaseTimer left as it is; otherwise the popup shows unless silent, and the timer
        /// is cleared.
        /// </summary>
        public void OnPurchased(string id, bool silent)
        {
            Debug.Log("Saving purchase.. " + id);
            PlayerPrefs.SetInt(UnlockedPrefId, 2);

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
                PopupDialog.ShowPopup(LanguageDatabase.GetText("PurchaseSuccess"), 3.0f, false);
            }

            Debug.Log("Done!");
            UpdatePurchased();
            _purchaseTimer = -1.0f;
        }

        /// <summary>
        /// A second call while a restore runs does nothing; the loader shows for 6 s.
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
                PopupLoader.Show(6.0f);
            }

            _isRestoring = true;
            Store.RestorePurchases();
        }

        private IEnumerator RestoreRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            RestorePurchases();
        }

        void Update()
        {
            // The store is idle again: a restore that brought nothing back ends here.
            if (_isRestoring && !Store.InUse)
            {
                FailedStoreAction();
            }

            // Example: a purchase arms 16 s; if the store stays busy that long the lost-contact
            // popup appears. If the store goes idle first, the loader is hidden without a message.
            // Either way HitMask -1 opens input to all layers again.
            if (_purchaseTimer > 0)
            {
                if (Store.InUse)
                {
                    _purchaseTimer -= RTime.Delta;
                    if (_purchaseTimer <= 0)
                    {
                        _purchaseTimer = -1.0f;
                        PopupDialog.ShowPopup(LanguageDatabase.GetText("LostContactStore"), 7.0f, true);
                        PopupLoader.Hide();
                        Control.HitMask = -1;
                    }
                }
                else
                {
                    _purchaseTimer = -1.0f;
                    PopupLoader.Hide();
                    Control.HitMask = -1;
                }
            }

            if (MusicFade > 0)
            {
                // After the app was paused, the fade waits for a touch inside the screen before
                // going on.
                if (_pausedMusic)
                {
                    if (Input.touchCount > 0)
                    {
                        Vector2 np = Input.touches[0].position;
                        if (np.x >= 0 && np.y >= 0 && np.x < Screen.width && np.y < Screen.height)
                        {
                            _pausedMusic = false;
                        }
                    }
                }
                else
                {
                    // OnPlayVideo sets a 0.5 s wait before the music restarts.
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

                        float target = _musicVolume;

                        float dVol = Music.volume;
                        // The volume rises 0.6 per second from the 0 set by OnPlayVideo, so
                        // reaching a volume of 1.0 takes about 1.7 s.
                        if (Mathr.SeekLinear(ref dVol, target, 0.6f*RTime.SmoothDelta))
                        {
                            MusicFade = 0;
                        }

                        Music.volume = dVol;
                    }
                }
            }

            if (_bounceScale != null)
            {
                // Dragging the list cancels the bounce and resets the scale; the return also skips
                // the clicked-button animation for this frame.
                if (MainOptions.IsDragging)
                {
                    _bounceScaleTimer = 0.0f;
                    _bounceScale.localScale = Vector3.one;

                    _bounceScale = null;
                    return;
                }
                else
                {
                    // With BounceSpeed 1.5 the timer reaches 1 in about 0.67 s.
                    if (Mathr.SeekLinear(ref _bounceScaleTimer, 1.0f, BounceSpeed*RTime.SmoothDelta))
                    {
                        _bounceScaleTimer = 0.0f;
                        _bounceScale.localScale = Vector3.one;

                        _bounceScale = null;
                        return;
                    }
                    else
                    {
                        float s = EaseMath.Punch(_bounceScaleTimer, 1.0f);
                        // The punch value stretches x three times as much as y; for s = 0.5 the
                        // scale is (1.15, 1.05, 1).
                        Vector3 v = new Vector3(1f + s*0.3f, 1f + s*0.1f, 1f);
                        _bounceScale.localScale = v;
                    }
                }
            }

            if (_animateElement != null)
            {
                // Runs at 1.5 times BounceSpeed, with the default 2.25 per second, so about 0.44
                // s.
                if (Mathr.SeekLinear(ref _animElemTimer, 1.0f, BounceSpeed * 1.5f * RTime.SmoothDelta))
                {
                    _animElemTimer = 0.0f;
                    _animateElement.localScale = Vector3.one;

                    _animateElement = null;
                }
                else
                {
                    float s = EaseMath.Punch(_animElemTimer, 1.0f);
                    Vector3 v = new Vector3(1f + s * 0.3f, 1f + s * 0.1f, 1f);
                    _animateElement.localScale = v;
                }
            }
        }

        /// <summary>
        /// The previous element is reset to scale one before switching, so it is not left
        /// stretched.
        /// </summary>
        public void AnimateButton(Transform t)
        {
            if (_animateElement != null)
                _animateElement.localScale = Vector3.one;

            _animateElement = t;
            _animElemTimer = 0.0f;
        }

        private bool IsLoading
        {
            get { return _isRestoring; }
        }

        public bool CanReceivePointers
        {
            get { return true; }
        }

        /// <summary>
        /// Refused while a restore runs. One WorldPointer per camera lets the GUI test the touch
        /// against every camera.
        /// </summary>
        public bool AssignPointer(InputPointer pointer)
        {
            if (IsLoading)
            {
                Debug.Log("Loading..");
                return false;
            }

            var cms = CameraManager.Current.AllCameras;
            _pointers = _pointers ?? new List<WorldPointer>(cms.Length);
            _pointers.Clear();
            for (int i = 0; i < cms.Length; i++)
            {
                _pointers.Add(new WorldPointer(pointer, cms[i]));
            }

            bool r = Control.AssignPointer(_pointers, Application.isEditor);

            if (r)
            {
                pointer.State = ActionState.Stationary; // Cancel to current frame state to not be snatched by the game input handler
                return true;
            }

            // Pointers the GUI did not take go no further on the info and movie manager screens;
            // on the info popup such a tap closes it.
            if (_screen == AppScreen.Info)
            {
                return false;
            }

            if (_screen == AppScreen.InfoPopup)
            {
                _screen = AppScreen.MainMenu;
                Control.HitMask = -1;
                return true;
            }

            if (_screen == AppScreen.MovieManager)
            {
                return false;
            }

            // Only active games receive the pointer, and the method then returns r, which is false
            // at this point.
            if (MemoryGame.Active)
                MemoryGame.AssignPointer(pointer);

            if (PuzzleGame.Active)
                PuzzleGame.AssignPointer(pointer);

            return r;
        }

        /// <summary>
        /// Only the puzzle game receives releases.
        /// </summary>
        public void ReleasePointer(InputPointer pointer)
        {
            if (PuzzleGame.Active)
                PuzzleGame.ReleasePointer(pointer);
        }

        #region click

        private void ShowInfo()
        {
            InfoScreen.SetActive(true);
            _screen = AppScreen.Info;
            Control.HitMask = Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer2"), true);
            InfoAnimator.Play(0, false, 0f);
            InfoFade.In();
        }

        private void ShowInfoPopup(string text)
        {
            _screen = AppScreen.InfoPopup;
            Control.HitMask = Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer2"), true);
            // 99999 s keeps the dialog up until its close button is clicked.
            InfoDialog.Show(text, 99999.0f);
            InfoDialogFade.SetActive(true);
            InfoDialogFade.In();
            InfoDialogFade.DisableWhenDone = false;
        }

        /// <summary>
        /// Started 0.7 s after LoadFader.In() in OnClick, then swaps the menu for the game and
        /// calls LoadFader.Out().
        /// </summary>
        IEnumerator LaunchMemory(float delay)
        {
            yield return new WaitForSeconds(delay);

            MemoryGame.LoadGame();
            MemoryGame.SetActive(true);
            Menu.SetActive(false);
            BackMenuBtn.SetActive(true);

            LoadFader.Out();
        }

        IEnumerator LaunchPuzzle(float delay)
        {
            yield return new WaitForSeconds(delay);

            PuzzleGame.SetActive(true);
            Menu.SetActive(false);
            BackMenuBtn.SetActive(true);

            LoadFader.Out();
        }

        /// <summary>
        /// Polls every 0.1 s until the fader's component is disabled before hiding the games and
        /// showing the menu.
        /// </summary>
        IEnumerator QuitGameRoutine()
        {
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

        /// <summary>
        /// Callback from LanguagePopup once a language is picked.
        /// </summary>
        void LanguageSelected()
        {
            _screen = AppScreen.MainMenu;
            Control.HitMask = -1;
        }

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

            // The lowered name drives the switch, while the movie and link prefixes are matched
            // case-sensitively on the name as given.
            string name = sender.Name.ToLower(); // Lower cased A-Z
            string origname = sender.Name; // The specific filesnames

            switch (name)
            {
                case "back":
                    // The run-in-background and sleep settings are reset only when FileStreamer is
                    // not enabled; the early return skips the forward sound.
                    if (!FileStreamer.Instance.enabled)
                    {
                        Application.runInBackground = false;
                        Screen.sleepTimeout = SleepTimeout.SystemSetting;
                    }

                    Control c = sender as Control;
                    if (c != null)
                        AnimateButton(c.transform);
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
                    ParentLockedPopup.Show((bool codeCorrect) =>
                        {
                            if (!codeCorrect)
                            {
                                return;
                            }

                            Purchase();
                        }
                        );
                    break;
                case "btn_lang":
                    _screen = AppScreen.LanguageSelect;
                    LanguagePopup.ShowPopup(LanguageSelected);
                    break;
                case "trailer":
                    FreeAppPopup.Instance.PlayTrailer();
                    break;
                case "memo":
                    // Only the element snapped in MainOptions launches a game; a tap on any other
                    // list element does nothing.
                    if (sender != MainOptions.SnappedElement)
                    {
                        return;
                    }

                    LoadFader.In();
                    StartCoroutine(LaunchMemory(0.7f));
                    break;
                case "puzzle":
                    if (sender != MainOptions.SnappedElement)
                    {
                        return;
                    }

                    // The puzzle needs the unlock.
                    if (!IsPurchased)
                    {
                        return;
                    }

                    LoadFader.In();
                    StartCoroutine(LaunchPuzzle(0.7f));
                    break;

                default:
                    // Movie!
                    if (origname.StartsWith("movie"))
                    {
                        // Example: movie3 becomes 3 and plays Movies[2]; movie1 needs no purchase,
                        // any higher number does. A suffix that is not a number makes Int32.Parse
                        // throw.
                        string reduced = origname.Replace("movie", String.Empty);
                        int val = Int32.Parse(reduced);
                        if (val > 1 && !IsPurchased)
                        {
                            return;
                        }

                        PlayMovie(Movies[val - 1]);
                        return;
                    }
                    else

                    if (origname.StartsWith("link"))
                    {
                        // Whatever follows link: is opened once the parent code is entered.
                        string reduced = origname.Replace("link:", String.Empty);
                        string link = reduced;

                        ParentLockedPopup.Show((bool codeCorrect) =>
                        {
                            if (!codeCorrect)
                            {
                                return;
                            }

                            Application.OpenURL(link);
                            Debug.Log(link);
                        }
                        );
                        return;
                    }
                    else
                    {
                        if (Application.isEditor)
                        {
                            Debug.LogWarning("Unhandled button click: " + sender.Name);
                        }
                    }
                    break;
            }

            // Cases that end in break animate the button and play the forward sound; those that
            // return do neither.
            Control cont = sender as Control;
            if (cont != null)
                AnimateButton(cont.transform);

            ForwardSound.Play();
        }

        #endregion

        #region snap

        public void OnSnap(ScrollList sender)
        {
            // No snapped element means no bounce and no sound; otherwise the previous element is
            // reset and the new one bounces.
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
            _bounceScaleTimer = 0.0f;
            
            SnapSound.Play(0.5f);
        }

        #endregion

        #region submit

        public void OnSubmit(TextInput sender)
        {
        }

        #endregion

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
        /// In the editor Left Alt opens the local movie folder instead of playing.
        /// </summary>
        public void PlayMovie(MovieInfo video)
        {
            if (Application.isEditor)
            {
                Debug.Log("Clicked " + video.Id + " " + MovieLinker.Instance.GetServerUrl(video.Id));

                if (Input.GetKey(KeyCode.LeftAlt))
                {
                    Application.OpenURL(MovieLinker.Instance.LocalPath);
                    return;
                }
            }

            if (video.Downloading)
            {
                return;
            }

            if (video.Locked)
            {
                PopupDialog.ShowPopup(LanguageDatabase.GetText("LockedMovies"), 2.0f, true);
                LockedSound.Play();
                return;
            }

            if (video.Local)
            {
                MovieLinker.Instance.StreamMovie(video.Id, true);
            }
            else if (video.Free && !video.FreeStreaming)
            {
                if (!video.HasStreamedFree)
                {
                    video.StreamedFree();
                    MovieLinker.Instance.StreamMovie(video.Id);
                }
                else
                {
                    MovieLinker.Instance.Download(video);
                }
            }
            else
            {
                MovieLinker.Instance.StreamMovie(video.Id);
            }

            // Each path that starts a movie silences the music.
            OnPlayVideo();
        }

        /// <summary>
        /// Stops and hides the music and arms a fade-in that starts 0.5 s later from volume 0.
        /// </summary>
        public void OnPlayVideo()
        {
            Music.volume = 0;
            Music.mute = true;
            Music.Stop();
            Music.gameObject.SetActive(false);
            MusicFade = 1;
            _musicFaderTimer = 0.5f;
        }

        private void OnApplicationPause(bool pause)
        {
            // Sets the flag Update uses to hold the music fade until the next touch.
            if (pause)
            {
                _pausedMusic = true;
            }
        }
    }
}
