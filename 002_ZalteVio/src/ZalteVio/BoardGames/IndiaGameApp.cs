/*
 * Runs the main menu of a set of mini games. Awake loads sprite atlases and initializes the games,
 * sprites and sounds, and Start turns the configured unlock type into a PlayerPrefs flag before
 * syncing locks and purchase buttons. Clicks reach OnClick by lowercased control name. They start
 * a fade that ends in a scene load, open info, language or parental popups, or begin a purchase or
 * a restore. The unlock flag counts as bought only when above 1; OnPurchased writes 2 and
 * UpdatePurchased re-reads it. Update keeps music at full volume, shows the store button, times
 * out restores and runs the bounce effects.
 */
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using Rapid.Unity.Behaviours;
using ZalteVio.Movies;
using UnityEngine;
using Rapid.Input;
using System.Collections.Generic;

namespace ZalteVio.BoardGames
{
    /// <summary>
    /// General information about this app
    /// </summary>
    public class IndiaGameApp : MonoExtended, IPointerHandler, IGuiEventReciever
    {
        /// <summary>
        /// Set in Awake, so it refers to the most recently awakened instance.
        /// </summary>
        public static IndiaGameApp Instance = null;

        public static bool IsPurchased
        {
            // A missing key or a value of 0 or 1 reads as not bought, and 2 reads as bought. Every
            // write to the key in this class uses 2.
            get { return PlayerPrefs.HasKey( UnlockedPrefId ) && PlayerPrefs.GetInt( UnlockedPrefId ) > 1; }
        }

        private const string UnlockedPrefId = "UnlockedAll";
        private const float InactiveButtonOpacity = 0.2f;
        private const float MaxAspectRatio = 1.4f;

        /// <summary>
        /// _screen holds one of these values; AssignPointer and the back button branch on it.
        /// </summary>
        public enum GameScreen
        {
            MainMenu,
            Info,
            ParentalControl,
            LanguageSelect,
            Store,
            StorePage,
            PrizeRoom,
            InfoPopup,
            MovieManager,
            InGame,
        }

        public bool IsLoading
        {
            get { return _loading; }
        }

        // Game

        private GameScreen _screen = GameScreen.MainMenu;

        /// <summary>
        /// CurrentGameIndex indexes this list; null entries are skipped when the games are
        /// initialized.
        /// </summary>
        public List<MiniGame> Games;
        public int[] GameDeviceLevel;
        
        /// <summary>
        /// -1 means no mini game is active: CurrentGame returns null, and pointers are not
        /// forwarded to any game.
        /// </summary>
        public int CurrentGameIndex = -1;

        public MiniGame CurrentGame
        {
            get { return CurrentGameIndex >= 0 ? Games[CurrentGameIndex] : null; }
        }

        public GameObject MainMenu;
        /// <summary>
        /// Rate at which a bounce timer moves toward 1, scaled by the smoothed frame delta. Button
        /// bounces run at 1.5 times this rate.
        /// </summary>
        public float BounceSpeed = 4f;

        /// <summary>
        /// Target and timer of the bounce on a snapped scroll element; null means no bounce is
        /// running.
        /// </summary>
        private Transform _bounceScale;
        private float _bounceScaleTimer;
        /// <summary>
        /// Target and timer of the bounce on a clicked button; null means no bounce is running.
        /// </summary>
        private float _animElemTimer;
        private Transform _animateElement;

        // Animations

        private bool _loading;
        /// <summary>
        /// Set when back animates to the menu, and cleared in Update once SecondAnimator stops
        /// playing.
        /// </summary>
        private bool _animating;
        private bool _unloadStore;
        public EaseAnimator2 MainAnimator;
        public EaseAnimator2 SecondAnimator;

        public Transform AnimatorAnchor;

        // Sounds

        public AudioReference ForwardSound;
        public AudioReference BackwardSound;
        public AudioReference SnapSound;

        public GameObject InfoScreen;
        public EaseAnimator2 InfoAnimator;
        public ColorTweener InfoFade;

