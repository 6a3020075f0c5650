/*
 * Reports whether this button's collider was pressed this frame, by a touch that just began or a
 * left mouse press. The press point is mapped from screen to world space, and its z is replaced
 * with the button's own z before the bounds test.
 */
using UnityEngine;

public class TruckButton : MonoBehaviour
{
	public TruckScript TScript;

	public bool Left;

	public bool CheckPressed()
	{
		for (int i = 0; i < Input.touches.Length; i++)
		{
			if (Input.touches[i].phase != TouchPhase.Began)
			{
				continue;
			}
			Vector3 vector = Camera.main.ScreenToWorldPoint(Input.touches[i].position);
			if (collider.bounds.Contains(new Vector3(vector.x, vector.y, base.transform.position.z)))
			{
				return true;
			}
		}
		if (Input.GetMouseButtonDown(0))
		{
			Vector3 vector2 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if (collider.bounds.Contains(new Vector3(vector2.x, vector2.y, base.transform.position.z)))
			{
				return true;
			}
		}
		return false;
	}
}
