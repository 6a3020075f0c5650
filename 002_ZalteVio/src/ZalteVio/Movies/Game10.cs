/*
 * Runs a separately loaded prefab as a mini-game by swapping the main camera and audio listener
 * for the prefab's own camera. LoadGame instantiates the prefab hidden with its camera off, and
 * ResetGame shows it and disables the main listener. StartGame and Continue switch rendering to
 * the game camera, while Win and QuitGame switch back; QuitGame also unloads the instance.
 * InitializeGame publishes the instance through the static Singleton.
 */
using Rapid.Unity;
using Rapid.Unity.Gui;
using ZalteVio.Movies;
using UnityEngine;

namespace ZalteVio.Movies
{
	public class Game10 : MiniGame
	{
		/// <summary>
		/// Null until InitializeGame runs; holds the most recently initialized instance.
		/// </summary>
		public static Game10 Singleton;

		private GameObject _instance;
		
		public Camera MainCamera;
		private Camera _gameCam;
		public AudioListener MainListener;

		public override void InitializeGame()
		{
			Singleton = this;	
		}

		public override void LoadGame() {
			_instance = AppUtils.LoadGameObject("FlyGame/FlyGame");
			// Takes the first Camera under the instance and keeps it off until StartGame or
			// Continue.
			_gameCam = _instance.transform.GetComponentInChildren<Camera>();
			_gameCam.enabled = false;
			
			_instance.SetActive(false);
			
			base.LoadGame();
		}

		public override void QuitGame() {
			Debug.Log("Quitting");
			
			// _gameCam is dereferenced here, so LoadGame must have run first; cameras are restored
			// before the instance is unloaded.
			MainCamera.enabled = true;
			_gameCam.enabled = false;
			MainListener.enabled = true;
			_gameCam = null;
			AppUtils.UnloadGameObject(ref _instance);
			
			base.QuitGame();
		}

		public override void SetActive(bool active)
		{
			base.SetActive(active);
			if(active)
			{
				
			}
		}

		public override void StartGame()
		{
			base.StartGame();
			_gameCam.enabled = true;
			MainCamera.enabled = false;
		}

		public override void Continue()
		{
			base.Continue();
			_gameCam.enabled = true;
			MainCamera.enabled = false;
		}

		public override void ResetGame()
		{
			MainListener.enabled = false;
			_instance.SetActive(true);
		}

		public override void ClearGame()
		{
			
		}

		public override void NextLevel()
		{
			
		}

		public void Win(int score)
		{
			MainListener.enabled = true;
			_instance.SetActive(false);
			_gameCam.enabled = false;
			MainCamera.enabled = true;
			// Restores the main camera and listener before handing the score to the end screen.
			EndScreen.Instance.Show(score, this);
		}

		public void OnClick(IGuiClickable sender, WorldPointer pointer)
		{
			
		}

		public void OnSubmit(TextInput sender) { }

		public void OnSnap(ScrollList sender) { }
	}
}