        private List<SpriteEdit> _storeSprites;
        public PopupDialog InfoDialog;

        public AudioSource Music;
        public int MusicFade;

        public GameObject[] GameList;
        public PoolReference LockIconPool;
        public AudioReference LockedSound;

        public ColorTweener AppFade;
        public string LevelName;

        // MM

        public GameObject[] Locks;

        // Store

        public TextMesh PurchaseText;
        public BoardGamesStore Store;
        public GameObject PurchaseButton;
        public GameObject[] ReactivateButtons;
        public GameObject PurchaseButtonLight;
        public bool AdHoc;

        public bool AutoLock;
        public bool AutoUnlock;

        public AppUnlockType UnlockType;

        /// <summary>
        /// Copy of IsPurchased taken by UpdatePurchased; Update reads it so it does not query
        /// PlayerPrefs every frame.
        /// </summary>
        private bool _isPurchased;
        /// <summary>
        /// Restore state: _isRestoring blocks a second restore, _restoreTimer counts down from 2 s,
        /// and _didRestore records that OnPurchased ran during the restore.
        /// </summary>
        private bool _isRestoring;
        private float _restoreTimer;
        private bool _didRestore;

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
            Application.targetFrameRate = 60;

            // A failed atlas load is only logged, and start-up continues.
            if( !ResourceDatabase.Current.LoadSpriteAtlas( "BGames" ) )
            {
                Debug.LogError( "ERror BG" );
            }

            if( !ResourceDatabase.Current.LoadSpriteAtlas( "Heroes" ) )
            {
                Debug.LogError( "ERror He" );
            }

            if( !ResourceDatabase.Current.LoadSpriteAtlas( "New_AAA" ) )
            {
                Debug.LogError( "ERror AAA" );
            }

            for( int i = 0;i < Games.Count;i++ )
            {
                MiniGame g = Games[i];
                if( g == null ) continue;

                g.InitializeGame();
            }

            // Without the includeInactive argument, only SpriteEdits on active objects under this
            // transform are found.
            SpriteEdit[] edits = this.transform.GetComponentsInChildren<SpriteEdit>();

            for( int i = 0;i < edits.Length;i++ )
            {
                edits[i].Initialize();
            }

            ForwardSound.Initialize();
            BackwardSound.Initialize();
            SnapSound.Initialize();

            LockedSound.Initialize();
        }

        private List<WorldPointer> _pointers;

        void Start()
        {
            // These steps run in order, and later ones override earlier ones. In the editor,
            // AutoLock wipes every pref. AutoUnlock writes 2, but Light then deletes the key
            // again, so AutoUnlock together with Light still ends up locked.
            if( Application.isEditor && this.AutoLock )
            {
                PlayerPrefs.DeleteAll();
            }

            if( this.AutoUnlock )
            {
                PlayerPrefs.SetInt( IndiaGameApp.UnlockedPrefId, 2 );
            }

            if( this.UnlockType == AppUnlockType.Light )
            {
                PlayerPrefs.DeleteKey( IndiaGameApp.UnlockedPrefId );
                this.PurchaseButtonLight.SetActive( true );
            }

            if( this.UnlockType == AppUnlockType.Full )
            {
                PlayerPrefs.SetInt( IndiaGameApp.UnlockedPrefId, 2 );
            }

            // Any unlock type other than in-app hides the in-app purchase and reactivate buttons;
            // Light shows its own button above.
            if( this.UnlockType != AppUnlockType.InAppUnlock )
            {
                this.PurchaseButton.SetActive( false );

                for( int i = 0;i < this.ReactivateButtons.Length;i++ )
                {
                    this.ReactivateButtons[i].SetActive( false );
                }
            }

            this.SecondAnimator.SetPercent( 1f );
            this.SetupFacebook();
            // Must follow the unlock rules above so that _isPurchased, the locks and the buttons
            // reflect the final pref value.
            this.UpdatePurchased();

            if( this.UnlockType == AppUnlockType.InAppUnlock )
            {
                // For an unbought in-app build, the store is activated 0.5 s later by
                // CheckPurchases, and the purchase button is shown now.
                if( !this._isPurchased ) StartCoroutine( this.CheckPurchases() );
                if( !this._isPurchased ) this.PurchaseButton.SetActive( true );
            }

            if( !this.Music.isPlaying ) Music.Play();
            this.Music.volume = 1f;
            AudioListener.volume = 1f;
        }

