using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Rapid;
using Rapid.Unity;
using Rapid.Unity.Behaviours;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using Rapid.Sprites;
using Rapid.Input;

namespace ZalteVio.Movies
{
	
	public class MovieApp : MonoExtended, IPointerHandler, IGuiEventReciever
	{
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
		private const float InactiveButtonOpacity = 0.2f;
		private const float MaxAspectRatio = 1.4f;
		public static MovieApp Instance = null;
		private GameScreen _screen;
		public List<MiniGame> Games;
		public int CurrentGameIndex = -1;
		private IGame _currGame;
		public int[] GameDeviceLevel = null;
		public float BounceSpeed = 4f;
		public int MoviePages = 1;
		public int GamePages = 1;
		public ColorTweener Fader;
		private int _fading = 0;

		public GameObject CommonObjs;
		public GameObject MainMenu;
		private Transform _bounceScale;
		private float _bounceScaleTimer = 0f;
		
		private float _animElemTimer = 0f;
		private Transform _animateElement;
		
		public bool IsLoading { 
			get { return _loading; } 
		}

		public IGame CurrentGame {
			get { return _currGame; }
		}
		
		private bool _loading = false;
		private bool _animating = false;
		private bool _unloadStore = false;
		
		public ScrollList MainOptions;
		public EaseAnimator2 MainAnimator;
		public EaseAnimator2 SecondAnimator;
		
		public Transform AnimatorAnchor;
		public Transform MoviesAnchor;
		public Transform MoviesTitle;
		public Transform GamesAnchor;
		public Transform GamesTitle;
		public Transform StoreAnchor;
		public Transform StoreTitle;
		public Transform PrizeRoomAnchor;
		
		public GameObject LoadingScreen;
		public BaseTweener[] LoadingTweens;
		public GameObject StartScreen;
		public SpriteQuad SplashQuad;
		public GameObject FinishScreen;

		public SpriteQuad TopKuliss,BottomKuliss;
		
		public AudioReference ForwardSound;
		public AudioReference BackwardSound;
		public AudioReference SnapSound;
		public EaseAnimator2 MovieScrollAnimator;
		private int _currentMoviePage = 0;
		private int _queuePageMove;
		
		public EaseAnimator2 GameScrollAnimator;
		private int _currentGamePage = 0;
		private int _queueGamePageMove;
		
		
		public GameObject InfoScreen;
		public EaseAnimator2 InfoAnimator;
		public ColorTweener InfoFade;
		
		public FunpackScreen StorePage;
		public EaseAnimator2 StorePageAnimator;
		
		public GameObject[] FunpackLocks;
		public Rapid.Sprites.Sprite ScrollPageLeft;
		public Rapid.Sprites.Sprite ScrollPageRight;
		
		public Rapid.Sprites.Sprite ScrollGamePageLeft;
		public Rapid.Sprites.Sprite ScrollGamePageRight;
		
		
		public GameObject StoreScreen;
		private List<SpriteEdit> _storeSprites;
		
		public PopupDialog InfoDialog;
		public ColorTweener InfoDialogFade;
		
		public MovieManagerScreen MovieManager;
		public StoreStartScreen StoreStartScreen;
		public GamesScreen GamesScreen;
		
		private bool _aspectWide; 
		
		public CameraRelative TopBg;
		public CameraRelative BottomBg;
		
		public MovieStore Store;
		public AudioSource Music;
		public int MusicFade = 0;
		
		
		public bool AdHoc = false;
		public bool AutoUnlock = false;
		public bool LockOnStart = false;
		
		private bool _isRestoring;
		private float _restoreTimer;
		private List<string> _restoredPurchases = new List<string>(8);
		private float _musicFaderTimer;
		
		private float _purchaseTimer = -1f;
		private float _musicVolume = 1f;
		
		private bool _pausedMusic = false;

		protected override void Awake ()
		{
			base.Awake();
			MovieApp.Instance = this;
			Application.targetFrameRate = 60;
			
			
			_musicVolume = Music.volume;
			
			
			for(int i=0; i<Games.Count; i++)
			{
				
				MiniGame game = Games[i];
				
				if(game == null)
					continue;
				
				game.InitializeGame();
			}
			
			
			ForwardSound.Initialize(null);
			BackwardSound.Initialize(null);
			SnapSound.Initialize(null);
			
			_storeSprites = new List<SpriteEdit>(StoreScreen.GetComponentsInChildren<SpriteEdit>());
		}
		
		
		
