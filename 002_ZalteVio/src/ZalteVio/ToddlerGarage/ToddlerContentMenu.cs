/*
 * The games-and-movies menu, which routes GUI clicks, launches movies and swaps whole game prefabs
 * in and out behind a full-screen fade. Any game button, CloseGame and BackToGarage each fade in
 * and set _transitioning. Update then waits until the fade stops, loads or unloads the game or
 * returns to the garage, and fades back out. The first IGame on a loaded prefab receives the
 * forwarded input pointers. Clouds spawn in a loop while the menu is active.
 */
using UnityEngine;
using System.Collections;
using Rapid;
using Rapid.Sprites;
using Rapid.Input;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Unity.Behaviours;
using System.Collections.Generic;

namespace ZalteVio.ToddlerGarage {
	
	public class ToddlerContentMenu : MonoExtended, IPointerHandler, IGuiEventReciever, IMovieCollection {
		
		public static ToddlerContentMenu Instance = null;
		public AudioListener MainListener;
		
		public GameObject MenuRoot;
		public string[] SpriteAtlases;
		
		/// <summary>
		/// Set by SetLoadGameResource, CloseGame and BackToGarage, and cleared by Update once it
		/// has acted on it.
		/// </summary>
		private bool _transitioning;
		private string _sceneToLoad = string.Empty;
		private string _resourceToLoad = string.Empty;
		private bool _backToGarage;
		
		public ColorTweener Fader;
		
		private GameObject _loadedGameRoot;
		private IGame _loadedGame;
		
		public bool CanReceivePointers { get { return Active; } }
		public bool GameActive { get { return _loadedGame != null; } }
		
		/// <summary>
		/// Index into CloudPools for the next cloud; it wraps to 0 after the last pool.
		/// </summary>
		private int _lastCloudPool;
		private float _cloudSpawnTimer;
		public PoolReference[] CloudPools;
		
		[SerializeField]
		private MovieInfo[] _movies;
		public GameObject[] GamesObjects;
		public GameObject[] MoviesObjects;
		public Rapid.Sprites.Sprite[] Sprites;
		
		public MovieManagerScreen MovieManager;
		
		public MovieInfo[] MovieData { get { return _movies; } }
		
		public MovieAutoPlayer AutoPlayer;
		public AudioReference SnapSound;	
		
		private MovieInfo _queuedMovie;

		public GameObject InfoGames;
		public EaseAnimator2 InfoGamesAnimator;
		public ColorTweener InfoGamesFade;
		
		private void Start() {
			Instance = this;
			
			foreach (PoolReference refer in CloudPools) {
				refer.Initialize();	
			}
			
			foreach (MovieInfo info in _movies) {
				info.Initialize ();
				// A movie is locked when it is not free and the app is locked.
				info.Locked = !info.Free && ToddlerGarageApp.Instance.Locked;
			}
			
			SnapSound.Initialize ();
		}
		
		private void OnEnable() {
			foreach (Rapid.Sprites.Sprite sprite in Sprites) {
				sprite.TryInitialize();
			}
			
			foreach (MovieInfo info in _movies) {
				info.UpdateState();	
			}
		}
		
		private void OnDisable() {
			foreach (PoolReference refer in CloudPools) {
				refer.ResetPool();	
			}
		}
		
		public override void SetActive (bool active)
		{
			if (active) {
				// Atlases load each time the menu is shown; Unload releases them.
				Load();
			}
			
			MenuRoot.SetActive(active);
			base.SetActive (active);
		}

		public void OpenGamesMenu() {
			foreach(GameObject o in GamesObjects) o.SetActive(true);
			foreach(GameObject o in MoviesObjects) o.SetActive(false);
			SetActive (true);
		}
		
		public void OpenMoviesMenu() {
			foreach(GameObject o in GamesObjects) o.SetActive(false);
			foreach(GameObject o in MoviesObjects) o.SetActive(true);
			SetActive (true);
		}
		
		#region Movie Launcher
		
		private void PlayMovie(int index) {
			PlayMovie(_movies[index]);
		}
		
		public void PlayMovie(MovieInfo video) {
			if (Application.isEditor) {
				Debug.Log ("Clicked "+video.Id + " "+MovieLinker.Instance.GetServerUrl(video.Id));
				if (Input.GetKey(KeyCode.LeftAlt)) {
					Application.OpenURL (MovieLinker.Instance.LocalPath);
					return;
				}
			}
			
				// The purchase check comes before the downloading and locked checks, so an
				// unpurchased, non-free movie always shows the popup.
				if (!ToddlerGarageApp.IsPurchased && !video.Free) {
					Debug.Log (video.Id);
					ToddlerGarageApp.ShowLockedPopup();
					return;
				}
				
				if (video.Downloading) return;

				if (video.Locked) return;
				
				OnPlayVideo();
				
				_queuedMovie = video;
				// The coroutine reads and clears _queuedMovie when it resumes, after the end of
				// the frame plus 0.5 s.
				StartCoroutine(LaunchMovie(0.5f));
		}
		
		public void OnPlayVideo() {
		}
		