        private void SetupFacebook()
        {

        }

        public bool IsReady
        {
            // Ready only after the store has received products and the product request has not
            // failed.
            get { return Store.HasRecievedProducts && !Store.FailedRequestProducts; }
        }

        public void UpdateGames()
        {
            if( !LockIconPool.IsInitialized )
            {
                LockIconPool.Initialize();
            }

            // Every lock icon is returned to the pool first, so repeated calls never stack icons.
            LockIconPool.GetPool().DeSpawnAll();

            if( !IsPurchased )
            {
                for( int i = 0;i < GameList.Length;i++ )
                {
                    // Entry 0 never gets a lock, which matches btn_game1 in OnClick having no
                    // purchase check. With 8 entries, 7 icons are spawned.
                    if( i == 0 ) continue;

                    IPooled g = LockIconPool.GetObject();

                    // The icon becomes a child of the game entry at a zero offset.
                    g.transform.SetParent( GameList[i].transform, Vector2.zero );
                    g.GetComponent<SpriteEdit>().Initialize();
                    g.SetActive( true );
                }
            }
        }

        private System.Collections.IEnumerator CheckPurchases()
        {
            yield return new WaitForSeconds( 0.5f );
            this.Store.SetActive( true );
            yield return new WaitForSeconds( 0.5f );
        }

        public void UpdatePurchased()
        {
            this._isPurchased = IndiaGameApp.IsPurchased;
            bool b = !this._isPurchased;

            for( int i = 0;i < Locks.Length;i++ )
            {
                // Lock objects are visible exactly while the app is not bought.
                Locks[i].SetActive( b );
            }

            if( this.UnlockType == AppUnlockType.InAppUnlock ) this.PurchaseButton.SetActive( b );
           
            UpdateGames();
        }

        private bool CanPurchase()
        {
            // Editor and AdHoc builds skip the network and store checks.
            if( Application.isEditor || this.AdHoc )
            {
                return true;
            }

            if( Application.internetReachability == NetworkReachability.NotReachable )
            {
                PopupDialog.ShowPopup( LanguageDatabase.GetText( "StoreRequiresInternet" ), 4f, true );
                return false;
            }

            // Without an active store that has received its products, there is nothing to buy. A 4
            // s popup explains this.
            if( !Store.Active || !Store.HasRecievedProducts )
            {
                PopupDialog.ShowPopup( LanguageDatabase.GetText( "StoreNotAvailable" ), 4f, true );
                return false;
            }

            return true;
        }

        private void Purchase()
        {
            if( !CanPurchase() )
            {
                return;
            }

            // Purchasing goes through a parental code popup; ParentPurchase receives whether the
            // code was right.
            ParentLockedPopup.Show( ParentPurchase );
        }

        private void ParentPurchase( bool codeCorrect )
        {
            // All hit layers are restored before the code result is checked, so a wrong code also
            // leaves input fully enabled.
            Control.HitMask = -1;

            if( !codeCorrect ) return;

            if( Application.isEditor || this.AdHoc )
            {
                // In the editor or an AdHoc build the purchase is granted locally, with no store
                // call.
                OnPurchased( string.Empty, true );
                PopupDialog.ShowPopup( LanguageDatabase.GetText( "PurchaseSuccess" ), 3f, false );
                UpdatePurchased();
                return;
            }

            // Checked again because network or store state may have changed while the parental
            // popup was open.
            if( !CanPurchase() )
            {
                return;
            }

            if( !PopupLoader.Instance.Active )
            {
                PopupLoader.Show( 3f );
            }

            if( Store.InUse )
            {
                PopupDialog.ShowPopup( "Store in use", 3f, false );
            }

            Store.Purchase( 0 );
        }