		private void Start ()
		{
			SecondAnimator.SetPercent(1f);
			
			
			AppUtils.CoverScreenX(TopKuliss, Camera.main);
			AppUtils.CoverScreenX(BottomKuliss, Camera.main);
			
			ScrollPageLeft.OpacityPercent = InactiveButtonOpacity;
			
			float aspect = (float)Screen.width / (float)Screen.height;
			_aspectWide = aspect >= MaxAspectRatio;
			
			if(_aspectWide)
			{
				TopBg.WorldOffset.y = 34f;
				TopBg.UpdatePosition();
				
				Vector3 pos = BottomBg.transform.localPosition;
				pos.z = 140f;
				BottomBg.transform.localPosition = pos;
				BottomBg.WorldOffset.y = -34f;
				BottomBg.UpdatePosition();
			}
			
			if(Application.internetReachability != NetworkReachability.NotReachable)
			{
				Store.AutoDisableOnRestored = true;
				StartCoroutine(CheckPurchases());
			}
			
			SetupFacebook();			
			
			if(AdHoc && AutoUnlock)
			{
				StartCoroutine(PurchaseAdhoc(0.4f));
			}
			
			UpdateGameScrollButtons();
		}
		
		private IEnumerator PurchaseAdhoc(float delay)
		{
			yield return new WaitForSeconds(delay);
			FunpackScreen fscreen = FunpackScreen.Instance;
			Funpack f = fscreen.Funpacks[fscreen.Funpacks.Length - 1];
			f.OnPurchased();
		}
		
		private void SetupFacebook ()
		{
		}
		
		private IEnumerator CheckPurchases()
		{
			yield return new WaitForSeconds(0.5f);
			
			Store.SetActive(true);
			
			yield return new WaitForSeconds(0.5f);
		}

		private void OnEnable ()
		{
			Instance = this;
			GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
			GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		}
		
		private void OnDisable ()
		{
			GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
			GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		}
		
		public void OnPurchased (string id, bool silent)
		{
			Debug.Log("Saving purchase.. " + id);
			Funpack f = FunpackScreen.Instance.GetFunpack(id);
			
			if(f == null)
				return;
			
			f.OnPurchased();
			
			bool gen;
            TextEntry entry = Funpack.GetTitle(f.Index, out gen);
			string name = gen ? entry.Content : entry.Content+ " " + (f.Index+1);
			
			if(_isRestoring)
			{
				_restoredPurchases.Add(name);
				return;
			}
			else if(!silent)
			{
				PopupLoader.Hide();
				PopupDialog.ShowPopup(LanguageDatabase.GetText("PurchaseSuccess") + ": " + name, 3f, false);
			}
			
			StoreStartScreen.OnEnable();
			
			_purchaseTimer = -1f;
		}

		
		private void RestorePurchases ()
		{
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				PopupDialog.ShowPopup(LanguageDatabase.GetText("StoreRequiresInternet"), 4.5f, true);
				return;
			}
			
			if(_isRestoring)return;
			
			if(!PopupLoader.Instance.Active)
				PopupLoader.Show(6f);
			
			_isRestoring = true;
			_restoreTimer = 2f;
			Store.RestorePurchases();
		}
		
		public void BeginPurchase ()
		{
			_purchaseTimer = 16f;
		}
		
		private void purchaseSucceededEvent (GooglePurchase purchase) {
			Debug.Log("purchaseSucceededEvent: " + purchase);
			
			OnPurchased(purchase.productId, false);
			_purchaseTimer = -1f;
		}

		private void purchaseFailedEvent (string error, int index) {
			Debug.Log("purchaseFailedEvent: " + error);
			
			PopupDialog.ShowPopup(LanguageDatabase.GetText("PurchaseFailed") + "\n" + StringTools.WordWrap(error,50,0), 6f, true);
			PopupLoader.Hide();
			_purchaseTimer = -1f;
		}
		
		
		
		
		private void queryInventorySucceededEvent (List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
			Debug.Log("queryInventorySucceededEvent");
			if(purchases != null && purchases.Count > 0)
			{
				for(int i=0; i<purchases.Count; i++)
				{
					GooglePurchase p = purchases[i];
					OnPurchased(p.productId, true);
				}
				
				if(Store.AutoDisableOnRestored)
				{
					Store.SetActive(false);
				}
				
			}
		}
		
		
		public void OnPlayVideo ()
		{
			// Stop music playback
			Music.volume = 0f;
			Music.mute = true;
			Music.Stop();
			Music.gameObject.SetActive(false);
			
			MusicFade = 1;
			_musicFaderTimer = 0.5f;
		}
		
