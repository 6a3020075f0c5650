/*
 * Defines the shared lifecycle of a minigame component. InitializeGame runs once, then LoadGame
 * and PostLoadGame load assets and leave the game reset, hidden and disabled. StartGame shows and
 * runs it; Pause, UnPause and Continue switch Update on and off through enabled; QuitGame frees
 * assets. The class also implements the pointer side of IGame and owns an optional splash texture
 * decoded from a resource.
 */
using UnityEngine;
using Rapid;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using Rapid.Xml;
using Rapid.Input;
using Rapid.Sprites;
using System.Collections.Generic;

namespace ZalteVio.Movies
{
	public abstract class MiniGame : MonoExtended, IGame
	{
		public string SplashScreenPath;
		public List<GameObject> TitleScreenObjects;
		public List<GameObject> FinishScreenObjects;
		
		public abstract void InitializeGame();
		public abstract void ResetGame();
		public abstract void ClearGame();
		public abstract void NextLevel();
		
		public Texture2D SplashTexture
		{
			get;
			protected set;
		}
		
		public int BronzeScore = 99, SilverScore = 299;
		
		protected MiniGame()
		{
		}
		
		public virtual void EnableTitlteScreenObjects(bool active)
		{
			foreach(GameObject o in TitleScreenObjects)
			{
				o.SetActive(active);
			}
		}
		
		public virtual void EnableFinishScreenObjects(bool active)
		{
			foreach(GameObject o in FinishScreenObjects)
			{
				o.SetActive(active);
			}
		}
		
		public virtual void LoadGame()
		{
			LoadSplash();
		}
		
		public void UnloadGame()
		{
			UnloadSplash();
		}
		
		public virtual void PostLoadGame()
		{
            SpriteEdit[] edits = transform.GetComponentsInChildren<SpriteEdit>();

            foreach (SpriteEdit edit in edits)
			{
                edit.TryInitialize();
			}
			
			// Resets the game, then disables it and calls SetActive with true and then false, so
			// overrides handle both states and the game stays hidden until StartGame.
			ResetGame();
			
			enabled = false;
			SetActive(true);
			SetActive(false);
		}
		
		public virtual void QuitGame()
		{
			UnloadSplash();
		}
		
		public virtual void StartGame()
		{
			enabled = true;
			SetActive(true);
		}
		
		public virtual void Pause()
		{
			enabled = false;
		}
		
		public virtual void UnPause()
		{
			enabled = true;
		}
		
		public virtual void Continue()
		{
			enabled = true;
		}
		
		public virtual void OnFadeIn()
		{
		}
		
		protected void LoadSplash()
		{
			// An empty path means no splash, and SplashTexture stays null.
			if(string.IsNullOrEmpty(SplashScreenPath))
			{
				Debug.Log(Name + " no splash");
				return;
			}
			
			TextAsset asset = (TextAsset)Resources.Load(SplashScreenPath, typeof(TextAsset));
			
			if(asset == null)
			{
				Debug.LogError("Couldn't load " + SplashScreenPath);
				return;
			}
			
			// The bytes are decoded with LoadImage; UnloadSplash destroys this texture on quit.
			SplashTexture = new Texture2D(2, 2, TextureFormat.RGB565, false);
			SplashTexture.filterMode = FilterMode.Bilinear;
			SplashTexture.LoadImage(asset.bytes);
			
			Resources.UnloadAsset(asset);
		}
		
		protected void UnloadSplash()
		{
			Object.Destroy(SplashTexture);
			SplashTexture = null;
		}
		
		#region IGame implementation
		
		public bool CanReceivePointers
		{
			get
			{
				// Pointers are offered only while the game is active.
				return Active;
			}
		}
		
        public GameQuit OnQuit
		{
			get;
			set;
		}
		
		public virtual bool AssignPointer(InputPointer pointer)
		{
			// The base class declines every pointer; an override returns true to keep one.
			return false;
		}
		
		public virtual void ReleasePointer(InputPointer pointer)
		{			
		}
		
		#endregion
	}
}