        private System.Collections.IEnumerator PurchaseRoutine( float delay )
        {
            yield return new WaitForSeconds( delay );
            Purchase();
        }

        public void OnPurchased( string id, bool silent )
        {
            Debug.Log( "Saving purchase.. " + id );

            PopupLoader.Hide();
            // Writing 2 passes the IsPurchased test of a value above 1.
            PlayerPrefs.SetInt( IndiaGameApp.UnlockedPrefId, 2 );

            // During a restore the success popup is skipped. Update shows the restored message
            // once the restore timer runs out.
            if( this._isRestoring )
            {
                this._didRestore = true;
                this.UpdatePurchased();
                return;
            }

            if( !silent ) PopupDialog.ShowPopup( LanguageDatabase.GetText( "PurchaseSuccess" ), 3f, false );
            Debug.Log( "Done!" );
            UpdatePurchased();
        }

        private void RestorePurchases()
        {
            if( Application.internetReachability == NetworkReachability.NotReachable )
            {
                PopupDialog.ShowPopup( LanguageDatabase.GetText( "StoreRequiresInternet" ), 4.5f, true );
                return;
            }

            // A restore already running is not started again.
            if( this._isRestoring ) return;

            if( !PopupLoader.Instance.Active )
            {
                PopupLoader.Show( 6f );
            }

            // Update counts _restoreTimer down and closes the restore.
            this._isRestoring = true;
            // Update counts this timer down; see the timeout there.
            this._restoreTimer = 2f;
            Store.RestorePurchases();
        }

        private System.Collections.IEnumerator RestoreRoutine( float delay )
        {
            yield return new WaitForSeconds( delay );
            RestorePurchases();
        }

        void Update()
        {
            if( !Music.isPlaying )
            {
                Music.Play();
            }

            // Music is forced to full volume every frame, so any other volume change lasts at most
            // one frame.
            if( Music.volume != 1f )
            {
                Music.volume = 1f;
            }

            // A click sets LevelName and starts AppFade.In. The scene loads on the first frame the
            // fade is no longer playing.
            if( !string.IsNullOrEmpty( this.LevelName ) && !AppFade.IsPlaying )
            {
                Application.LoadLevel( LevelName );
            }

            // For an unbought in-app build, the purchase button appears once the active store has
            // products. If the store is still inactive, it is activated after more than 2 s of
            // real time with a network.
            if( !AdHoc && this.UnlockType == AppUnlockType.InAppUnlock && !_isPurchased )
            {
                if( Store.Active )
                {
                    if( !PurchaseButton.activeSelf && Store.HasRecievedProducts )
                    {
                        PurchaseButton.SetActive( true );
                    }
                }
                else if( Application.internetReachability != NetworkReachability.NotReachable && RTime.RealTimeSinceStartup > 2d )
                {
                    Store.SetActive( true );
                    PurchaseButton.SetActive( true );
                }
            }

            if( _isRestoring )
            {
                _restoreTimer -= RTime.Delta;

                // With the timer starting at 2, the restored message appears at the first frame
                // where at least 2 s have passed and OnPurchased has run. With no callback, the
                // restore ends silently once the timer falls below -4, about 6 s in, which matches
                // the 6 s loader.
                if( _restoreTimer <= 0f && _didRestore )
                {
                    _isRestoring = false;
                    _restoreTimer = 0f;
                    PopupLoader.Hide();
                    PopupDialog.ShowPopup( LanguageDatabase.GetText( "RestoredPurchases" ), 3f, false );
                    _didRestore = false;
                }
                else if( _restoreTimer < -4f )
                {
                    _isRestoring = false;
                    _restoreTimer = 0f;
                    PopupLoader.Hide();
                }
            }

            if( this._bounceScale != null )
            {
                // When the timer reaches 1, the scale is reset and the element dropped. The return
                // also skips the button bounce and animator check for that frame.
                if( Mathr.SeekLinear( ref this._bounceScaleTimer, 1f, this.BounceSpeed * RTime.SmoothDelta ) )
                {
                    this._bounceScaleTimer = 0f;
                    this._bounceScale.localScale = Vector3.one;
                    this._bounceScale = null;
                    return;
                }
                else
                {
                    float scale = EaseMath.Punch( this._bounceScaleTimer, 1f );
                    // The punch value stretches width by 0.3 and height by 0.1 of itself, so a
                    // punch of 1 gives a scale of 1.3 by 1.1.
                    Vector3 newScale = new Vector3( 1f + scale * 0.3f, 1f + scale * 0.1f, 1f );

                    this._bounceScale.localScale = newScale;
                }
            }

            if( this._animateElement != null )
            {
                if( Mathr.SeekLinear( ref this._animElemTimer, 1f, this.BounceSpeed * 1.5f * RTime.SmoothDelta ) )
                {
                    this._animElemTimer = 0f;
                    this._animateElement.localScale = Vector3.one;
                    this._animateElement = null;
                    return;
                }
                else
                {
                    float scale = EaseMath.Punch( this._animElemTimer, 1f );
                    Vector3 newScale = new Vector3( 1f + scale * 0.3f, 1f + scale * 0.1f, 1f );

                    this._animateElement.localScale = newScale;
                }
            }

            if( this.SecondAnimator.IsPlaying )
            {
                // Animating MM
            }
            else
            {
                // When the back animation ends, both flags are cleared.
                if( this._animating )
                {
                    this._animating = false;

                    if( this._unloadStore )
                    {
                        this._unloadStore = false;
                    }
                }
            }
        }

