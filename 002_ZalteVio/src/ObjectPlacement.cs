/*
 * A Unity component with an empty constructor and no other members.
 */
using UnityEngine;

public class ObjectPlacement : MonoBehaviour {

	public ObjectPlacement()
	{
		
		
		
	}
}
