/*
 * Builds a CityBuildScript city with a camera, a road prefab, a house prefab and one car template,
 * then drives it with mouse presses converted from grid cells to screen pixels. NewButton makes a
 * CityButton tied to the city; ActiveBuild or ActiveCar arms it, and the next press and release on
 * a cell places a building or a car there. A building wider than one cell appears under every cell
 * it covers in SquareList, which the tests read together with Money and the mode flags. Each press
 * and each release is followed by its own Engine.Step.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// City builder: CityBuildScript with CityButton, CarAI and CitySliderScript on the stand-in.
	[Collection("Engine")]
	public class BoardGamesCityTests : BoardGameScene
	{
		CityBuildScript _city;
		Camera _camera;

		// Orthographic size 5 on 1024x768: 76.8 pixels a world unit around the camera.
		Vector3 Screen(float x, float y)
		{
			Vector3 c = _camera.transform.position;
			return new Vector3(512 + (x - c.x) * 76.8f, 384 + (y - c.y) * 76.8f, 0);
		}

		void NewCity(int money)
		{
			_camera = Cam;
			// Puts cell (5, 5) at the screen centre.
			_camera.transform.position = new Vector3(5, 5, -10);
			_city = new GameObject("City").AddComponent<CityBuildScript>();
			_city.MainCamera = _camera;
			_city.StartMoney = money;
			// 4410 samples at 44100 Hz on one channel: a clip a tenth of a second long.
			_city.ClickSound = AudioClip.Create("click", 4410, 1, 44100, false);
			_city.ButtonSound = _city.ClickSound;
			// Prefab index 0 is the road and 1 is the house; SquareID.Index in NewButton chooses
			// between them by this position.
			_city.PrefabArray = new GameObject[] { new GameObject("Road"), new GameObject("House") };
			GameObject car = new GameObject("Car");
			GameObject body = new GameObject("Body");
			body.transform.parent = car.transform;
			body.AddComponent<MeshRenderer>();
			// The CarAI sits on a child of the car template and is given the city.
			body.AddComponent<CarAI>().BuildingScript = _city;
			_city.CarArray = new GameObject[] { car };
			// The city gets one step before any button is made.
			Engine.Step();
		}

		CityButton NewButton(int prefab, int cost, float sizeX, float sizeY)
		{
			CityButton button = new GameObject("Button").AddComponent<CityButton>();
			GameObject menu = new GameObject("Menu");
			menu.SetActive(false);
			menu.AddComponent<MenuScript>();
			button.MenuObject = menu;
			button.CityObject = _city.gameObject;
			button.ButtonID = new CityBuildScript.SquareID { Index = prefab };
			button.Cost = cost;
			button.SizeX = sizeX;
			button.SizeY = sizeY;
			return button;
		}

		void Press(float x, float y)
		{
			Input.SetMousePosition(Screen(x, y));
			Input.SetMouseButton(0, true);
			Engine.Step();
		}

		void Release()
		{
			Input.SetMouseButton(0, false);
			Engine.Step();
		}

		/// <summary>
		/// Arms a fresh build button, then presses and releases on cell (x, y).
		/// </summary>
		void Build(int prefab, int cost, float sizeX, float sizeY, float x, float y)
		{
			NewButton(prefab, cost, sizeX, sizeY).ActiveBuild();
			Press(x, y);
			Release();
		}

		[Fact]
		public void City_PlacesAChosenBuildingAndChargesItsCost()
		{
			NewCity(100);
			NewButton(1, 30, 2, 1).ActiveBuild();

			Press(3, 4);
			Release();

			GameObject house = _city.SquareList[3, 4];
			Assert.NotNull(house);
			Assert.Equal("House", house.name);
			// A 2 × 1 house at (3, 4) covers (3, 4) and (4, 4) but not (5, 4), and costs 100 − 30
			// = 70.
			Assert.Same(house, _city.SquareList[4, 4]);
			Assert.Null(_city.SquareList[5, 4]);
			Assert.Equal(new Vector3(3, 4, 0), house.transform.position);
			Assert.Equal(70, _city.Money);
			Assert.False(_city.wantTobuild);
			Assert.False(_city.Building);
		}

		[Fact]
		public void City_BuildingOnAnOccupiedOrOffGridCellIsDroppedUncharged()
		{
			NewCity(100);
			Build(1, 30, 1, 1, 3, 4);
			GameObject first = _city.SquareList[3, 4];

			// This 2 × 2 road overlaps the house at (3, 4), and the next road starts at column −1,
			// off the grid. Neither is placed or charged.
			Build(0, 10, 2, 2, 3, 4);
			Build(0, 10, 1, 1, -1, 4);
			Engine.Step();

			Assert.Same(first, _city.SquareList[3, 4]);
			Assert.Null(_city.SquareList[4, 4]);
			Assert.Equal(70, _city.Money);
			// Only the house became a child of the city.
			Assert.Equal(1, _city.transform.childCount);
		}

		[Fact]
		public void City_ABuildingCostingMoreThanTheMoneyLeftIsNotStarted()
		{
			// 20 money against a cost of 30.
			NewCity(20);
			NewButton(1, 30, 1, 1).ActiveBuild();

			Press(3, 4);
			Release();

			Assert.Null(_city.SquareList[3, 4]);
			Assert.False(_city.wantTobuild);
			Assert.Equal(20, _city.Money);
		}

		[Theory]
		[InlineData(6, 4, 6)]  // dropped on free cells: moved
		[InlineData(1, 4, 3)]  // dropped onto the road: back where it was
		public void City_DraggingABuildingMovesItOnlyOntoFreeCells(float dropX, float dropY, int expectedX)
		{
			NewCity(100);
			Build(0, 0, 1, 1, 1, 4);
			Build(1, 0, 2, 1, 3, 4);
			GameObject house = _city.SquareList[3, 4];

			// The press grabs (4, 4), the house's right cell. The mouse then moves to dropX + 1,
			// and the house's left cell is expected at dropX: 6 for a free drop. A drop at 1 would
			// overlap the road, so the house is expected back at 3.
			Press(4, 4);
			Input.SetMousePosition(Screen(dropX + 1, dropY));
			Engine.Step();
			Release();

			Assert.Same(house, _city.SquareList[expectedX, 4]);
			Assert.Same(house, _city.SquareList[expectedX + 1, 4]);
			Assert.Equal(expectedX, (int)house.transform.position.x);
			// Cell (3, 4) still holds the house only when the move was refused.
			Assert.Equal(expectedX == 3, _city.SquareList[3, 4] == house);
			Assert.Null(_city.movingObject);
		}

		[Fact]
		public void City_ADeployedCarDrivesOntoTheNextRoadSquare()
		{
			NewCity(100);
			Build(0, 0, 1, 1, 2, 2);
			Build(0, 0, 1, 1, 3, 2);
			// Two roads at (2, 2) and (3, 2); placing the car costs 25.
			CityButton carButton = NewButton(0, 25, 1, 1);
			carButton.CarID = 0;
			carButton.ActiveCar();

			Press(2, 2);
			Release();

			Assert.Equal(75, _city.Money);
			Assert.False(_city.DeployCar);
			CarAI car = _city.CarList[0].GetComponentInChildren<CarAI>();
			Transform body = _city.CarList[0].transform;
			// After three frames of 1/30 s, the car is expected to have taken square 3 as its next
			// square, to sit between x 2.01 and 2.5 and to face 270 degrees.
			for (int i = 0; i < 3; i++) Engine.Step(1f / 30f);
			Assert.Equal(3, car.CurrentPositionX);
			Assert.InRange(body.position.x, 2.01f, 2.5f);
			Assert.Equal(270f, body.localEulerAngles.z, 2);

			// The road ends there: turning back is the last choice left.
			for (int i = 0; i < 40; i++) Engine.Step(1f / 30f);
			// After 40 more frames it heads back to square 2 and faces 90 degrees.
			Assert.Equal(2, car.CurrentPositionX);
			Assert.Equal(90f, body.localEulerAngles.z, 2);
		}

		[Fact]
		public void City_SaveKeepsBuildingsCarsAndMoneyForTheNextStart_ClearAllEmptiesIt()
		{
			NewCity(100);
			// A 2 × 2 house for 30 and a car for 20 leave 100 − 50 = 50, and the restart expects
			// that 50.
			Build(1, 30, 2, 2, 5, 5);
			CityButton carButton = NewButton(0, 20, 1, 1);
			carButton.ActiveCar();
			Press(5, 5);
			Release();
			_city.Save();

			// Engine.Reset clears the scene, so a new camera and city are made. NewCity passes
			// 100, yet the saved 50 is expected to win.
			Engine.Reset();
			Cam = NewCamera();
			NewCity(100);

			GameObject house = _city.SquareList[5, 5];
			Assert.Equal("House", house.name);
			Assert.Same(house, _city.SquareList[6, 6]);
			Assert.Equal(50, _city.Money);
			Assert.Single(_city.CarList);
			Assert.Equal(5, _city.CarList[0].GetComponentInChildren<CarAI>().CurrentPositionX);

			// ClearAll is expected to return Money to StartMoney (100) and to leave CitySquares
			// empty.
			_city.ClearAll();
			Engine.Step();
			Assert.Null(_city.SquareList[5, 5]);
			Assert.Empty(_city.CarList);
			Assert.Equal(100, _city.Money);
			Assert.Equal("", PlayerPrefs.GetString("CitySquares"));
		}

		[Fact]
		public void City_ZoomButtonAlternatesBetweenNearAndFar()
		{
			NewCity(100);
			CityButton zoom = NewButton(0, 0, 1, 1);
			zoom.gameObject.AddComponent<SpriteRenderer>();
			zoom.ZoomIn = true;

			// ZoomIn stays true on the button, yet the assertions expect the presses to alternate:
			// size 4 after the first press and 3 s of steps, size 11 after the second.
			zoom.OnMouseDown();
			for (int i = 0; i < 30; i++) Engine.Step(0.1f);
			Assert.Equal(4f, _camera.orthographicSize);

			zoom.OnMouseDown();
			for (int i = 0; i < 30; i++) Engine.Step(0.1f);
			Assert.Equal(11f, _camera.orthographicSize);
		}

		[Fact]
		public void City_WithPawnOnADragPansTheCameraInsteadOfLiftingABuilding()
		{
			NewCity(100);
			Build(1, 0, 1, 1, 5, 5);
			// With pawn set, a drag from (5, 5) to (3, 5), two cells left, is expected to move the
			// camera two units right, from x 5 to 7, and leave the house in place.
			_city.pawn = true;

			Press(5, 5);
			Input.SetMousePosition(Screen(3, 5));
			Engine.Step();
			Release();

			Assert.NotNull(_city.SquareList[5, 5]);
			Assert.Null(_city.movingObject);
			// Screen(3, 5) was computed while the camera was still at x 5.
			Assert.Equal(7f, _camera.transform.position.x, 3);
		}

		[Fact]
		public void City_TheSliderButtonOpensAndClosesTheSidePanelInTurn()
		{
			NewCity(100);
			_city.SidePanel = new GameObject("Panel").transform;
			_city.PanelOpenPosition = new Vector3(10, 0, 0);
			_city.PanelClosedPosition = new Vector3(14, 0, 0);
			// The panel starts closed at x 14. Each slide gets 40 steps of 0.05 s, 2 s in all, and
			// must end within 0.1 of its target.
			_city.SidePanel.localPosition = _city.PanelClosedPosition;
			CityButton slider = NewButton(0, 0, 1, 1);
			slider.Slider = true;

			slider.OnMouseDown();
			for (int i = 0; i < 40; i++) Engine.Step(0.05f);
			Assert.True((_city.SidePanel.localPosition - _city.PanelOpenPosition).magnitude < 0.1f);

			slider.OnMouseDown();
			for (int i = 0; i < 40; i++) Engine.Step(0.05f);
			Assert.True((_city.SidePanel.localPosition - _city.PanelClosedPosition).magnitude < 0.1f);
		}
	}
}