		private void OnApplicationPause(bool pause)
		{
			if(pause)
			{
				_pausedMusic = true;
			}
		}
		
		private void Update ()
		{
			if(_purchaseTimer > 0f)
			{
				_purchaseTimer -= RTime.Delta;
				
				if(_purchaseTimer <= 0f)
				{
					_purchaseTimer = -1f;
					
					PopupDialog.ShowPopup(LanguageDatabase.GetText("LostContactStore"), 7f, true);
					PopupLoader.Hide();
					Control.HitMask = -1;
					
					FunpackScreen.Instance.AbortPurchase();
				}
			}
			
			if(MusicFade > 0)
			{
				if(_pausedMusic)
				{
					if(Input.touchCount > 0)
					{
						Vector2 pos = Input.touches[0].position;
						if(pos.x >= 0f && pos.y >= 0f && pos.x < Screen.width && pos.y < Screen.height)
						{
							_pausedMusic = false;
						}
					}
				}
				else if(_musicFaderTimer > 0f)
				{
					_musicFaderTimer -= RTime.Delta;
				}
				else
				{
					if(!Music.isPlaying)
					{
						Music.mute = false;
						Music.gameObject.SetActive(true);
						Music.Play();
					}
					
					
					float v = Music.volume;
					if(Mathr.SeekLinear(ref v, _musicVolume, 0.6f * RTime.SmoothDelta))
					{
						MusicFade = 0;
					}
					Music.volume = v;
				}
			}
			
			if(_isRestoring)
			{
				_restoreTimer -= RTime.Delta;
				
				if(_restoreTimer <= 0f && _restoredPurchases.Count > 0)
				{
					_isRestoring = false;
					_restoreTimer = 0f;
					PopupLoader.Hide();
					PopupDialog.ShowPopup(LanguageDatabase.GetText("RestoredPurchases") + "\n" + StringTools.ToString(_restoredPurchases,'\n'), 3f, false);
					_restoredPurchases.Clear();
					GamesScreen.OnEnable();
					StoreStartScreen.OnEnable();
				}
				else if(_restoreTimer < -4f)
				{
					_isRestoring = false;
					_restoreTimer = 0f;
					PopupLoader.Hide();
				}
			}
			
			if(_bounceScale != null)
			{
				if(MainOptions.IsDragging)
				{
					_bounceScaleTimer = 0f;
					_bounceScale.localScale = Vector3.one;
					_bounceScale = null;
					return;
				}
				
				if(Mathr.SeekLinear(ref _bounceScaleTimer, 1f, BounceSpeed * RTime.SmoothDelta))
				{
					_bounceScaleTimer = 0f;
					_bounceScale.localScale = Vector3.one;
					_bounceScale = null;
					return;
				}
				
				float bouceValue = EaseMath.Punch(_bounceScaleTimer, 1f);
				Vector3 scale = new Vector3(1f + (bouceValue) * 0.3f, 1f + (bouceValue) * 0.1f, 1f);
				_bounceScale.localScale = scale;
			}
			
			if(_animateElement != null)
			{
				if(Mathr.SeekLinear(ref _animElemTimer, 1f, BounceSpeed * 1.5f * RTime.SmoothDelta))
				{
					_animElemTimer = 0f;
					_animateElement.localScale = Vector3.one;
					_animateElement = null;
					return;
				}
				
				float bouceValue = EaseMath.Punch(_animElemTimer, 1f);
				Vector3 scale = new Vector3(1f + (bouceValue) * 0.3f, 1f + (bouceValue) * 0.1f, 1f);
				_animateElement.localScale = scale;
			}
			
			if(MainAnimator.IsPlaying == false)
				MainOptions.enabled = true;
				
			if(!SecondAnimator.IsPlaying && _animating)
			{
				_animating = false;
				GamesAnchor.parent = transform;
				MoviesAnchor.parent = transform;
				StoreAnchor.parent = transform;
				PrizeRoomAnchor.parent = transform;
				
				GamesAnchor.gameObject.SetActive(false);
				MoviesAnchor.gameObject.SetActive(false);
				StoreAnchor.gameObject.SetActive(false);
				PrizeRoomAnchor.gameObject.SetActive(false);
				
				if(_unloadStore)
				{
					ResourceDatabase.Current.UnloadSpriteAtlas("Store", false);
					_unloadStore = false; 
				}
			}
			
			// Movies
			if(_queuePageMove != 0)
			{
				int newPage = _currentMoviePage + _queuePageMove;
				
				if(newPage < 0 || newPage >= MoviePages)
				{
					_queuePageMove = 0;
				}
				else if(MovieScrollAnimator.IsPlaying == false)
				{
					MovieScrollAnimator.Play((_queuePageMove > 0)?"next":"previous");
					_currentMoviePage += _queuePageMove;
					_queuePageMove = 0;
					UpdateScrollButtons();	
				}
			}
			
			// Games
			if(_queueGamePageMove != 0)
			{
				int newPage = _currentGamePage + _queueGamePageMove;
				
				if(newPage < 0 || newPage >= GamePages)
				{
					_queueGamePageMove = 0;
				}
				else if(GameScrollAnimator.IsPlaying == false)
				{
					GameScrollAnimator.Play((_queueGamePageMove > 0)?"next":"previous");
					_currentGamePage += _queueGamePageMove;
					_queueGamePageMove = 0;
					UpdateGameScrollButtons();
				}
			}
		}
		
