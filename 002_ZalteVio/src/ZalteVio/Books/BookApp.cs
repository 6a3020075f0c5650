/*
 * Runs the book app's main menu: it routes clicks and pointers to stories, a memory game, a puzzle
 * game, movies and the store, and runs the in-app unlock. Click handlers only record state, such
 * as the chosen story, the open screen or the element to bounce. Update and short coroutines then
 * play the fades and swap the active screens. Unlocking is stored in PlayerPrefs, and `BookStore`
 * reports completed purchases and restores back through `OnPurchased`. `UpdatePurchased` then
 * refreshes the cached flag, the lock icons and the purchase button.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Rapid;
using Rapid.Input;
using Rapid.Unity;
using Rapid.Unity.Localization;
using Rapid.Unity.Gui;
using Rapid.Sprites;

namespace ZalteVio.Books
{
	public class BookApp : MonoExtended, IPointerHandler, IGuiEventReciever
	{
		/// <summary>
		/// Records which screen or popup is open, so that "back_menu" can tell a book apart from a
		/// mini-game.
		/// </summary>
		public enum AppScreen
		{
			MainMenu = 0,
			Info,
			InfoPopup,
			LanguagePopup,
			ParentalControl,
			InGame,
			Book
		}

		/// <summary>
		/// The stored value 2 means unlocked. `IsPurchased` accepts only values above 1, so a
		/// missing key or a value of 0 or 1 leaves the items locked.
		/// </summary>
		private const string UnlockedPrefId = "UnlockedAll";
		public const string ServerUrl		= "http://203.0.113.7/free_movies/";

		AppScreen _screen;
		Transform _bounceScale;
		float _bounceScaleTimer;
		float _animElemTimer;

		public float BounceSpeed = 4.0f;

		Transform _animateElement;

		bool _loading;

		public AudioReference ForwardSound;
		public AudioReference BackwardSound;
		public AudioReference SnapSound;

		public ScrollList MainOptions;
		public EaseAnimator2 MainAnimator;
		public EaseAnimator2 LogoAnimator;
		public EaseAnimator2 SecondAnimator;

		public Scale9Quad InnerShadow;

		public GameObject InfoScreen;
		public EaseAnimator2 InfoAnimator;
		public Rapid.Unity.Behaviours.ColorTweener InfoFade;
		public PopupDialog InfoDialog;
		public Rapid.Unity.Behaviours.ColorTweener InfoDialogFade;

		public Rapid.Unity.Behaviours.ColorTweener Fader;

		public Book Book;
		public Story[] Stories;

		public GameObject Background;
		public GameObject BackMenuBtn;

		public MemoryGameBasic MemoryGame;
		public PuzzleGame PuzzleGame;

		public GameObject[] Locks;
		public TextMesh PurchaseText;
		public BookStore Store;
		public GameObject PurchaseButton;

		public static BookApp Instance = null;

		public static bool IsPurchased
		{
			get
			{
				return PlayerPrefs.HasKey(UnlockedPrefId) && PlayerPrefs.GetInt(UnlockedPrefId) > 1;
			}
		}

		/// <summary>
		/// Index into `Stories` for the book waiting to open. A value of -1 means none, and Update
		/// opens the book once this is 0 or more.
		/// </summary>
		int _currentStory = -1;

		protected override void Awake ()
		{
			base.Awake();

			Instance = this;
		}

		public bool AdHoc;

		/// <summary>
		/// Whether game should start unlocked
		/// </summary>
		public bool AutoUnlock;

		List<WorldPointer> _pointers;

		/// <summary>
		/// `AutoUnlock` writes the unlock value before `UpdatePurchased` reads it, so the app
		/// starts with every item unlocked.
		/// </summary>
		void Start()
		{
			if (AutoUnlock)
			{
				PlayerPrefs.SetInt(UnlockedPrefId, 2);
			}

			Application.targetFrameRate = 60;

			InnerShadow.Size2 = new Vector2(AppUtils.ScreenSizeWorld.x, InnerShadow.Size2.y);

			ForwardSound.Initialize( null );
			BackwardSound.Initialize( null );
			SnapSound.Initialize( null );

			UpdatePurchased();

			if (!_isPurchased)
			{
				StartCoroutine( CheckPurchases() );
			}

			if (_isPurchased == false)
				PurchaseButton.SetActive(true);
		}

		bool _isPurchased;
		bool _isRestoring;
		float _restoreTimer;
		bool _didRestore;



		/// <summary>
		/// Waits 2.5 seconds, activates the store and waits until it is no longer in use. It then
		/// restores purchases without setting `_isRestoring`, so any restored product is saved
		/// silently.
		/// </summary>
		IEnumerator CheckPurchases()
		{
			yield return new WaitForSeconds(2.5f);

			// dont show purchase item if we dont have internet
			if (Application.internetReachability == NetworkReachability.NotReachable)
				yield break;

			if (Store.Active == false) Store.SetActive(true);
			while(Store.InUse)
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			Store.SetActive(true);
			yield return new WaitForSeconds(2);

			Store.RestorePurchases();
		}

		public void FailedStoreAction()
		{
			_isRestoring = false;
			PopupLoader.Hide();
		}

		void Update()
		{
			// Outside AdHoc builds, a locked app activates the store once a network is present and
			// more than 2 seconds have passed since startup.
			if (AdHoc == false && _isPurchased == false)
			{
				if (Store.Active == false)
				{
					if (Application.internetReachability != NetworkReachability.NotReachable && RTime.RealTimeSinceStartup > 2)
					{
						Store.SetActive(true);
						PurchaseButton.SetActive(true);
					}
				}
				else
				{
					if (PurchaseButton.activeSelf == false && Store.HasRecievedProducts)
						PurchaseButton.SetActive(true);
				}
			}

			// `RestorePurchases` sets the timer to 2. Once it has run down and `OnPurchased` has
			// set `_didRestore`, the success popup is shown. If nothing was restored, the loader
			// is dropped silently when the timer falls below -4, about 6 seconds after the restore
			// began.
			if (_isRestoring)
			{
				_restoreTimer -= RTime.Delta;
				if (_restoreTimer <= 0 && _didRestore)
				{
					_isRestoring = false;
					_restoreTimer = 0;

					PopupLoader.Hide();
					PopupDialog.ShowPopup(LanguageDatabase.GetText("RestoredPurchases", null), 3.0f, false);
					_didRestore = false;
				}
				else if(_restoreTimer < -4)
				{
					_isRestoring = false;
					_restoreTimer = 0;
					PopupLoader.Hide();
				}
			}

			// Bounces the element that just snapped in the scroll list, and drops the bounce at
			// once if the list is dragged. Each early return below skips the rest of Update for
			// that frame.
			if (_bounceScale != null)
			{
				if (MainOptions.IsDragging)
				{
					_bounceScaleTimer	= 0;
					_bounceScale.localScale	= Vector3.one;
					_bounceScale			= null;
					return;
				}
				else
				{
					if (Mathr.SeekLinear(ref _bounceScaleTimer, 1, BounceSpeed * RTime.SmoothDelta))
					{
						_bounceScaleTimer	= 0;
						_bounceScale.localScale = Vector3.one;
						_bounceScale			= null;
						return;
					}
					else
					{
						// A punch value of 0.5 gives a scale of (1.15, 1.05, 1): x swells three
						// times as much as y.
						float sc = EaseMath.Punch(_bounceScaleTimer, 1);
						Vector3 v = new Vector3(1.0f + sc * 0.3f, 1.0f + sc * 0.1f, 1);
						_bounceScale.localScale = v;
					}
				}
			}

			if (_animateElement != null)
			{
				// Same bounce as above for a clicked button, but 1.5 times faster.
				if (Mathr.SeekLinear(ref _animElemTimer, 1, BounceSpeed * 1.5f * RTime.SmoothDelta))
				{
					_animElemTimer	= 0;
					_animateElement.localScale	= Vector3.one;
					_animateElement = null;
					return;
				}
				else
				{
					float sc = EaseMath.Punch(_animElemTimer, 1);
					Vector3 v = new Vector3(1.0f + sc * 0.3f, 1.0f + sc * 0.1f, 1);
					_animateElement.localScale = v;
				}
			}

			// `OnClick` disables the scroll list, and it is enabled again only once the menu
			// animation has stopped.
			if (MainAnimator.IsPlaying == false)
				((Behaviour)MainOptions).enabled = true;

			// Waits until the fade started by `AnimateOut` has finished, then hides the menu and
			// loads and shows the chosen story.
			if (_currentStory >= 0 && !Fader.IsPlaying)
			{
				SetActive(false);
				Background.SetActive(false);

				Book.Story			= Stories[_currentStory];
				Book.Story.Load();
				Book.SetActive(true);

				Fader.Out();

				_loading = false;

				BackMenuBtn.SetActive(true);
			}
		}

		/// <summary>
		/// The delay lets the menu fade out first. `_loading` blocks clicks and pointers in the
		/// meantime.
		/// </summary>
		IEnumerator LaunchMemory(float delay)
		{
			_loading = true;

			yield return new WaitForSeconds(delay);
			MemoryGame.LoadGame();
			MemoryGame.SetActive(true);

			BackMenuBtn.SetActive(true);

			Fader.Out();
			_loading = false;

			SetActive(false);
		}

		IEnumerator LaunchPuzzle(float delay)
		{
			_loading = true;
			yield return new WaitForSeconds(delay);
			PuzzleGame.SetActive(true);
			Background.SetActive(false);

			BackMenuBtn.SetActive(true);

			Fader.Out();
			_loading = false;

			SetActive(false);
		}

		/// <summary>
		/// Fades in and out, then after the delay turns off whichever mini-game is active and shows
		/// the menu again.
		/// </summary>
		IEnumerator QuitGameRoutine(float delay)
		{
			_loading = true;
			Fader.InOut();

			yield return new WaitForSeconds(delay);
			if (MemoryGame.Active)
				MemoryGame.SetActive(false);
			if (PuzzleGame.Active)
				PuzzleGame.SetActive(false);

			Show();
		}

		/// <summary>
		/// Resets any button still bouncing to its normal scale, so that only one button is scaled
		/// at a time.
		/// </summary>
		public void AnimateButton(Transform t)
		{
			if (_animateElement != null)
			{
				_animateElement.localScale = Vector3.one;
			}

			_animateElement	= t;
			_animElemTimer	= 0;
		}

		public bool CanReceivePointers { get { return true; } }

		/// <summary>
		/// Builds one `WorldPointer` per camera, reusing the list, and tests them against the GUI
		/// controls. Any active mini-game gets the pointer whatever the result. The book gets it
		/// only when no control was hit.
		/// </summary>
		public bool AssignPointer(InputPointer pointer)
		{
			if (_loading)
			{
				Debug.Log("Loading..");
				return false;
			}

			Camera[] cameras = CameraManager.Current.AllCameras;
			this._pointers = this._pointers ?? new List<WorldPointer>(cameras.Length);
			this._pointers.Clear();

			for (var i = 0; i < cameras.Length; i++)
			{
				_pointers.Add(new WorldPointer(pointer, cameras[i]));
			}

			var result = Control.AssignPointer(this._pointers, Application.isEditor);

			if (result) pointer.State = ActionState.Down;

			if (MemoryGame.Active)
				MemoryGame.AssignPointer(pointer);
			if (PuzzleGame.Active)
				PuzzleGame.AssignPointer(pointer);

			if (!result && Book.Active)
				return Book.AssignPointer(pointer);
			return result;
		}

		public void ReleasePointer(InputPointer pointer)
		{
			if (Book.Active)
				Book.ReleasePointer(pointer);
		}

		void AnimateOut()
		{
			MainAnimator.Play(0, false, 0);
			LogoAnimator.Play(0, false, 0);
			Fader.In();
		}

		/// <summary>
		/// Makes the menu visible again and plays the menu animations in reverse, the flag set to
		/// true where `AnimateOut` passes false. It also clears `_loading` and hides the back
		/// button.
		/// </summary>
		void Show()
		{
			SetActive(true);
			Background.SetActive(true);
			Resources.UnloadUnusedAssets();

			MainAnimator.Play(0, true, 0);
			LogoAnimator.Play(0, true, 0);

			_loading = false;

			BackMenuBtn.SetActive(false);
		}

		public void BackToMenu()
		{
			Fader.Out();
			Show();
		}

		/// <summary>
		/// Called when the language popup closes. A hit mask of -1 lets input reach every layer
		/// again.
		/// </summary>
		void LanguageChosen()
		{
			_screen = AppScreen.MainMenu;
			Control.HitMask = -1;
		}


		public void PlayTrailer()
		{
			PlayMovie("Trailer");
		}

		public void PlayMovie(string name)
		{
			// The movie address is built from the name and the current language string, for
			// example "Trailer" plus "_" plus the language plus "_720P.mp4".
			string str = ServerUrl + name + "_" + LanguageDatabase.CurrentLanguageString + "_720P.mp4";
			if (Application.isEditor)
				Application.OpenURL(str);
			else
			{
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					PopupDialog.ShowPopup(LanguageDatabase.GetText("NoNetwork", null), 4.5f, true);
					return;
				}

				Handheld.PlayFullScreenMovie(str,Color.black,FullScreenMovieControlMode.Full,FullScreenMovieScalingMode.AspectFit);
			}
		}

		/// <summary>
		/// Clicks are ignored while loading or while the menu animation plays. Cases that break out
		/// of the switch go on to bounce the button and play the forward sound. Cases that return
		/// early skip both.
		/// </summary>
		public void OnClick(IGuiClickable sender, WorldPointer pointer)
		{
			if (_loading) return;

			if (sender == null)
				Debug.Log("Sender == null");

			if (MainAnimator.Active && MainAnimator.IsPlaying)
			{
				if (Application.isEditor)
					Debug.Log("input ignored");
				return;
			}

			MainOptions.enabled = false;

			// The switch uses the lower-case name. `realstr` keeps the original case so that a
			// link's URL stays unchanged.
			string name = sender.Name.ToLower();
			string realstr = sender.Name;
			switch (name)
			{
			case "reactivate":
				ParentLockedPopup.Show(new ParentControlUnlocked(delegate(bool codeCorrect)
					                                             {
						if (codeCorrect == false)
							return;
						
						RestorePurchases();
					}));
				break;

			case "btn_info":
				InfoScreen.SetActive(true);
				_screen				= AppScreen.Info;
				// While a popup is open, input is limited to a mask built from 0 with only the
				// GuiLayer2 layer set.
				Control.HitMask		= Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer2"), true);
				InfoAnimator.Play(0, false, 0);
				InfoFade.In();
				break;

			case "btn_info_close":
				_screen				= AppScreen.MainMenu;
				Control.HitMask		= -1;
				InfoAnimator.Play(0, true, 0);
				InfoFade.Out();
				break;

			case "btn_lang":
				_screen				= AppScreen.LanguagePopup;
				Control.HitMask		= Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer2"), true);
				LanguagePopup.ShowPopup(LanguageChosen);
				break;

			case "memory":
				// Only the element snapped in the centre of the scroll list launches. Clicks on
				// its neighbours are ignored.
				if (sender != MainOptions.SnappedElement)
					return;
				AnimateOut();
				StartCoroutine(LaunchMemory(.7f));
				break;

			case "puzzle":
				if (sender != MainOptions.SnappedElement)
					return;

				if (!IsPurchased)
				{
					PopupDialog.ShowPopup(LanguageDatabase.GetText("LockedItemsNeedsPurchase", null), 4, true);
					return;
				}

				AnimateOut();
				StartCoroutine(LaunchPuzzle(.7f));
				break;

			case "back_menu":
				if (_screen == AppScreen.Book)
				{
					Fader.In();
					Book.Quit();
					_screen 		= AppScreen.MainMenu;
					_currentStory 	= -1;
				}
				else
				{
					SetActive(true);
					StartCoroutine(QuitGameRoutine(.5f));
				}
				break;

			case "trailer":
				PlayTrailer();
				break;

			case "shortfilms":
				PlayMovie("Shortfilms_BOK");
				break;

			case "purchase":
				Purchase();
				break;

			default:
				// "carN" opens story N-1. For example, "car3" selects `Stories[2]`, and only
				// "car1" is free before purchase.
				if (name.StartsWith("car"))
				{
					int index = 0;
					if (int.TryParse(name.Replace("car", string.Empty), out index))
					{
						if (index > 1 && !IsPurchased)
						{
							PopupDialog.ShowPopup(LanguageDatabase.GetText("LockedItemsNeedsPurchase", null), 4, true);
							return;
						}

						_currentStory	= index - 1;
						AnimateOut();
						_screen				= AppScreen.Book;
						_loading = true;
					}
				}
				else if (realstr.StartsWith("link"))
				{
					_screen				= BookApp.AppScreen.ParentalControl;
					ParentLockedPopup.Show(new ParentControlUnlocked(delegate(bool codeCorrect)
					                                                 {
						_screen			= BookApp.AppScreen.MainMenu;
						if (codeCorrect == false) return;

						// The target comes from the button name after its "link:" prefix and opens
						// only if the parental code is correct.
						string url		= realstr.Replace("link:", string.Empty);
						Application.OpenURL(url);
					}));
					return;
				}
				else
				{
					if (Application.isEditor)
						Debug.LogWarning("Unhandled button click: " + sender.Name);
				}
				
			break;
			}

			Control c = sender as Control;
			if (c != null) AnimateButton(c.transform);

			ForwardSound.Play();
		}

		public void OnSubmit(TextInput sender) { }

		public void OnSnap(ScrollList sender)
		{
			Control c = sender.SnappedElement;
			if (c == null)
				return;

			if (_bounceScale != null)
			{
				_bounceScale.localScale	= Vector3.one;
			}
			_bounceScale		= c.transform;
			_bounceScaleTimer	= 0;

			SnapSound.Play(0.5f);
		}

		/// <summary>
		/// The lock icons and the purchase button are shown only while the app is locked.
		/// </summary>
		public void UpdatePurchased()
		{
			_isPurchased = IsPurchased;

			bool actives = !_isPurchased;

			for (int i = 0; i < Locks.Length; i++)
			{
				Locks[i].SetActive(actives);
			}

			PurchaseButton.SetActive(actives);
		}

		/// <summary>
		/// The editor and AdHoc builds skip the store checks. Otherwise a network and a store that
		/// has received its products are both required, and a popup explains which one is missing.
		/// </summary>
		bool CanPurchase()
		{
			if (Application.isEditor || AdHoc)
			{
				return true;
			}

			// make sure we have a internet connection
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				PopupDialog.ShowPopup(LanguageDatabase.GetText("StoreRequiresInternet", null), 4, true);
				return false;
			}

			// make sure the store is active
			if (Store.Active == false || Store.HasRecievedProducts == false)
			{
				PopupDialog.ShowPopup(LanguageDatabase.GetText("StoreNotAvailable", null), 4, true);
				return false;
			}

			return true;
		}

		void Purchase()
		{
			if (CanPurchase() == false) return;

			_screen				= AppScreen.ParentalControl;
			ParentLockedPopup.Show(new ParentControlUnlocked(ParentPurchase));
		}

		/// <summary>
		/// Checks the store again because the parental popup takes time. The editor and AdHoc
		/// builds save the unlock directly instead of calling the store.
		/// </summary>
		void ParentPurchase(bool codeCorrect)
		{
			_screen				= AppScreen.MainMenu;
			Control.HitMask		= -1;

			if (codeCorrect == false) return;

			// if editor/adhoc just set the purchased prefs
			if (Application.isEditor || AdHoc)
			{
				OnPurchased(string.Empty, true);
				PopupDialog.ShowPopup(LanguageDatabase.GetText("PurchaseSuccess", null), 3, false);
				UpdatePurchased();
				return;
			}

			if (CanPurchase() == false) return;

			if (PopupLoader.Instance.Active == false)
				PopupLoader.Show(3);

			Store.Purchase("heroes_book_unlock_all");
		}

		IEnumerator PurchaseRoutine(float delay)
		{
			yield return new WaitForSeconds(delay);

			Purchase();
		}

		/// <summary>
		/// Saves the unlock before anything else. During a restore it only marks `_didRestore`,
		/// leaving the popup to Update. `silent` suppresses the success popup for restored
		/// products.
		/// </summary>
		public void OnPurchased(string id, bool silent)
		{
			Debug.Log("Saving purchase.. " + id);

			PopupLoader.Hide();

			PlayerPrefs.SetInt(UnlockedPrefId, 2);

			// if restoring, do not execute anything else
			if (_isRestoring)
			{
				_didRestore = true;
				UpdatePurchased();
				return;
			}

			if (silent == false)
				PopupDialog.ShowPopup(LanguageDatabase.GetText("PurchaseSuccess", null), 3, false);

			Debug.Log("Done!");
			UpdatePurchased();
		}

		void RestorePurchases()
		{
			// make sure we have a internet connection
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				PopupDialog.ShowPopup(LanguageDatabase.GetText("StoreRequiresInternet", null), 4.5f, true);
				return;
			}

			// A restore already in progress is not started again. The timer of 2 is counted down
			// in Update.
			if (_isRestoring)return;

			if (PopupLoader.Instance.Active == false)
				PopupLoader.Show(6);

			_isRestoring = true;
			_restoreTimer = 2;
			Store.RestorePurchases();
		}

		IEnumerator RestoreRoutine(float delay)
		{
			yield return new WaitForSeconds(delay);

			RestorePurchases();
		}


	}
}
