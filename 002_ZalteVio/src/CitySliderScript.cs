using UnityEngine;

/// <summary>
/// Forwards presses and drags to CityBuildScript, with Rigth chosen in the Inspector as the
/// direction.
/// </summary>
public class CitySliderScript : MonoBehaviour {
	public GameObject GameObj;

	public bool Rigth;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnMouseDown() {

		GameObj.GetComponent<CityBuildScript>().PuschedSlider(Rigth);


	}

	void OnMouseDrag() {

		GameObj.GetComponent<CityBuildScript>().dragedSlider(Rigth);
		
	}
}
