using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using System;
using UnityEngine;

namespace ZalteVio.Movies
{
	[Serializable]
	public class GameInfo
	{
		public GameObject MenuItem;
		// If you haave it, you can see it
		public Rapid.Sprites.Sprite Sprite;
		public string PrefId;
		public bool Free;
		public bool IsNew;

		public bool Unlocked
		{
			get
			{
				// Free games are always unlocked; the rest need a positive PlayerPrefs value under
				// PrefId, which pack purchases write.
				return Free || (PlayerPrefs.HasKey(PrefId) && PlayerPrefs.GetInt(PrefId)>0);
			}
		}
	}

	/// <summary>
	/// Screen for selecting games.
	/// </summary>
	public class GamesScreen:MonoExtended, IGuiEventReciever
	{
		public Transform[] Pages;
		// How many rows
		public int PageRows = 3;
		public int PageColumns = 3;

		public Vector2 PageCenterOffset;

		public GameInfo[] Games;
		public Vector2[] RackSlots;

		public PoolReference LockIconPool;
		public AudioReference LockedSound;

		public void OnEnable()
		{
			// Make sure everything about the locked icons work
			if(!LockIconPool.IsInitialized)
			{
				LockIconPool.Initialize();
			}
			// Lock icons from an earlier pass are returned first, so re-enabling the screen does
			// not stack them.
			LockIconPool.GetPool().DeSpawnAll();

			// Color for locked
			Color32 locked = new Color32(70, 70, 70, 255);
			Color32 unlocked = new Color32(255, 255, 255, 255);

			// Cheat
			_sortedItems.Clear();


			// Lets not break a sweat, i'm lazy
			foreach(GameInfo inf in Games)
			{
				bool isUnlocked = inf.Unlocked;

				// Set color
				inf.Sprite.Tint = isUnlocked ? unlocked : locked;

				if(isUnlocked)
				{
					_sortedItems.Add(inf.Sprite.transform);
				}
				else
				{
					IPooled obj = LockIconPool.GetObject();
					
					obj.transform.parent = inf.Sprite.transform;
					obj.transform.localPosition = Vector3.zero;

					obj.GetComponent<Rapid.Sprites.SpriteEdit>().Initialize();

					obj.SetActive(true);
				}
			}

			// The second pass puts locked games after all unlocked ones, so unlocked games fill
			// the first slots.
			foreach(GameInfo inf in Games)
			{
				if(!inf.Unlocked)
				{
					_sortedItems.Add(inf.Sprite.transform);
				}
			}

			for(int i = 0; i < _sortedItems.Count; i++)
			{
				Transform t = _sortedItems[i];
				// Nine slots to a page, so item 10 goes to page 1, slot 0; this needs at least
				// nine rack slots and enough pages for every game.
				int slot = i % 9;
				int page = i / 9;

				t.parent = Pages[page];
				t.SetLocalPosition(RackSlots[slot]);
			}
		}

		// bit of cheating
		private System.Collections.Generic.List<UnityEngine.Transform> _sortedItems = new System.Collections.Generic.List<UnityEngine.Transform>(16);

		/// <summary>
		/// Handles a click on a game, refusing it while the game is locked
		/// </summary>
		/// <param name="inf">Inf.</param>
		/// <param name="c">C.</param>
		/// <param name="pointer">Pointer.</param>
		private void OnClick(GameInfo inf, IGuiClickable c, WorldPointer pointer)
		{
			if(!inf.Unlocked)
			{
				PopupDialog.ShowPopup(LanguageDatabase.GetText("LockedGames"), 2, true);
				LockedSound.Play();

				return;
			}
			

			MovieApp.Instance.OnClick(c, pointer);
		}

		public void OnClick (IGuiClickable sender, WorldPointer pointer)
		{
			Control c = sender as Control;

			foreach(GameInfo inf in Games)
			{
				// Clicks are matched to a game by its menu item object; a click on anything else
				// is ignored.
				if(c.gameObject == inf.MenuItem)
				{
					OnClick(inf, sender, pointer);
					break;
				}
			}
		}

		public void OnSubmit (TextInput sender)
		{
		}

		public void OnSnap (ScrollList sender)
		{
		}
	}
}