		private void UpdateScrollButtons ()
		{
			ScrollPageLeft.OpacityPercent = (_currentMoviePage > 0)?1f:InactiveButtonOpacity;		
			ScrollPageRight.OpacityPercent = (_currentMoviePage < MoviePages-1)?1f:InactiveButtonOpacity;		
		}
		
		private void UpdateGameScrollButtons ()
		{
			ScrollGamePageLeft.OpacityPercent = (_currentGamePage > 0)?1f:InactiveButtonOpacity;		
			ScrollGamePageRight.OpacityPercent = (_currentGamePage < GamePages-1)?1f:InactiveButtonOpacity;		
		}
		
		private List<WorldPointer> _pointers;
		public bool CanReceivePointers {
			get { return true; }
		}
		public bool AssignPointer (InputPointer pointer)
		{
			if(IsLoading)
			{
				Debug.Log("Loading..");
				return false;
			}
			
			Camera[] cams = CameraManager.Current.AllCameras;
			
			_pointers = _pointers ?? new List<WorldPointer>(cams.Length);
			_pointers.Clear();
			for(int i=0; i<cams.Length; i++)
			{
				_pointers.Add(new WorldPointer(pointer, cams[i]));
			}
			
			bool multicast = Control.AssignPointer(_pointers, Application.isEditor);
			
			if(multicast)
			{
				pointer.State = ActionState.Occupied;
			}
			else
			{
				if(_screen == GameScreen.Info)
				{
					return false;
				}
				else if(_screen == GameScreen.InfoPopup)
				{
					_screen = GameScreen.MainMenu;
					Control.HitMask = -1;
					InfoDialog.Hide();
					InfoDialogFade.Out();
					InfoDialogFade.DisableWhenDone = true;
					return true;
				}
				else if(_screen == GameScreen.MovieManager)
				{
					return false;
				}	
			}
			
			
			if(!multicast && _currGame != null)
			{
				return _currGame.AssignPointer(pointer);
			}
			
			return multicast;
		}
		
		public void ReleasePointer (InputPointer pointer)
		{
			if(_currGame != null)
				_currGame.ReleasePointer(pointer);
		}
		
		
		private void AnimateMenu (bool dir)
		{
			MainAnimator.Play(0, !dir);
			SecondAnimator.Play(0, dir);
		}
		
		private void AnimateToStore (bool dir)
		{
			SecondAnimator.Play(0, !dir);
			StorePageAnimator.Play(0, dir);
		}
		
		public void AnimateButton (Transform t)
		{
			if(_animateElement != null)
			{
				_animateElement.localScale = Vector3.one;
			}
			
			_animateElement = t;
			_animElemTimer = 0f;
		}
		
