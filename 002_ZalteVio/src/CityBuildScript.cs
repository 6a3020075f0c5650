using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Root of the city builder. The city is a 30 by 20 grid in world units: SquareList holds for each
/// cell the building standing on it, a building of SizeX by SizeY cells filling all of them with its
/// position on its lowest cell. A building chosen in the menu (wantTobuild) follows the finger while
/// it is held and is placed on release when its cells are free, costing BuildingCost of Money; a
/// placed building can be dragged elsewhere (movingObject); a chosen car (DeployCar) is set on the
/// building tapped next. With pawn on, a drag pans the camera instead. Save keeps the city and
/// Money in PlayerPrefs.
/// </summary>
public class CityBuildScript : MonoBehaviour {

	[System.Serializable]
	public struct SquareID {
		public int Index;
	}

	public const int Width = 30;
	public const int Height = 20;

	public GameObject[] PrefabArray;
	public GameObject[] CarArray;
	public GameObject[,] SquareList = new GameObject[Width, Height];
	public List<GameObject> CarList = new List<GameObject>();

	public Camera MainCamera;
	public MenuScript Menu;
	public AudioClip ButtonSound;
	public AudioClip ClickSound;

	public Transform SidePanel;
	public Vector3 PanelOpenPosition;
	public Vector3 PanelClosedPosition;
	public bool PanelOpen;

	public int StartMoney = 1000;
	public int Money;

	public SquareID CurrentID;
	public float SizeX = 1;
	public float SizeY = 1;
	public int BuildingCost;
	public int CarID;

	public bool wantTobuild;
	public bool Building { get { return BuildObject != null; } }
	public bool DeployCar;
	public bool pawn;
	public GameObject movingObject;

	float WantedZoom;
	GameObject BuildObject;
	int MoveFromX;
	int MoveFromY;
	int MoveSizeX;
	int MoveSizeY;
	int GrabX;
	int GrabY;
	Vector3 LastMouse;

	void Start() {
		WantedZoom = MainCamera.orthographicSize;
		Money = PlayerPrefs.GetInt("CityMoney", StartMoney);
		Load();
		UpdateMoney();
	}

	void Update() {
		MainCamera.orthographicSize = Mathf.MoveTowards(MainCamera.orthographicSize, WantedZoom, Time.deltaTime * 20f);
		if (SidePanel) {
			SidePanel.localPosition = Vector3.Lerp(SidePanel.localPosition, PanelOpen ? PanelOpenPosition : PanelClosedPosition, Time.deltaTime * 8f);
		}

		Vector3 world = MainCamera.ScreenToWorldPoint(Input.mousePosition);
		int x = Mathf.RoundToInt(world.x);
		int y = Mathf.RoundToInt(world.y);

		if (Input.GetMouseButtonDown(0)) {
			PointerDown(x, y);
		}
		if (Input.GetMouseButton(0)) {
			PointerHeld(x, y);
		} else {
			PointerUp();
		}
		LastMouse = Input.mousePosition;
	}

	void PointerDown(int x, int y) {
		// Presses on the menu's buttons are theirs, not the city's.
		if (Menu && Physics.Raycast(Menu.GUICamera.ScreenPointToRay(Input.mousePosition))) {
			return;
		}
		GameObject square = Inside(x, y) ? SquareList[x, y] : null;
		if (DeployCar) {
			// A car needs a building to drive from; a tap beside the city calls the car off.
			if (square && Money >= BuildingCost) {
				Money -= BuildingCost;
				Vector3 pos = square.transform.position;
				SpawnCar(CarID, (int)pos.x, (int)pos.y);
				UpdateMoney();
				playClickSound();
			}
			DeployCar = false;
		} else if (!pawn && !wantTobuild && !Building && movingObject == null && square) {
			movingObject = square;
			MoveFromX = (int)square.transform.position.x;
			MoveFromY = (int)square.transform.position.y;
			MoveSizeX = Footprint(square, MoveFromX, MoveFromY, 1, 0);
			MoveSizeY = Footprint(square, MoveFromX, MoveFromY, 0, 1);
			GrabX = x - MoveFromX;
			GrabY = y - MoveFromY;
			Fill(MoveFromX, MoveFromY, MoveSizeX, MoveSizeY, null);
		}
	}

