/*
 * Handles a slider handle. A touch that begins on it sets Check, and once that touch ends, or no
 * touch remains, Update calls PuschedSlider(true) one time. While Drag is set, the handle follows
 * the touch's horizontal motion and is held inside a range measured from the right screen edge.
 */
using UnityEngine;

public class SliderScrip : MonoBehaviour {
	
	public Camera GUICamera;
	
	public GameObject MenuObject;
	public GameObject CityObject;
	
	public float Timmer;
	
	public bool Check;
	
	public bool Drag;
	
	public bool Clicked;
	
	public bool rigth;
	
	private Vector3 CurrentPosition;
	private Vector3 LastPosition;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
		// World x of the right screen edge, the reference for both drag limits.
		float xScreen = GUICamera.ScreenToWorldPoint(new Vector3( Screen.width * 1f,Screen.height* 0.5f,502.1f)).x;
		
		if (Check) {
			
			if (Input.touches.Length > 0) {
				// The press counts as a click only when the finger lifts; if touches stop being
				// reported, it counts as well.
				if (Input.touches[0].phase == TouchPhase.Ended) {
					Timmer = 0;
					Check = false;
					Clicked = true;
				}	
			}else {
				Clicked = true;
				Check = false;
				Timmer = 0;
			}
		}
		
		if (Drag) {
			
			if (Input.touches.Length > 0) {
				
				
				Vector3 tempValue = GUICamera.ScreenToWorldPoint(Input.touches[0].position + Input.touches[0].deltaPosition) - GUICamera.ScreenToWorldPoint(Input.touches[0].position);
				
				tempValue = new Vector3(tempValue.x,0,0);
				
				// Keeps the handle between the right edge minus its own collider width and the
				// right edge minus its first child's width, then adds the touch movement.
				if (xScreen - transform.collider.bounds.size.x * 1f  < transform.position.x) {
					transform.position = new Vector3(xScreen - transform.collider.bounds.size.x * 1f,transform.position.y,transform.position.z);
				} else if (xScreen - transform.GetChild(0).collider.bounds.size.x  > transform.position.x){
					transform.position = new Vector3(xScreen - transform.GetChild(0).collider.bounds.size.x  ,transform.position.y,transform.position.z);
				}
				
				transform.position = transform.position + tempValue;
				
			}else {
				Drag = false;
			}
			
		}
		
		if (Clicked) {
			CityObject.GetComponent<CityBuildScript>().PuschedSlider(true);
			
			Clicked = false;
		}
		
	}
	
	public void OnMouseDown() {
		// Ignores new presses while a click or drag is still running, so one tap gives one
		// PuschedSlider call.
		if (!Check && !Drag && !Clicked) {
			if (Input.touches.Length > 0) {
				if (Input.touches[0].phase == TouchPhase.Began) {
					Check = true;
				}
			}
			CityObject.GetComponent<CityBuildScript>().playClickSound();
		}
	}
}
