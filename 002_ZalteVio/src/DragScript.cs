/*
 * Turns touch drags on the menu into either a carousel spin or a build choice. A SlideBar instance
 * forwards drags to MenuScript.CheckMove. Other instances sort the touch's horizontal and vertical
 * change per frame: a quick vertical swipe, or a hold with little horizontal motion, picks the
 * item under the finger from the six visible carousel slots and calls its ActiveBuild.
 * StationaryTimmer builds up during drags, and Update resets it 0.5 s after the last one.
 */
using UnityEngine;

public class DragScript : MonoBehaviour {
	
	public GameObject MenuObject;
	public GameObject CityObject;
	public float StationaryTimmer;
	public Camera GUICamera;

	/// <summary>
	/// Reset to 0.5 on each drag frame; StationaryTimmer is cleared only after it runs out, so
	/// brief gaps between drag frames keep the hold time.
	/// </summary>
	public float ClearTimmer;
	
	public bool SlideBar;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (ClearTimmer > 0) {
			ClearTimmer -= Time.deltaTime;
		} else {
			StationaryTimmer = 0;
		}
		
		
	}
	
	public void OnMouseDown() {
		
	}
	
	void OnMouseDrag () {
		ClearTimmer = 0.5f;
		// Keeps MenuScript's SaveTimmer above zero while the finger moves, which delays clearing
		// its SaveBool.
		MenuObject.GetComponent<MenuScript>().SaveTimmer = 0.08f;
		if (SlideBar) {
			MenuObject.GetComponent<MenuScript>().CheckMove();
		}else {
			
			if (Input.touches.Length > 0) {
				
				// Horizontal change under 0.8 pixels adds frame time until the hold passes 0.05 s;
				// at 60 fps that takes about four frames.
				if (Input.touches[0].deltaPosition.x > -0.8f && Input.touches[0].deltaPosition.x < 0.8f && StationaryTimmer < 0.05f) {
					StationaryTimmer += Time.deltaTime;
					
					
				}else if (Input.touches[0].deltaPosition.x <= 2.5f && Input.touches[0].deltaPosition.x >= -2.5f){
					
					// Horizontal change up to 2.5 with vertical change over 0.7 before the hold
					// time is reached counts as a vertical swipe that picks an item.
					if ((Input.touches[0].deltaPosition.y > 0.7f || Input.touches[0].deltaPosition.y < -0.7f) && StationaryTimmer < 0.05f) {
							if (!CityObject.GetComponent<CityBuildScript>().Building && 
							    !CityObject.GetComponent<CityBuildScript>().wantTobuild && CityObject.GetComponent<CityBuildScript>().movingObject == null) {
								StationaryTimmer = 0;
								
								System.Collections.Generic.List<GameObject> ListTemp = MenuObject.GetComponent<MenuScript>().ItemList2Test;
								
								GameObject FoundObj = null;
								// Checks only indices 1 to 6, the slots MenuScript lays out on
								// screen, so ItemList2Test needs at least seven entries.
								for (int i = 1; i < 7; i++) {
									GameObject CurrentObj = ListTemp[i];
									
									
									Vector3 pos = GUICamera.ScreenToWorldPoint (Input.touches[0].position);	
									// Uses the item's own z so the bounds test depends only on x
									// and y.
									pos = new Vector3(pos.x,pos.y,CurrentObj.transform.position.z);
									
									
									if (CurrentObj.GetComponent<SpriteRenderer>().bounds.Contains(pos)) {
										
										FoundObj = CurrentObj;
										break;
									}
								}
								
								if (FoundObj) {


									// Stops the carousel so the chosen item stays where it is
									// while the build starts.
									MenuObject.GetComponent<MenuScript>().SpinSpeed = 0f;
									FoundObj.GetComponent<CityButton>().ActiveBuild();
									CityObject.GetComponent<CityBuildScript>().pawn = false;
								}
							}
					}else if (StationaryTimmer > 0.05f){
						
						if (!CityObject.GetComponent<CityBuildScript>().Building && 
						    !CityObject.GetComponent<CityBuildScript>().wantTobuild && CityObject.GetComponent<CityBuildScript>().movingObject == null) {
							StationaryTimmer = 0;
							
							System.Collections.Generic.List<GameObject> ListTemp = MenuObject.GetComponent<MenuScript>().ItemList2Test;
							
							GameObject FoundObj = null;
							for (int i = 1; i < 7; i++) {
								GameObject CurrentObj = ListTemp[i];
								
								
								Vector3 pos = GUICamera.ScreenToWorldPoint (Input.touches[0].position);	
								pos = new Vector3(pos.x,pos.y,CurrentObj.transform.position.z);
								
								
								if (CurrentObj.GetComponent<SpriteRenderer>().bounds.Contains(pos)) {
									
									FoundObj = CurrentObj;
									break;
								}
							}
							
							if (FoundObj) {
								MenuObject.GetComponent<MenuScript>().SpinSpeed = 0f;
								FoundObj.GetComponent<CityButton>().ActiveBuild();
								CityObject.GetComponent<CityBuildScript>().pawn = false;
							}
						}
					}
				}else {
					// Horizontal change beyond 2.5 is a sideways drag, so the hold time starts
					// again.
					StationaryTimmer = 0;
				}

			}
		}
	}
}