		public void AutoPlay() {
			AutoPlayer.AutoPlay();
		}
		
		public void StopAutoPlay(bool userCancel) {
			AutoPlayer.StopAutoPlay(userCancel);
		}
		
		public void NextMovie() {
			AutoPlayer.NextMovie();
		}
		
		private IEnumerator LaunchMovie (float delay) {
			
			yield return new WaitForEndOfFrame ();
			yield return new WaitForSeconds (delay);
			
			MovieInfo video = _queuedMovie;
			_queuedMovie = null;
			
			// Local movies stream with the flag set to true. A free movie that is not
			// free-streaming streams once and is marked as streamed, and is downloaded on later
			// plays. Every other movie streams.
			if (video.Local) {
				MovieLinker.Instance.StreamMovie(video.Id, true);
			} else if (video.Free && !video.FreeStreaming) {
				if (!video.HasStreamedFree) {
					video.StreamedFree();
					MovieLinker.Instance.StreamMovie(video.Id, false);	
				} else {
					MovieLinker.Instance.Download(video);
				}
			} else {
				MovieLinker.Instance.StreamMovie(video.Id, false);	
			}
		}
		
		#endregion
		
		private void Update() {
			_cloudSpawnTimer += RTime.Delta;
			// Every 2.6 s a cloud spawns at x 300 with a random y between -600 and -150, taking
			// pools in turn; with three pools the order is 0, 1, 2, 0.
			if (_cloudSpawnTimer > 2.6f) {
				CloudPools[_lastCloudPool].Spawn (new Vector3(300, Random.Range (-600f, -150f), 0));
				_lastCloudPool++;
				if (_lastCloudPool >= CloudPools.Length) _lastCloudPool = 0;
				_cloudSpawnTimer = 0;
			}
			
			if (!_transitioning) return;
			
			// Each transition waits for the fade-in to finish, so the swap happens behind a fully
			// faded screen.
			if (Fader.IsPlaying == true) return;
			
			if (_backToGarage) {
				
				_backToGarage = false;
				
				ToddlerGarageApp.Instance.GarageScreen.FromContentMenu();
				
				_transitioning = false;
				
				SetActive(false);
				
				Unload();
				
				return;
			}
			
			// A loaded game here means CloseGame started the transition, so the game is unloaded
			// and the menu fades back in.
			if (_loadedGame != null || _loadedGameRoot != null) {
				
				Unload ();
				
				Fader.Out ();
				Fader.DisableWhenDone = true;
				
				_transitioning = false;
				
				SetActive (true);
				
				return;
			}
			
			// A scene name is checked before a resource path, and each is cleared once it is used.
			if (!string.IsNullOrEmpty(_sceneToLoad)) {
				string load = _sceneToLoad;
				_sceneToLoad = string.Empty;
				Application.LoadLevel(load);
			} else if (!string.IsNullOrEmpty(_resourceToLoad)) {
				
				GameObject go = Resources.Load<GameObject>(_resourceToLoad);
				_loadedGameRoot = Instantiate(go) as GameObject;
				List<IGame> games = _loadedGameRoot.GetInterfaces<IGame>();
				// Only the first IGame found is driven; with none, the prefab is still shown but
				// pointers go nowhere.
				_loadedGame = games != null && games.Count > 0 ? games[0] : null;
				
				if (_loadedGame != null) {
					_loadedGame.LoadGame();
				}
				
				_loadedGameRoot.SetActive(true);
				
				_resourceToLoad = string.Empty;
			}
			
			Fader.Out ();
			Fader.DisableWhenDone = true;
			
			_transitioning = false;
			
			// The menu hides while a game runs.
			SetActive (false);
		}
		
		public void Load () {
			foreach (string str in SpriteAtlases) {
				if (ResourceDatabase.Current.LoadSpriteAtlas(str) == false) Debug.LogWarning(str);
			}
		}
		
		public void Unload() {
			Debug.Log ("Unloading game");	
			if (_loadedGameRoot != null) {
				// UnloadGame runs before the root is destroyed.
				if (_loadedGame != null) _loadedGame.UnloadGame();
				Destroy(_loadedGameRoot);
			}
			
			_loadedGame = null;
			_loadedGameRoot = null;
			
			foreach (string str in SpriteAtlases) {
				if (ResourceDatabase.Current.UnloadSpriteAtlas(str, false) == false) Debug.LogWarning(str);
			}
			
			Resources.UnloadUnusedAssets ();
			
			// Several game buttons turn this listener off before loading, so it is turned back on
			// here.
			MainListener.enabled = true;
		}
		
		public void CloseGame () {
			_transitioning = true;
			
			Fader.In ();
			Fader.DisableWhenDone = false;
			
			// Activating the object lets Update run and finish the transition.
			this.gameObject.SetActive(true);	
		}
		
		public void BackToGarage() {
			
			Fader.In();
			Fader.DisableWhenDone = false;
			
			_backToGarage = true;
			
			_transitioning = true;
		}
		
#region IGuiEventReceiver implementation

