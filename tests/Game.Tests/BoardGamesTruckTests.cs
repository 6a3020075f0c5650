/*
 * Tests the truck levels with the camera at one pixel per world unit, centred on the origin. Every
 * test starts from a 30-unit truck box at the origin moving at 100 units a second. Box builds
 * collider objects. Button and Click press the turn buttons through the mouse. Cart chains carts
 * behind the truck and registers them in its Carts list. The tests check death on an obstacle,
 * quarter turns, carts turning at the point where the truck turned, collision with a shown cart,
 * and winning at the goal.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Gaming8's truck levels: TruckScript steered by TruckButton, CartScript carts, ObsScript obstacles.
	[Collection("Engine")]
	public class BoardGamesTruckTests : BoardGameScene
	{
		TruckScript _truck;

		public BoardGamesTruckTests()
		{
			// Orthographic size 384 on 1024x768: one pixel a world unit, centred on the origin.
			Cam.orthographicSize = 384;
			_truck = Box("Truck", 0, 0, 30).AddComponent<TruckScript>();
			// At 100 units a second, half a second moves the truck 50 units, as the turn test
			// checks.
			_truck.Speed = 100;
			_truck.gameObject.AddComponent<SpriteRenderer>();
			_truck.UD = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
			_truck.LR = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
		}

		static GameObject Box(string name, float x, float y, float size)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<BoxCollider>().size = new Vector3(size, size, 10);
			go.transform.position = new Vector3(x, y, 0);
			return go;
		}

		TruckButton Button(bool left, float x, float y)
		{
			TruckButton button = Box(left ? "Left" : "Right", x, y, 80).AddComponent<TruckButton>();
			button.TScript = _truck;
			button.Left = left;
			return button;
		}

		void Click(float x, float y)
		{
			// The origin maps to the centre of a 1024 x 768 screen, so world (x, y) is screen (512
			// + x, 384 + y). The release is set without a step, so the next step sees it.
			Input.SetMousePosition(new Vector3(512 + x, 384 + y, 0));
			Input.SetMouseButton(0, true);
			Engine.Step(0.05f);
			Input.SetMouseButton(0, false);
		}

		CartScript Cart(CartScript parent)
		{
			CartScript cart = Box("Cart", 0, -500, 30).AddComponent<CartScript>();
			cart.gameObject.AddComponent<SpriteRenderer>();
			cart.Parent = parent;
			cart.ParentTruc = _truck;
			cart.Truck = _truck.transform;
			cart.Speed = 100;
			cart.UD = _truck.UD;
			cart.LR = _truck.LR;
			_truck.Carts.Add(cart);
			return cart;
		}

		[Fact]
		public void Truck_DiesOnAnObstacleAndStops()
		{
			// The truck's top edge (15) moving up meets the rock's bottom edge (150 − 25 = 125)
			// after 110 units, or 1.1 s. It is alive after 21 frames (105 units) and dead by 1.2
			// s.
			ObsScript rock = Box("Rock", 0, 150, 50).AddComponent<ObsScript>();
			rock.Truck = _truck.transform;

			Run(1.05f);
			Assert.False(_truck.Dead);
			Run(0.15f);
			Assert.True(_truck.Dead);

			float y = _truck.transform.position.y;
			Run(0.5f);
			// Once dead, the truck no longer moves.
			Assert.Equal(y, _truck.transform.position.y);
		}

		[Theory]
		[InlineData(true, -1f, 0f)]
		[InlineData(false, 1f, 0f)]
		public void Truck_AButtonPressTurnsItAQuarterThatWay(bool left, float x, float y)
		{
			Button(true, -200, -300);
			Button(false, 200, -300);
			Engine.Step(0.05f);

			Click(left ? -200 : 200, -300);

			// Left gives (-1, 0) and right (1, 0); 0.5 s later the truck has moved 50 units that
			// way, within 1 unit.
			Assert.Equal(new Vector3(x, y, 0), _truck.Direction);
			Assert.Same(_truck.LR, _truck.GetComponent<SpriteRenderer>().sprite);
			Vector3 at = _truck.transform.position;
			Run(0.5f);
			Assert.True((_truck.transform.position - at - new Vector3(x, y, 0) * 50).magnitude < 1f);
		}

		[Fact]
		public void Truck_ACartTakesTheTurnWhenItReachesTheTurningPoint()
		{
			CartScript first = Cart(null);
			CartScript second = Cart(first);
			Engine.Step(0.05f);
			Assert.Equal(new Vector3(0, -75 + 5, 0), first.transform.localPosition);
			Assert.Equal(new Vector3(0, -150 + 5, 0), second.transform.localPosition);

			_truck.Turn(false);
			// At 100 units a second, the first cart, 75 units behind, reaches the turning point
			// between 0.7 s and 0.8 s.
			Run(0.7f);
			Assert.Equal(Vector3.up, first.Dir);

			Run(0.1f);
			Assert.Equal(Vector3.right, first.Dir);
			Assert.Same(_truck.LR, first.GetComponent<SpriteRenderer>().sprite);
			Assert.True((first.transform.position - (_truck.transform.position + new Vector3(-75, -17, 0))).magnitude < 6f);
			Assert.Equal(Vector3.up, second.Dir);

			// The second cart trails the first by another 75 units, so it turns about 0.75 s
			// later.
			Run(0.75f);
			Assert.Equal(Vector3.right, second.Dir);
			Assert.False(_truck.Dead);
		}

		[Theory]
		[InlineData(true, true)]
		[InlineData(false, false)]
		public void Truck_OnlyAShownCartKillsTheTruckItTouches(bool shown, bool dead)
		{
			// A stopped truck: the 40-unit cart box at y = 30 overlaps the 30-unit truck, since 15
			// + 20 = 35 exceeds 30.
			_truck.Speed = 0;
			CartScript cart = Box("Cart", 0, 30, 40).AddComponent<CartScript>();
			cart.gameObject.AddComponent<SpriteRenderer>().enabled = shown;
			cart.Truck = _truck.transform;

			Engine.Step(0.05f);

			Assert.Equal(dead, _truck.Dead);
		}

		[Fact]
		public void Truck_ReachingTheGoalWins()
		{
			_truck.Goal = Box("Goal", 0, 100, 30).transform;
			ObsScript rock = Box("Rock", 0, 250, 50).AddComponent<ObsScript>();
			rock.Truck = _truck.transform;

			// The goal 100 up is reached within 1 s, before the rock at 250.
			Run(1f);

			Assert.True(_truck.Win);
			Run(2f);
			// Two more seconds would carry a still-moving truck into the rock; after a win it
			// stays alive.
			Assert.False(_truck.Dead);
		}
	}
}