		private void ShowInfoPopup (string text)
		{
			_screen = GameScreen.InfoPopup;
			Control.HitMask = Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer2"), true);
			InfoDialog.Show(text, 99999f);
			InfoDialogFade.SetActive(true);
			InfoDialogFade.In();
			InfoDialogFade.DisableWhenDone = false;
		}
		
		private void LanguageSelected ()
		{
			_screen = GameScreen.MainMenu;
			Control.HitMask = -1;
		}
		
		private void ShowInfo ()
		{
			InfoScreen.SetActive(true);
			_screen = GameScreen.Info;
			Control.HitMask = Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer2"), true);
			InfoAnimator.Play(0, false);
			InfoFade.In();
		}
		
		public void OnClick (IGuiClickable sender, WorldPointer pointer)
		{
			if(_loading)
				return;
			
			if(sender == null)
			{
				Debug.Log("Sender == null");
			}
			
			if(MainAnimator.Active && MainAnimator.IsPlaying)
			{
				if(Application.isEditor) Debug.Log("input ignored");
				return;
			}
			
			MainOptions.enabled = false;
			string name = sender.Name.ToLower();
			string realstr = sender.Name;
			
// <<<< MAINMENU 
			switch(name)
			{
				case "movies":{
					if(sender != MainOptions.SnappedElement) return;
					AnimateMenu(true);
					
					MoviesAnchor.parent = AnimatorAnchor;
					MoviesAnchor.localPosition = Vector3.zero;
					
					MoviesAnchor.gameObject.SetActive(true);
				} break;
				
				case "games":{
					if(sender != MainOptions.SnappedElement) return;
					AnimateMenu(true);
					GamesAnchor.parent = AnimatorAnchor;
					GamesAnchor.localPosition = Vector3.zero;
					
					GamesAnchor.gameObject.SetActive(true);
				} break;
				
				case "store":{
					if(sender != MainOptions.SnappedElement) return;
					
					if(Application.internetReachability == NetworkReachability.NotReachable)
					{
						
	                    PopupDialog.ShowPopup(LanguageDatabase.GetText("StoreRequiresInternet"), 4.5f, true);
	                    return;
					}
					
					_screen = GameScreen.Store;
					
					if(!ResourceDatabase.Current.LoadSpriteAtlas("Store"))
					{
						throw new System.Exception("Unable to load store sprites");
					}
					
					for(int i=0; i<_storeSprites.Count; i++)
					{
						SpriteEdit quad = _storeSprites[i];
						quad.Initialize();
					}
					
					AnimateMenu(true);
					StoreAnchor.parent = AnimatorAnchor;
					StoreAnchor.localPosition = Vector3.zero;
					
					StoreAnchor.gameObject.SetActive(true);
				} break;
				
				case "prizes":{
					if(sender != MainOptions.SnappedElement) return;
					
					_screen = GameScreen.PrizeRoom;
					AnimateMenu(true);
					PrizeRoomAnchor.parent = AnimatorAnchor;
					PrizeRoomAnchor.localPosition = Vector3.zero;
					
					PrizeRoomAnchor.gameObject.SetActive(true);
				} break;
				// MAINMENU >>>>
	
				
				
	// <<<< BACK BUTTONS
				case "back":{
					
					if(!FileStreamer.Instance.enabled)
					{
						Application.runInBackground = false;
						Screen.sleepTimeout = SleepTimeout.SystemSetting;
					}
					
					if(_screen == GameScreen.StorePage)
					{
						if(MovieStore.Instance.InUse)return;
						
						GoogleIAB.unbindService();
						AnimateToStore(false);
						_screen = GameScreen.Store;
					}
					else
					{
						_unloadStore  = true;
						_screen = GameScreen.MainMenu;
						AnimateMenu(false);
						_animating = true;
					}
					
					Rapid.Unity.Gui.Control c = sender as Rapid.Unity.Gui.Control;
					
					if(c != null)
					{
						AnimateButton(c.transform);
					}
					
					BackwardSound.Play();
				} return;
				
				
				
		#region INFO
				// btn_info_close = back info screen
				
				case "btn_info":{
					
					ShowInfo();
				}break;
				
				case "btn_info_close":{
					_screen = GameScreen.MainMenu;
					Control.HitMask = -1;
					InfoAnimator.Play(0, true);
					InfoFade.Out();
				}break;
				
				// popup dialog
				case "btn_info_popup_close":{
					_screen = GameScreen.MainMenu;
					Control.HitMask = -1;
					InfoDialog.Hide();
					InfoDialogFade.Out();
					InfoDialogFade.DisableWhenDone = true;
				}break;
				
				case "btn_moviedownloader_close":{
					_screen = GameScreen.MainMenu;
					#if UNITY_ANDROID && !UNITY_EDITOR
					MovieManager.Hide();	
					#endif
					Control.HitMask = -1;
				}break;
				
				case "btn_info_games":{
					ShowInfoPopup(LanguageDatabase.GetText("InfoGames"));
				}break;
				
				case "btn_info_movies":{
					ShowInfoPopup(LanguageDatabase.GetText("InfoMovies"));
				}break;
				
				case "btn_info_store":{
					ShowInfoPopup(LanguageDatabase.GetText("InfoStore"));
				}break;
				
				case "btn_info_prizes":{
					ShowInfoPopup(LanguageDatabase.GetText("InfoPrizes"));
				}break;
				
				case "btn_info_gamestart":{
					ShowInfoPopup(LanguageDatabase.GetText("InfoGame" + (CurrentGameIndex+1)));
				}break;
				
				case "btn_downloads": {
					_screen = GameScreen.MovieManager;
					Control.HitMask = Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer2"), true);
					#if UNITY_ANDROID && !UNITY_EDITOR
					MovieManager.Show();	
					#else
					MovieManager.Show();	
					#endif
				}break;

		#endregion INFO
				
				
				
				
				case "btn_playall": {
					MoviesScreen.Instance.AutoPlay();
					AnimateButton((sender as Rapid.Unity.Gui.Control).transform);
					ForwardSound.Play();
				}return;
				
				case "btn_stop": {
					MoviesScreen.Instance.StopAutoPlay(true);
				}break;
				
				case "btn_next": {
					MoviesScreen.Instance.NextMovie();
				}break;
				
				case "back_menu":{
					StartCoroutine(QuitGameRoutine(0.5f));
				}break;
				
				case "start":{
					if(_runGameQueued)return;
					
					StartCoroutine(RunGameRoutine(0.5f));
				}break;
				
				case "next_games": {
					if(_currentGamePage < GamePages-1)
					{
						if(GameScrollAnimator.IsPlaying)
						{
							_queueGamePageMove = +1;
						}
						else
						{
							_currentGamePage++;
							GameScrollAnimator.Play("next");
							UpdateGameScrollButtons();
						}
					}
				}break;
				
				case "prev_games": {
					if(_currentGamePage > 0)
					{
						if(GameScrollAnimator.IsPlaying)
						{
							_queueGamePageMove = -1;
						}
						else
						{
							_currentGamePage--;
							GameScrollAnimator.Play("previous");
							UpdateGameScrollButtons();
						}
					}
					else
						return;
				}break;
				
				case "next_movies": {
					if(_currentMoviePage < MoviePages-1)
					{
						if(MovieScrollAnimator.IsPlaying)
						{
							_queuePageMove = +1;
						}
						else
						{
							_currentMoviePage++;
							MovieScrollAnimator.Play("next");
							UpdateScrollButtons();
						}
					}
					else
						return;
				}break;
				
				case "prev_movies": {
					if(_currentMoviePage > 0)
					{
						if(MovieScrollAnimator.IsPlaying)
						{
							_queuePageMove = -1;
						}
						else
						{
							_currentMoviePage--;
							MovieScrollAnimator.Play("previous");
							UpdateScrollButtons();
						}
					}
					else
						return;
				}break;
				
				
				
				
				
				case "reactivate":{
					ParentLockedPopup.Show(new ParentControlUnlocked((bool codeCorrect) => {
							
							if(!codeCorrect)
								return;
							
							RestorePurchases();
							
						}));
				}break;
				
				case "btn_lang":{
					_screen = GameScreen.LanguageSelect;
					Control.HitMask = Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer2"), true);
					LanguagePopup.ShowPopup(new LanguageDialogDone(LanguageSelected));
				}break;
				
				case "bundle":{
					
					if(!AdHoc && MovieStore.Instance.FailedRequestProducts)
					{
						PopupDialog.ShowPopup(LanguageDatabase.GetText("InAppBillingFailed"), 4f, true);
						break;
					}
					
					StorePage.Show(6);
					AnimateToStore(true);
					_screen = GameScreen.StorePage;
				}break;
				
				default:{
					if(name.StartsWith("game"))
					{
						string num = name.Remove(0,4);
						int ind = 0;
						int.TryParse(num, out ind);
						LaunchGame(ind-1);
					}
					else if(realstr.StartsWith("video"))
					{
						PlayMovie(realstr.Replace("video:", string.Empty));
						return;
					}
					else if(realstr.StartsWith("link"))
					{
						_screen = GameScreen.ParentalControl;
						ParentLockedPopup.Show(new ParentControlUnlocked((bool codeCorrect) => {
						
							_screen = GameScreen.MainMenu;
							
							if(!codeCorrect)
								return;
							
							string url = realstr.Replace("link:", string.Empty);
							Application.OpenURL(url);
						
						}));
						return;
					}
					else if(realstr.StartsWith("funpack"))
					{
						
						if(!AdHoc && MovieStore.Instance.FailedRequestProducts)
						{
							PopupDialog.ShowPopup(LanguageDatabase.GetText("InAppBillingFailed"), 4f, true);
							break;
						}
						
						string num = realstr.Replace("funpack_", string.Empty);
						int ind;
						
						if(!int.TryParse(num, out ind))
						{
							Debug.LogWarning("Error in index parsing (funpack)");
						}
						
						StorePage.Show(ind-1);
						AnimateToStore(true);
						_screen = GameScreen.StorePage;
					}
					else
					{
						if(UnityEngine.Application.isEditor)
							Debug.LogWarning("Unhandled button click: " + sender.Name);
					}
				}
				
				break;
			}
			Control c0 = sender as Control;
			
			if(c0 != null)
			{
				AnimateButton(c0.transform);
			}
			
			ForwardSound.Play();
		}