        public bool CanReceivePointers
        {
            get { return true; }
        }

        /// <summary>
        /// Pointers go to GUI controls first, then to the current mini game. No pointer is accepted
        /// while loading.
        /// </summary>
        public bool AssignPointer( Rapid.Input.InputPointer pointer )
        {
            if( IsLoading )
            {
                Debug.Log( "Loading.." );
                return false;
            }

            Camera[] allCameras = CameraManager.Current.AllCameras;

            // The list is reused across calls, cleared, and refilled with one WorldPointer per
            // camera, so controls seen by any camera can be hit.
            this._pointers = this._pointers ?? new List<Rapid.Unity.Gui.WorldPointer>( allCameras.Length );
            this._pointers.Clear();

            for( int i = 0;i < allCameras.Length;i++ )
            {
                this._pointers.Add( new WorldPointer( pointer, allCameras[i] ) );
            }

            bool result = Control.AssignPointer( this._pointers, Application.isEditor );

            if( result )
            {
                pointer.State = ActionState.Active;
            }
            else
            {
                // On a miss, the Info screen swallows the pointer. An open info popup is closed by
                // a tap anywhere, which counts as handled. The movie screen also swallows it.
                if( this._screen == GameScreen.Info )
                {
                    return false;
                }
                else if( this._screen == GameScreen.InfoPopup )
                {
                    this._screen = GameScreen.MainMenu;

                    Rapid.Unity.Gui.Control.HitMask = -1;
                    this.InfoDialog.Hide();

                    return true;
                }
                else if( this._screen == GameScreen.MovieManager )
                {
                    return false;
                }
            }

            // Other misses fall through to the active mini game, if there is one.
            if( !result && CurrentGameIndex >= 0 )
            {
                return Games[CurrentGameIndex].AssignPointer( pointer );
            }

            return result;
        }

        public void ReleasePointer( InputPointer pointer )
        {
            if( CurrentGameIndex >= 0 )
            {
                Games[CurrentGameIndex].ReleasePointer( pointer );
            }
        }

