/*
 * Moves a trailer segment along Dir each frame until the truck is Dead or has won, and marks the
 * truck Dead when a visible segment's bounds overlap it. Segments form a chain: each follows its
 * Parent cart, or ParentTruc when it has none. Switch copies the leader's direction and places the
 * segment behind it.
 */
using UnityEngine;

public class CartScript : MonoBehaviour
{
	public Sprite UD;

	public Sprite LR;

	public CartScript Parent;

	public TruckScript ParentTruc;

	private bool firstcheck = true;

	public Vector3 Dir;

	public float Speed;

	public Transform Truck;

	private void Start()
	{
	}

	private void Update()
	{
		if (!Truck.GetComponent<TruckScript>().Dead && !Truck.GetComponent<TruckScript>().Win)
		{
			base.transform.localPosition += Dir * Time.deltaTime * Speed;
		}
		if (base.renderer.enabled && base.transform.collider.bounds.Intersects(Truck.collider.bounds))
		{
			Truck.GetComponent<TruckScript>().Dead = true;
		}
	}

	/// <summary>
	/// Dir is read from Parent as it currently stands, so switching leaders first passes a new
	/// direction down the chain. The segment sits 75 units behind its leader, opposite Dir. Behind
	/// the truck, horizontal moves also drop it 17 units, e.g. Dir (1,0) puts it at (-75,-17) from
	/// the truck.
	/// </summary>
	public void Switch()
	{
		if (Parent != null)
		{
			Dir = Parent.Dir;
		}
		else
		{
			Dir = ParentTruc.Direction;
		}
		if (Parent != null)
		{
			if (Dir.x == 0f)
			{
				if (Dir.y == 1f)
				{
					base.transform.localPosition = new Vector3(0f, -75f) + Parent.transform.localPosition;
				}
				else
				{
					base.transform.localPosition = new Vector3(0f, 75f) + Parent.transform.localPosition;
				}
			}
			else if (Dir.x == 1f)
			{
				base.transform.localPosition = new Vector3(-75f, 0f) + Parent.transform.localPosition;
			}
			else
			{
				base.transform.localPosition = new Vector3(75f, 0f) + Parent.transform.localPosition;
			}
		}
		else if (Dir.x == 0f)
		{
			if (Dir.y == 1f)
			{
				base.transform.localPosition = new Vector3(0f, -75f) + ParentTruc.transform.localPosition;
			}
			else
			{
				base.transform.localPosition = new Vector3(0f, 75f) + ParentTruc.transform.localPosition;
			}
		}
		else if (Dir.x == 1f)
		{
			base.transform.localPosition = new Vector3(-75f, -17f) + ParentTruc.transform.localPosition;
		}
		else
		{
			base.transform.localPosition = new Vector3(75f, -17f) + ParentTruc.transform.localPosition;
		}
	}

	/// <summary>
	/// The renderer is left as it is on the first call and enabled on later ones. The sprite is UD
	/// when Dir.y is 1 or -1 and LR otherwise, whether or not Parent is set.
	/// </summary>
	public void SpriteCheck()
	{
		if (!firstcheck && base.renderer != null && !base.renderer.enabled)
		{
			base.renderer.enabled = true;
		}
		if (Parent != null)
		{
			if (Dir.y == 1f || Dir.y == -1f)
			{
				GetComponent<SpriteRenderer>().sprite = UD;
			}
			else
			{
				GetComponent<SpriteRenderer>().sprite = LR;
			}
		}
		else if (Dir.y == 1f || Dir.y == -1f)
		{
			GetComponent<SpriteRenderer>().sprite = UD;
		}
		else
		{
			GetComponent<SpriteRenderer>().sprite = LR;
		}
		firstcheck = false;
	}
}
