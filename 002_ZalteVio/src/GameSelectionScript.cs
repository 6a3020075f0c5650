using System.Collections.Generic;
using UnityEngine;
using Rapid.Unity;

namespace ZalteVio.Movies
{
	/// <summary>
	/// Level-select panel of the level games. The game reparents it under itself and calls Init with
	/// its number (0 LabGame, 1 Gaming1378, 2 Gaming8, 3 Gaming2, 4 TDGame). Levels past the progress
	/// saved under GameLevelText are locked; clicking an open level's button hides the panel and
	/// starts that level in the game.
	/// </summary>
	public class GameSelectionScript : MonoExtended
	{
		public GameObject GameRef;
		public string GameLevelText;
		public List<GameObject> LevelList = new List<GameObject>();
		public List<GameObject> LockList = new List<GameObject>();
		public Camera MainCam;
		public GameObject BackButton;
		public GameObject MenuBackButton;

		int _game;
		int _openLevels = 1;

		public void Init(int game)
		{
			_game = game;
			UpdateLock();
		}

		public void UpdateLock()
		{
			UpdateLevel(PlayerPrefs.GetInt(GameLevelText));
		}

		/// <summary>
		/// Gaming1378 saves how many levels are cleared, the other games the highest open level.
		/// </summary>
		public void UpdateLevel(int levelsCleared)
		{
			_openLevels = _game == 1 ? levelsCleared + 1 : levelsCleared;
			for (int i = 0; i < LockList.Count; i++)
			{
				LockList[i].SetActive(i >= _openLevels);
			}
		}

		void Update()
		{
			if (!Input.GetMouseButtonDown(0) || !MainCam)
			{
				return;
			}
			Ray ray = MainCam.ScreenPointToRay(Input.mousePosition);
			for (int i = 0; i < LevelList.Count && i < _openLevels; i++)
			{
				if (LevelList[i].collider && LevelList[i].collider.bounds.IntersectRay(ray))
				{
					StartLevel(i);
					return;
				}
			}
		}

		void StartLevel(int index)
		{
			gameObject.SetActive(false);
			Transform game = transform.parent;
			switch (_game)
			{
			case 0:
				LabGame lab = game.GetComponent<LabGame>();
				lab.Level = lab.VisualLevel = index + 1;
				lab.OnFadeIn();
				break;
			case 1:
				Gaming1378 rail = game.GetComponent<Gaming1378>();
				rail.GameTranform.SetActive(true);
				rail.ResetGame();
				rail._level = index;
				rail.SetGridSize();
				break;
			case 2:
				Gaming8 truck = game.GetComponent<Gaming8>();
				truck.Level = index + 1;
				truck.OnFadeIn();
				break;
			case 3:
				Gaming2 heli = game.GetComponent<Gaming2>();
				heli.Level = heli.VisualLevel = index + 1;
				heli.OnFadeIn();
				break;
			case 4:
				TDGame chase = game.GetComponent<TDGame>();
				chase.Level = chase.VisualLevel = index + 1;
				chase.OnFadeIn();
				break;
			}
		}

		/// <summary>
		/// The back button inside a running maze level: the level is dropped and the panel returns.
		/// </summary>
		public void BackLab()
		{
			SetInactiveButonCamera();
			MainCam.tag = "MainCamera";
			MenuBackButton.SetActive(true);
			Destroy(GameRef);
			GameRef = null;
			gameObject.SetActive(true);
			UpdateLock();
		}

		/// <summary>
		/// A maze level seen through its own camera gets the level's back button in place of the
		/// menu's.
		/// </summary>
		public void UpdateButonCamera()
		{
			BackButton.SetActive(true);
			MenuBackButton.SetActive(false);
		}

		public void SetInactiveButonCamera()
		{
			BackButton.SetActive(false);
		}
	}
}