        /// <summary>
        /// The two animators play in opposite directions, so one panel moves out while the other
        /// moves in.
        /// </summary>
        private void AnimateMenu( bool dir )
        {
            this.MainAnimator.Play( 0, !dir, 0f );
            this.SecondAnimator.Play( 0, dir, 0f );
        }

        private void AnimateToStore( bool dir )
        {
            this.SecondAnimator.Play( 0, !dir, 0f );
        }

        public void AnimateButton( Transform t )
        {
            // A new click cuts short any running button bounce by resetting the old target's
            // scale.
            if( this._animateElement != null )
            {
                this._animateElement.localScale = Vector3.one;
            }

            this._animateElement = t;
            this._animElemTimer = 0f;
        }

        #region Click Listener"

        private void ShowInfoPopup( string text )
        {
            this._screen = GameScreen.InfoPopup;

            // While the popup is open, only GuiLayer2 takes hits. Closing it sets HitMask back to
            // -1 for all layers.
            Control.HitMask = Mask.SetFlagAt( 0, LayerMask.NameToLayer( "GuiLayer2" ), true );

            // The very long duration keeps the popup up until it is closed by button or by a tap.
            this.InfoDialog.Show( text, 99999f );
        }

        private void LanguageSelected()
        {
            this._screen = GameScreen.MainMenu;
            Control.HitMask = -1;
        }

        private void ShowInfo()
        {
            this.InfoScreen.SetActive( true );
            Control.HitMask = Mask.SetFlagAt( 0, LayerMask.NameToLayer( "GuiLayer2" ), true );
            this.InfoAnimator.Play( 0, false, 0f );
            this.InfoFade.In();
        }