		public void OnSubmit (TextInput sender)
		{
			
		}
		
		public void OnSnap (ScrollList sender)
		{
			Control snapped = sender.SnappedElement;
			
			if(snapped == null)
				return;
			
			if(_bounceScale != null)
				_bounceScale.localScale = Vector3.one;
			
			_bounceScale = snapped.transform;
			
			_bounceScaleTimer = 0f;
			
			SnapSound.Play(0.5f);
		}
		
		private void PlayMovie (string source)
		{
			if(MovieLinker.Instance.IsPlaying)
				return;
			
			OnPlayVideo();
			MovieLinker.Instance.StreamMovie(source, false);
		}
		
		
		
		private string _resGame;
		private bool _runGameQueued = false;
		private GameObject _loadedGameRoot;
		private IGame _loadedGame;
		
		private void LaunchGame (int index)
		{
			if(Application.isEditor)
			{
				Debug.Log("Launching game " + (index +1));
			}
			
			bool run;
			switch (index) {
				case 9:{
					_resGame = "Games/beadgame";
					CurrentGameIndex = index;
					_currGame	 = Games[index];
					
					StartCoroutine(LoadResourceBasedGameRoutine(1f));
				}return;
			}
			
			if(Games[index] == null)
			{
				Debug.Log("no game with index " + index
					);
				return;
			}
			
			if(GameDeviceLevel[index] > 0)
        	{ 
				run = true;
				if(!run)
				{
					PopupDialog.ShowPopup(LanguageDatabase.GetText("RequiresNewerDevice"), 4f, true);
					return;
				}
	     	}
			
			CurrentGameIndex = index;
			_currGame	 	 = Games[index];
				
				
				StartCoroutine(LoadGameRoutine(1f));
			
		}
		