	void PointerHeld(int x, int y) {
		if (wantTobuild && !Building) {
			if (Money < BuildingCost) {
				wantTobuild = false;
				return;
			}
			BuildObject = Instantiate(PrefabArray[CurrentID.Index]) as GameObject;
			BuildObject.name = PrefabArray[CurrentID.Index].name;
			BuildObject.transform.parent = transform;
		}
		if (Building) {
			MoveTo(BuildObject, x - Mathf.RoundToInt((SizeX - 1) * 0.5f), y - Mathf.RoundToInt((SizeY - 1) * 0.5f));
		} else if (movingObject) {
			MoveTo(movingObject, x - GrabX, y - GrabY);
		} else if (pawn && !Input.GetMouseButtonDown(0)) {
			MainCamera.transform.position += MainCamera.ScreenToWorldPoint(LastMouse) - MainCamera.ScreenToWorldPoint(Input.mousePosition);
			MainCamera.transform.position = new Vector3(Mathf.Clamp(MainCamera.transform.position.x, 0, Width - 1), Mathf.Clamp(MainCamera.transform.position.y, 0, Height - 1), MainCamera.transform.position.z);
		}
	}

	void PointerUp() {
		if (Building) {
			Vector3 pos = BuildObject.transform.position;
			int sizeX = Mathf.RoundToInt(SizeX);
			int sizeY = Mathf.RoundToInt(SizeY);
			if (Free((int)pos.x, (int)pos.y, sizeX, sizeY)) {
				Place(BuildObject, (int)pos.x, (int)pos.y, sizeX, sizeY);
				Money -= BuildingCost;
				UpdateMoney();
				playClickSound();
			} else {
				Destroy(BuildObject);
			}
			BuildObject = null;
			wantTobuild = false;
		} else if (movingObject) {
			// A building that does not fit where it is dropped goes back to where it was lifted.
			Vector3 pos = movingObject.transform.position;
			if (Free((int)pos.x, (int)pos.y, MoveSizeX, MoveSizeY)) {
				Place(movingObject, (int)pos.x, (int)pos.y, MoveSizeX, MoveSizeY);
			} else {
				Place(movingObject, MoveFromX, MoveFromY, MoveSizeX, MoveSizeY);
			}
			movingObject = null;
		}
	}

	public void playClickSound() {
		PlayAudioClipParent3D(ClickSound, MainCamera.transform, 1f);
	}

	public void Zoom(float size) {
		WantedZoom = size;
	}

	public void PuschedSlider(bool open) {
		PanelOpen = open;
	}

	/// <summary>
	/// Dragging a slider handle moves the panel that way at once rather than easing it.
	/// </summary>
	public void dragedSlider(bool rigth) {
		PanelOpen = rigth;
		if (SidePanel) {
			SidePanel.localPosition = Vector3.MoveTowards(SidePanel.localPosition, rigth ? PanelOpenPosition : PanelClosedPosition, Time.deltaTime * 20f);
		}
	}

	/// <summary>
	/// Empties the board: every building and car goes and Money starts over.
	/// </summary>
	public void ClearAll() {
		for (int i = 0; i < Width; i++) {
			for (int j = 0; j < Height; j++) {
				if (SquareList[i, j]) {
					Destroy(SquareList[i, j]);
				}
				SquareList[i, j] = null;
			}
		}
		foreach (GameObject car in CarList) {
			Destroy(car);
		}
		CarList.Clear();
		Money = StartMoney;
		UpdateMoney();
		Save();
	}

