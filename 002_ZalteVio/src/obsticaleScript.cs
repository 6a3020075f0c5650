using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One falling row of the top-down chase: TopDownGame scrolls it down and, each time GameTimmer
/// passes the next TimmerList entry, calls DOMovment to drop it in again from the top. Its children
/// are the pickups or hazards; a child the car touches is used up and hidden.
/// </summary>
public class obsticaleScript : MonoBehaviour
{
	public enum ObEnumType
	{
		Goal,
		Life,
		Point,
		BigPoint,
		Bomb,
		BombDetonator,
		RealOb,
		SpeedBoost,
		SlowDown
	}

	public ObEnumType CurrentType;
	public int ID = 0;
	public List<float> TimmerList = new List<float>();
	public float StartHeigth = 897;

	public void DOMovment()
	{
		transform.localPosition = new Vector3(transform.localPosition.x, StartHeigth, transform.localPosition.z);
		SetChildrenActive(true);
	}

	/// <summary>
	/// True when the point lies inside a visible child's bounds (x and y only); that child is hidden
	/// so one pass counts once. Without children the row itself is tested.
	/// </summary>
	public bool CheckCollision(Vector3 position)
	{
		if (transform.childCount == 0)
		{
			if (renderer && renderer.enabled && Hit(renderer.bounds, position))
			{
				renderer.enabled = false;
				return true;
			}
			return false;
		}
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child.gameObject.activeSelf && child.renderer && Hit(child.renderer.bounds, position))
			{
				child.gameObject.SetActive(false);
				return true;
			}
		}
		return false;
	}

	bool Hit(Bounds bounds, Vector3 position)
	{
		return bounds.Contains(new Vector3(position.x, position.y, bounds.center.z));
	}

	/// <summary>
	/// Back to the start of the round: the timer list restarts and every child shows again.
	/// </summary>
	public void ResetChildren()
	{
		ID = 0;
		SetChildrenActive(true);
	}

	public void DisableChildren()
	{
		SetChildrenActive(false);
	}

	void SetChildrenActive(bool active)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(active);
		}
	}
}