        public void OnClick( IGuiClickable sender, WorldPointer pointer )
        {
            // Clicks are ignored while loading or while MainAnimator is playing, so a transition
            // cannot be interrupted.
            if( _loading )
            {
                return;
            }
            if( sender == null ) Debug.Log( "Sender == null" );

            if( this.MainAnimator.Active && this.MainAnimator.IsPlaying )
            {
                if( Application.isEditor )
                {
                    Debug.Log( "input ignored" );
                }
                return;
            }

            GoogleIAB.unbindService();
            // The switch uses the lowercased name, while realstr keeps the original case for the
            // video and link prefixes and the text after them.
            string name = sender.Name.ToLower();

            string realstr = sender.Name;

            switch( name )
            {
                #region Back

                case "back":
                    {
                        // When FileStreamer is not enabled, background running and the sleep
                        // timeout go back to system defaults.
                        if( !FileStreamer.Instance.enabled )
                        {
                            Application.runInBackground = false;
                            Screen.sleepTimeout = SleepTimeout.SystemSetting;
                        }

                        // From a store page, back returns to the store unless the store is busy;
                        // from anywhere else it animates back to the main menu.
                        if( this._screen == GameScreen.StorePage )
                        {
                            if( this.Store.InUse ) return;

                            GoogleIAB.unbindService();

                            this.AnimateToStore( false );
                            this._screen = GameScreen.Store;
                        }
                        else
                        {
                            this._unloadStore = true;
                            this._screen = GameScreen.MainMenu;
                            this.AnimateMenu( false );
                            this._animating = true;
                        }

                        Control btn = sender as Control;

                        if( btn != null ) this.AnimateButton( btn.transform );

                        this.BackwardSound.Play();
                        // Back returns early, so it plays the backward sound instead of the
                        // forward sound below.
                        return;
                    }

                #endregion

                #region Menu

                case "btn_info":
                    {
                        this.ShowInfo();
                        break;
                    }
                case "btn_game1":
                    {
                        // Game 1 is always playable; the other games need IsPurchased.
                        this.AppFade.In();
                        LevelName = "India_FlyGame";
                        break;
                    }
                case "btn_game2":
                    {
                        if( IsPurchased )
                        {
                            LevelName = "India_FIAR";
                            this.AppFade.In();
                        }
                        else
                        {
                            this.LockedSound.Play();
                            // A locked game only plays a sound and shows a 2 s popup; LevelName is
                            // left unset, so no scene loads.
                            PopupDialog.ShowPopup( LanguageDatabase.GetText( "LockedGames" ), 2f, true );
                            
                        }
                        break;
                    }
                case "btn_game3":
                    {
                        if( IsPurchased )
                        {
                            LevelName = "India_LuckyUnlucky";
                            this.AppFade.In();
                        }
                        else
                        {
                            this.LockedSound.Play();
                            PopupDialog.ShowPopup( LanguageDatabase.GetText( "LockedGames" ), 2f, true );
                        }
                        break;
                    }
                case "btn_game4":
                    {
                        if( IsPurchased )
                        {
                            LevelName = "India_BoardGame2";
                            this.AppFade.In();
                        }
                        else
                        {
                            PopupDialog.ShowPopup( LanguageDatabase.GetText( "LockedGames" ), 2f, true );
                            this.LockedSound.Play();
                        }
                        break;
                    }
                case "btn_game5":
                    {
                        if( IsPurchased )
                        {
                            LevelName = "India_PoliceGame";
                            this.AppFade.In();
                        }
                        else
                        {
                            this.LockedSound.Play();
                            PopupDialog.ShowPopup( LanguageDatabase.GetText( "LockedGames" ), 2f, true );
                        }
                        break;
                    }
                case "btn_game6":
                    {
                        if( IsPurchased )
                        {
                            LevelName = "India_FireGame";
                            this.AppFade.In();
                        }
                        else
                        {
                            PopupDialog.ShowPopup( LanguageDatabase.GetText( "LockedGames" ), 2f, true );
                            this.LockedSound.Play();
                        }
                        break;
                    }
                case "btn_game7":
                    {
                        if( IsPurchased )
                        {
                            LevelName = "India_TrainGame";
                            this.AppFade.In();
                        }
                        else
                        {
                            PopupDialog.ShowPopup( LanguageDatabase.GetText( "LockedGames" ), 2f, true );
                            this.LockedSound.Play();
                        }
                        break;
                    }
                    case "btn_game8":
                        {
                            if( IsPurchased )
                            {
                                this.AppFade.In();
                                LevelName = "India_RaceBoardGame";
                            }
                            else
                            {
                                this.LockedSound.Play();
                                PopupDialog.ShowPopup( LanguageDatabase.GetText( "LockedGames" ), 2f, true );
                            }
                        break;
                        }
                    #endregion

                #region Info

                case "btn_info_close":
                    {
                        this._screen = GameScreen.MainMenu;
                        Control.HitMask = -1;

                        this.InfoAnimator.Play( 0, true, 0f );
                        this.InfoFade.Out();
                        break;
                    }
                case "btn_info_popup_close":
                    {
                        this._screen = GameScreen.MainMenu;
                        Control.HitMask = -1;
                        this.InfoDialog.Hide();
                        break;
                    }
                case "btn_info_games":
                    {
                        this.ShowInfoPopup( LanguageDatabase.GetText( "InfoGames" ) );
                        break;
                    }
                case "btn_info_movies":
                    {
                        this.ShowInfoPopup( LanguageDatabase.GetText( "InfoMovies" ) );
                        break;
                    }
                case "btn_info_store":
                    {
                        this.ShowInfoPopup( LanguageDatabase.GetText( "InfoStore" ) );
                        break;
                    }
                case "btn_info_prizes":
                    {
                        this.ShowInfoPopup( LanguageDatabase.GetText( "InfoPrizes" ) );
                        break;
                    }
                case "btn_info_gamestart":
                    {
                        // The text key is built from the 1-based game number: CurrentGameIndex 2
                        // gives InfoGame3, and -1 gives InfoGame0.
                        this.ShowInfoPopup( LanguageDatabase.GetText( "InfoGame" + ( this.CurrentGameIndex + 1 ) ) );
                        break;
                    }

                #endregion

                #region Store

                case "purchase":
                    {
                        Purchase();
                        // Returns early, so neither the bounce nor the forward sound plays;
                        // Purchase handles the feedback.
                        return;
                    }
                case "purchase_light":
                    {
                        // After a correct parental code, an external store page opens in the
                        // browser.
                        ParentLockedPopup.Show( ( codeCorrect ) =>
                        {
                            if( !codeCorrect ) return;
                            Application.OpenURL( "https://play.google.com/store/apps/details?id=com.zaltevio.HeroesBoardGameFull" );
                        } );
                        return;
                    }
                case "reactivate":
                    {
                        // After a correct parental code, a restore starts, lock icons are rebuilt,
                        // and the purchase button is shown if the pref still reads as not bought.
                        ParentLockedPopup.Show( ( codeCorrect ) =>
                        {
                            if( !codeCorrect ) return;

                            RestorePurchases();
                            UpdateGames();
                            if( !IsPurchased )
                            {
                                PurchaseButton.SetActive( true );
                            }
                        } );
                        break;
                    }

                #endregion

                case "btn_lang":
                    {
                        this._screen = GameScreen.LanguageSelect;
                        Control.HitMask = Mask.SetFlagAt( 0, LayerMask.NameToLayer( "GuiLayer2" ), true );
                        // LanguageSelected, called when the popup finishes, resets _screen and all
                        // hit layers.
                        LanguagePopup.ShowPopup( this.LanguageSelected );
                        break;
                    }
                default:
                    // For example, a name of video:intro streams intro. Movies return early,
                    // skipping the bounce and the forward sound.
                    if( realstr.StartsWith( "video" ) )
                    {

                        PlayMovie( realstr.Replace( "video:", string.Empty ) );

                        return;
                    }
                    else if( realstr.StartsWith( "link" ) )
                    {
                        // _screen stays ParentalControl until the code popup answers; it returns
                        // to MainMenu whether the code was right or wrong.
                        this._screen = GameScreen.ParentalControl;

                        ParentLockedPopup.Show( ( codeCorrect ) =>
                        {
                            this._screen = GameScreen.MainMenu;

                            if( !codeCorrect ) return;

                            string url = realstr.Replace( "link:", string.Empty );
                            SystemLanguageExtended lang = LanguageDatabase.CurrentLanguage;


                            // One particular site address gets a language path: Swedish adds se,
                            // and every other language adds en.
                            if( url.Equals( "http://www.zaltevio.com" ) )
                            {
                                switch( lang )
                                {
                                    case Rapid.Unity.Localization.SystemLanguageExtended.Swedish:
                                        {
                                            url += "/se";
                                            break;
                                        }
                                    default:
                                        {
                                            url += "/en";
                                            break;
                                        }
                                }
                            }

                            Application.OpenURL( url );
                        } );
                        return;
                    }

                    // Unknown names are only logged in the editor, and still get the bounce and
                    // forward sound below.
                    if( Application.isEditor )
                    {
                        Debug.LogWarning( "Unhandled button click: " + sender.Name );
                    }
                    break;
            }

            // Every click that reaches this point bounces its control, if it is a Control, and
            // plays the forward sound.
            Control c = sender as Control;

            if( c != null )
            {
                AnimateButton( c.transform );
            }

            this.ForwardSound.Play();
        }

        public void OnSubmit( TextInput sender )
        {
        }

        public void OnSnap( ScrollList sender )
        {
            Control snap = sender.SnappedElement;

            // Snapping to nothing is ignored; otherwise any running snap bounce is reset and
            // restarted on the new element.
            if( snap == null ) return;

            if( this._bounceScale != null )
            {
                this._bounceScale.localScale = Vector3.one;
            }

            this._bounceScale = snap.transform;
            this._bounceScaleTimer = 0f;

            this.SnapSound.Play( 0.5f );
        }

        #endregion

        private void PlayMovie( string source )
        {
            // A new movie request is ignored while one is already playing.
            if( MovieLinker.Instance.IsPlaying ) return;

            MovieLinker.Instance.StreamMovie( source, false );
        }
    }
}
