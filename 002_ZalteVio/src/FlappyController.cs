using UnityEngine;
using PRIDALIN;

/// <summary>
/// Scrolls this object sideways at a constant rate, independent of frame rate.
/// </summary>
public class FlappyController : MonoBehaviour 
{
	
	public int speed = 100;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Moves along local x; speed 100 gives 100 units per second.
		transform.Translate(Vector3.right * Time.deltaTime * speed);
	}
}