		public void OnSubmit (TextInput sender)
		{
			throw new System.NotImplementedException ();
		}
#endregion

		
#region IPointerHandler implementation
		public bool AssignPointer (InputPointer pointer)
		{
			// Pointers are only taken while a game is loaded; otherwise the menu claims none.
			if (_loadedGame != null) return _loadedGame.AssignPointer(pointer);
			return false;
		}
		public void ReleasePointer (InputPointer pointer)
		{
			if (_loadedGame != null) _loadedGame.ReleasePointer(pointer);
		}
#endregion
#region IGuiEventHandler implementation
		public void OnClick (IGuiClickable sender, WorldPointer pointer)
		{	
			// Clicks are ignored while the fader is active and still playing.
			if (Fader.Active && Fader.IsPlaying) return;
			
			if (StringTools.StartsWithAnyCase(sender.Name, "movie")) {
				Debug.Log ("Movie "+sender.Name);
				
				int index = 0;
				// "movie:3" parses to 3 and plays _movies[2]; a name that does not parse plays
				// nothing but still animates the button.
				if (int.TryParse(sender.Name.Replace ("movie:", string.Empty), out index)) {
					PlayMovie (index-1);
				}
				ToddlerGarageApp.Instance.AnimateButton((sender as Control).transform);
				
				return;
			}
			
			if (ToddlerGarageApp.IsPurchased == false) {
				
				if (StringTools.StartsWithAnyCase(sender.Name, "game")) {
					Transform aTrans = (sender as Control).transform;
					if (aTrans.childCount > 0) {
						Transform c = aTrans.GetChild(0);
						
						// Only locked games have this object
						if (c.gameObject.activeSelf == true) {
							ToddlerGarageApp.ShowLockedPopup();
							return;
						}
					}
				}
			}
			
			switch(sender.Name) {
			case "home":
				BackToGarage();
			break;
			
			case "btn_stop":
				StopAutoPlay(true);
			break;
			
			case "btn_next":
				NextMovie();
				break;
			
			case "btn_playall":
				AutoPlay();
				ToddlerGarageApp.Instance.AnimateButton((sender as Control).transform);
			break;
			
			case "btn_downloads":
				// Narrows hit testing to the mask built for GuiLayer2 while the download manager
				// is open; closing it restores -1, which sets every bit.
				Control.HitMask = Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer2"), true);
				MovieManager.Show ();
			break;
			
			case "btn_moviedownloader_close":
				MovieManager.Hide ();
				Control.HitMask = -1;
			break;
			case "btn_lang":
				
				Control.HitMask = Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer2"), true);
			break;
			
			case "btn_games_info":
			{
				InfoGames.SetActive(true);
				InfoGamesAnimator.Play(0);
				InfoGamesAnimator.SetActive(true);
				
				InfoGamesAnimator.DisableWhenDone = false;
				InfoGamesFade.DisableWhenDone = false;
				
				InfoGamesFade.In();
				InfoGamesFade.SetActive(true);
			}
			break;
			
			case "btn_games_info_close":
			{
				InfoGamesAnimator.Play(1);
				InfoGamesAnimator.DisableWhenDone = true;
				
				InfoGamesFade.Out();
				InfoGamesFade.DisableWhenDone = true;
			}
			break;
			
			case "game1:BeadGame":
				SetLoadGameResource("Games/BeadGame");
			break;
			
			case "game2:BoardGame2":
				MainListener.enabled = false;
				SetLoadGameResource("Games/BoardGame2");
			break;
			
			case "game3:FourInARow":
				MainListener.enabled = false;
				SetLoadGameResource("Games/FourInARowGame");
				break;
			
			case "game4:RaceBoardGame":
				MainListener.enabled = false;
				SetLoadGameResource("Games/RaceBoardGame");
				break;
			
			case "game5:Train":
				MainListener.enabled = false;
				SetLoadGameResource("Games/TrainGame");
			break;
			
			case "game6:PaintGame":
				SetLoadGameResource("Games/PaintGame");
			break;
			
			case "game7:HiddenObject":
				SetLoadGameResource("Games/HiddenObject");
			break;
			
			case "LockFreeApp":
				ToddlerGarageApp.ShowLockedPopup();
			break;
			
			default:
				Debug.Log ("Unhandled gui event: "+sender.Name);
			break;
			}
			
			// Runs after every case, including unhandled names; the movie branch returns early
			// after its own call.
			ToddlerGarageApp.Instance.AnimateButton((sender as Control).transform);
			
		}

		private void SetLoadGameResource (string path) {
			_transitioning = true;
				
			Fader.In();
			Fader.DisableWhenDone = false;
				
			_resourceToLoad = path;
		}
		
		public void OnSnap (ScrollList sender)
		{
			for (int i = 0, c = sender.transform.childCount; i < c; ++i) {		
				Transform trans = sender.transform.GetChild(i);
				// The first child within 100 units of x = 1344.6 counts as the snapped item.
				if (Mathr.Abs (1344.6f - trans.position.x) < 100) {
					ToddlerGarageApp.Instance.AnimateScrollSnap(trans, sender);
					
					break;
				}
			}
			
			// The snap sound plays even when no child matched.
			SnapSound.Play (0.5f);
		}
		
#endregion
	}
}