		private IEnumerator LoadResourceBasedGameRoutine (float delay)
		{
			_loading = true;
			LoadingScreen.SetActive(true);
			
			for(int i=0; i<LoadingTweens.Length; i++)
			{
				LoadingTweens[i].In();
			}
			
			yield return new WaitForSeconds(delay);
			
			LoadGame();
			
			_loading = false;
		}
		
		private IEnumerator LoadGameRoutine (float delay)
		{
			_loading = true;
			LoadingScreen.SetActive(true);
			
			for(int i=0; i<LoadingTweens.Length; i++)
			{
				LoadingTweens[i].In();
			}
			
			yield return new WaitForSeconds(delay);
			
			LoadGame();
			
			_loading = false;
		}
		
		private IEnumerator RunGameRoutine (float delay)
		{
			_runGameQueued = true;
			yield return new WaitForSeconds(delay);
			RunGame();
			_runGameQueued = false;
		}
		
		private IEnumerator QuitGameRoutine (float delay)
		{
			_loading = true;
			LoadingScreen.SetActive(true);
			
			IGame game = CurrentGame;
			if(game == null)
				yield break;
			
			game.Pause();
			yield return new WaitForSeconds(delay);
			game.SetActive(false);
			
			QuitCurrentGame();
		}
		
		private void LoadGame ()
		{
			MiniGame mgame = CurrentGame as MiniGame;
			
			if(mgame != null)
			{
				mgame.LoadGame();
				
				if(mgame.SplashTexture != null)
				{
					SplashQuad.renderer.material.mainTexture = mgame.SplashTexture;
					AppUtils.CoverScreen(SplashQuad);
				}
				
				mgame.PostLoadGame();
				StartScreen.SetActive(true);
			}
			else
			{
				LoadGameFromResources(_resGame);
				_resGame = null;
			}
			
			LoadingScreen.SetActive(false);
			MainMenu.SetActive(false);
			
			if(mgame != null && mgame.SplashTexture != null)
			{
				AppUtils.CoverScreen(SplashQuad);
			}
			
			
			FadeOut();
		}
		
