using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The truck of a Gaming8 level: it drives along Direction, turns a quarter left or right when one
/// of its TruckButtons is pressed, and pulls Carts behind it. Each cart takes the new direction
/// when it reaches the turning point, 75 units per cart behind the truck. Reaching Goal wins;
/// obstacles and the truck's own carts set Dead.
/// </summary>
public class TruckScript : MonoBehaviour
{
	public bool Dead = false;
	public bool Win = false;
	public Vector3 Direction = new Vector3(0f, 1f, 0f);
	public float Speed = 100f;

	public Sprite UD;
	public Sprite LR;

	public Transform Goal;
	public List<CartScript> Carts = new List<CartScript>();

	List<TruckButton> Buttons = new List<TruckButton>();
	List<float> TurnDistance = new List<float>();
	List<int> TurnCart = new List<int>();

	void Start()
	{
		foreach (TruckButton button in FindObjectsOfType<TruckButton>())
		{
			if (button.TScript == this)
			{
				Buttons.Add(button);
			}
		}
		SpriteCheck();
		for (int i = 0; i < Carts.Count; i++)
		{
			Carts[i].Switch();
			Carts[i].SpriteCheck();
		}
	}

	void Update()
	{
		if (Dead || Win)
		{
			return;
		}
		for (int i = 0; i < Buttons.Count; i++)
		{
			if (Buttons[i].CheckPressed())
			{
				Turn(Buttons[i].Left);
				break;
			}
		}
		float step = Speed * Time.deltaTime;
		transform.localPosition += Direction * step;

		// Each turn is handed down the carts one by one as the distance driven since it reaches
		// their spacing.
		for (int i = TurnDistance.Count - 1; i >= 0; i--)
		{
			TurnDistance[i] += step;
			if (TurnDistance[i] >= 75f * (TurnCart[i] + 1))
			{
				Carts[TurnCart[i]].Switch();
				Carts[TurnCart[i]].SpriteCheck();
				TurnCart[i]++;
				if (TurnCart[i] >= Carts.Count)
				{
					TurnDistance.RemoveAt(i);
					TurnCart.RemoveAt(i);
				}
			}
		}

		if (Goal && Goal.collider.bounds.Intersects(collider.bounds))
		{
			Win = true;
		}
	}

	public void Turn(bool left)
	{
		if (left)
		{
			Direction = new Vector3(-Direction.y, Direction.x, 0f);
		}
		else
		{
			Direction = new Vector3(Direction.y, -Direction.x, 0f);
		}
		SpriteCheck();
		if (Carts.Count > 0)
		{
			TurnDistance.Add(0f);
			TurnCart.Add(0);
		}
	}

	void SpriteCheck()
	{
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		if (spriteRenderer)
		{
			spriteRenderer.sprite = Direction.x == 0f ? UD : LR;
		}
	}
}