	/// <summary>
	/// Buildings are saved as "prefab,x,y,sizeX,sizeY;" from their lowest cell, cars as
	/// "car,x,y;" from the cell they head for.
	/// </summary>
	public void Save() {
		System.Text.StringBuilder squares = new System.Text.StringBuilder();
		for (int i = 0; i < Width; i++) {
			for (int j = 0; j < Height; j++) {
				GameObject obj = SquareList[i, j];
				if (obj && (int)obj.transform.position.x == i && (int)obj.transform.position.y == j) {
					squares.Append(IndexOf(PrefabArray, obj.name) + "," + i + "," + j + "," + Footprint(obj, i, j, 1, 0) + "," + Footprint(obj, i, j, 0, 1) + ";");
				}
			}
		}
		System.Text.StringBuilder cars = new System.Text.StringBuilder();
		foreach (GameObject car in CarList) {
			CarAI ai = car.GetComponentInChildren<CarAI>();
			cars.Append(IndexOf(CarArray, car.name) + "," + ai.CurrentPositionX + "," + ai.CurrentPositionY + ";");
		}
		PlayerPrefs.SetString("CitySquares", squares.ToString());
		PlayerPrefs.SetString("CityCars", cars.ToString());
		PlayerPrefs.SetInt("CityMoney", Money);
		PlayerPrefs.Save();
	}

	void Load() {
		foreach (string entry in PlayerPrefs.GetString("CitySquares").Split(';')) {
			string[] v = entry.Split(',');
			if (v.Length == 5) {
				int index = int.Parse(v[0]);
				GameObject obj = Instantiate(PrefabArray[index]) as GameObject;
				obj.name = PrefabArray[index].name;
				obj.transform.parent = transform;
				Place(obj, int.Parse(v[1]), int.Parse(v[2]), int.Parse(v[3]), int.Parse(v[4]));
			}
		}
		foreach (string entry in PlayerPrefs.GetString("CityCars").Split(';')) {
			string[] v = entry.Split(',');
			if (v.Length == 3) {
				SpawnCar(int.Parse(v[0]), int.Parse(v[1]), int.Parse(v[2]));
			}
		}
	}

	/// <summary>
	/// The car prefab's root is what moves; its CarAI child starts on the given cell's building.
	/// </summary>
	void SpawnCar(int id, int x, int y) {
		GameObject car = Instantiate(CarArray[id]) as GameObject;
		car.name = CarArray[id].name;
		car.transform.position = SquareList[x, y].transform.position;
		CarAI ai = car.GetComponentInChildren<CarAI>();
		ai.BuildingScript = this;
		ai.CurrentPositionX = x;
		ai.CurrentPositionY = y;
		ai.WantedSpace = SquareList[x, y];
		ai.OldSpace = ai.WantedSpace;
		CarList.Add(car);
	}

	void UpdateMoney() {
		if (Menu && Menu.ScoreDisplayed) {
			Menu.ScoreDisplayed.text = Money.ToString();
		}
	}

	public AudioSource PlayAudioClipParent3D(AudioClip clip, Transform transform, float volume) {
		GameObject go = new GameObject("One shot audio2");
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		AudioSource source = go.AddComponent<AudioSource>();
		source.minDistance = 300;
		source.clip = clip;
		source.volume = volume;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.Play();
		Destroy(go, clip.length);
		return source;
	}

	int IndexOf(GameObject[] array, string name) {
		for (int i = 0; i < array.Length; i++) {
			if (array[i].name.Equals(name)) {
				return i;
			}
		}
		return -1;
	}

	int Footprint(GameObject obj, int x, int y, int dx, int dy) {
		int count = 0;
		while (Inside(x + dx * count, y + dy * count) && SquareList[x + dx * count, y + dy * count] == obj) {
			count++;
		}
		return count;
	}

	bool Inside(int x, int y) {
		return x >= 0 && y >= 0 && x < Width && y < Height;
	}

	bool Free(int x, int y, int sizeX, int sizeY) {
		for (int i = x; i < x + sizeX; i++) {
			for (int j = y; j < y + sizeY; j++) {
				if (!Inside(i, j) || SquareList[i, j]) {
					return false;
				}
			}
		}
		return true;
	}

	void MoveTo(GameObject obj, int x, int y) {
		obj.transform.position = new Vector3(x, y, obj.transform.position.z);
	}

	void Place(GameObject obj, int x, int y, int sizeX, int sizeY) {
		MoveTo(obj, x, y);
		Fill(x, y, sizeX, sizeY, obj);
	}

	void Fill(int x, int y, int sizeX, int sizeY, GameObject value) {
		for (int i = x; i < x + sizeX; i++) {
			for (int j = y; j < y + sizeY; j++) {
				SquareList[i, j] = value;
			}
		}
	}
}