		private void RunGame ()
		{
			_screen = GameScreen.InGame;
			Control.HitMask = -1;
			IGame game = CurrentGame;
			
			game.SetActive(true);
			game.ResetGame();
			game.UnPause();
			MainMenu.SetActive(false);
			StartScreen.SetActive(false);
			CommonObjs.SetActive(true);
			game.StartGame();
		}
		
		public void QuitCurrentGame ()
		{
			if(CurrentGameIndex < 0) return;
			
			CommonObjs.SetActive(false);
			SplashQuad.renderer.material.mainTexture = null;
			StartScreen.SetActive(false);
			IGame game = CurrentGame;
			
			if(game == null)
			{
				Debug.LogWarning("WTH!?");
				_currGame = null;
				return;
			}
			
			if(game as MiniGame != null)
			{
				game.QuitGame();
			}
			else
			{
				CurrentGameIndex = -1;
				game.UnloadGame();
				Destroy(_loadedGameRoot);
				_loadedGameRoot = null;
				_loadedGame = null;
				_currGame = null;
				CurrentGameIndex = -1;
			}
			
			Resources.UnloadUnusedAssets();
			
			MainMenu.SetActive(true);
			CurrentGameIndex = -1;
			StartCoroutine(LoadingFadeout());
			EndScreen.Instance.SetActive(false);
		}
		
		private IEnumerator LoadingFadeout ()
		{
			if(Fader.Active)
			{
				Fader.Tweener.Target = 0f;
				Fader.enabled = true;
			}
			
			for(int i=0; i<LoadingTweens.Length; i++)
			{
				LoadingTweens[i].Out();
			}
			
			yield return new WaitForSeconds(0.7f);
			LoadingScreen.SetActive(false);
			_loading = false;
		}
		
		private void QuitGameEvent ()
		{
			if(_loadedGameRoot == null)
			{
				Debug.LogWarning("...");
				return;
			}
			
			StartCoroutine(QuitGameRoutine(0.5f));
		}
		
		private void LoadGameFromResources (string resourceToLoad)
		{
			GameObject res = Resources.Load<GameObject>(resourceToLoad);
			_loadedGameRoot = Instantiate(res) as GameObject;
			
			List<IGame> games = _loadedGameRoot.GetInterfaces<IGame>();
			_loadedGame = (games != null && games.Count > 0) ? games[0] : null;
						
						
			if(_loadedGame != null)
			{
				_loadedGame.LoadGame();
			}
			
			_currGame = _loadedGame;
			_currGame.OnQuit = QuitGameEvent;
			_loadedGameRoot.SetActive(true);
		
		}
		
		public bool IsFading {
			get { return Fader.enabled; }
		}
		
		public bool FadedIn {
			get { return _fading == 1 && !IsFading; }
		}
		
		public bool FadedOut {
			get { return _fading == 2 && !IsFading; }
		}
		
		public void FadeIn ()
		{
			Fader.In();
			Fader.DisableWhenDone = false;
			_fading = 1;
		}
		
		public void FadeOut ()
		{
			Fader.Out();
			Fader.DisableWhenDone = true;
			_fading = 2;
		}
	}
}
