/*
 * Each frame, sets the Truck's TruckScript Dead flag when this object's collider bounds overlap
 * the truck's collider bounds.
 */
using UnityEngine;

public class ObsScript : MonoBehaviour
{
	public enum ObTypeEnum
	{
		DamageOb
	}

	public ObTypeEnum obType;

	public Vector2 Size = new Vector2(1f, 1f);

	public Transform Truck;

	private void Update()
	{
		if (base.transform.collider.bounds.Intersects(Truck.collider.bounds))
		{
			Truck.GetComponent<TruckScript>().Dead = true;
		}
	}
}
