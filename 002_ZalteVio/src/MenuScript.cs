/*
 * Runs the spinning item carousel of the build menu. Start builds eight anchors: slots 1 to 6
 * spread across the bottom of the screen, with 0 and 7 as parking spots off the edges, and places
 * items on them. Each frame Update shifts the visible items by SpinSpeed, rotates ItemList2Test
 * when an item passes an edge, and slows the spin. CheckMove sets the speed from touch drags, and
 * ShortCutFunction lays the list out again starting at a chosen item.
 */
using UnityEngine;
using System.Collections.Generic;
public class MenuScript : MonoBehaviour {
	
	public GameObject[] ShortCutList;
	public bool SpinUntillFindingShortcut;
	public int ShortCutID;
	public TextMesh ScoreDisplayed;
	public GameObject BarObj;
	public GameObject BuildObj;
	
	public float DistanceX;
	public Vector3 mousePoisition;
	public bool MoveRigthbool;
	public bool SaveBool;
	public bool MoveDone;
	public bool OnMenu;

	public float SaveTimmer;
	public float toucheMovment;
	public float movmentFloat;
	public float Speed;
	public float SpinSpeed;
	public Camera GUICamera;
	public Camera mainCamera;
	public GameObject GameObj;

	public GameObject MoveObject;
	
	private Vector3 lastframePosition;
	
	/// <summary>
	/// Items in display order: index 1 to 6 are visible, and any others wait at parking anchors;
	/// MoveList needs at least eight entries.
	/// </summary>
	public System.Collections.Generic.List<GameObject> ItemList2Test;
	
	public System.Collections.Generic.List<GameObject> Positions;
	
	// Use this for initialization
	void Start () {
		
		// Scales the bar to the screen width; with orthographicSize 5 on a 1920x1080 screen,
		// height is 10, width about 17.78, and the scale about 17.78 / 1024 * 100 = 1.74.
		float MaxWorldHeight = GUICamera.orthographicSize * 2;
		float MaxWordWidth = MaxWorldHeight / Screen.height * Screen.width;
		float SpriteSize = 1024;
		
		float NewScaleValue = MaxWordWidth / SpriteSize * 100;
		
		BarObj.transform.localScale = new Vector3(NewScaleValue, BarObj.transform.localScale.y, 0.1f);
		
		float WinPos = GUICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0, 502.1f)).y;
		float WinPos2 =  GUICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0f + (20f), 502.1f)).y;
		
		float x = -0.06f;
		
		float DistanceY = WinPos2;
		
		float PosMove = WinPos;
		// x goes up by 0.14 each pass after being used, so slots 1 to 6 sit at 0.08, 0.22, up to
		// 0.78 of the screen width, while slots 0 and 7 use fixed offscreen positions.
		for(int i = 0; i < 8; i ++){
			GameObject newPos = new GameObject();
			
			
			
			if(i == 0){
				newPos.transform.position = GUICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.05f, 0, 1.5f)) + new Vector3(0, PosMove - 5f, 0);	
			}else if(i == 7){
				newPos.transform.position = GUICamera.ScreenToWorldPoint(new Vector3(Screen.width * 1.45f, 0, 1.5f)) + new Vector3(0, PosMove - 5f, 0);	
			}else{
				newPos.transform.position = GUICamera.ScreenToWorldPoint(new Vector3(Screen.width * x, 0, 1.5f)) + new Vector3(0, DistanceY, 0);	
			}
			
			
			newPos.transform.parent = this.transform.parent;
			
			x = x + 0.14f;
			
			
			Positions.Add(newPos);
		}
		
		// One slot gap in world units, used for the wrap checks and for placing items moved by
		// MoveList.
		DistanceX = Positions[2].transform.position.x - Positions[1].transform.position.x;
		
		
		for(int i = 0; i < ItemList2Test.Count; i ++){
			
			if(Positions.Count > i ){
				ItemList2Test[i].transform.position = Positions[i].transform.position;
			}else{
				// Items past the eighth all wait at the right parking anchor.
				ItemList2Test[i].transform.position = Positions[7].transform.position;
			}
		}
		
	}
	
	// Update is called once per frame
	void Update () {		
		
		// Clamps before moving, because CheckMove can set up to 5.
		if (SpinSpeed > 1.5f) {
			SpinSpeed = 1.5f;
		}
		
		if (SpinSpeed < -1.5f) {
			SpinSpeed = -1.5f;
		}
		
		if (SaveTimmer > 0) {
			SaveTimmer -= Time.deltaTime;
		} else  {
			if (movmentFloat > 1 && SaveBool) {
				
				SaveBool = false;
			}
		}
		
		
		
		for (int i = 0; i < Positions.Count; i ++) {
			
			
			// Only items in slots 1 to 6 move; parked items stay put. The shift is per frame, so
			// the speed depends on frame rate.
			if (ItemList2Test.Count > i && i != 0 && i != Positions.Count - 1) {
				if (MoveRigthbool) {
					ItemList2Test[i].transform.position += new Vector3(SpinSpeed, 0, 0);
					
				} else {
					ItemList2Test[i].transform.position += new Vector3(SpinSpeed, 0, 0);
				}
				
			}
		}
		
		
		
		if (SpinUntillFindingShortcut && ShortCutList[ShortCutID].name.Equals(ItemList2Test[1].name)) {
			SpinSpeed = 0;
			SpinUntillFindingShortcut = false;
		}
		
		Vector3 CurrentChange1 = ItemList2Test[1].transform.position - Positions[1].transform.position;
		Vector3 CurrentChange2 = ItemList2Test[6].transform.position - Positions[6].transform.position;
		// Rotates the list once slot 1's item has gone more than one gap left of its anchor, or
		// slot 6's item is right of its anchor.
		if (CurrentChange1.x < -DistanceX || CurrentChange2.x > 0) {
			if (SpinSpeed > 0) {
				MoveList(true);
			} else {
				MoveList(false);
			}	
		}
		
		// While the right mouse button is not held, the speed eases toward zero at 0.25 per second
		// and does not pass zero.
		if (!Input.GetMouseButton(1)) {
			
			if (SpinSpeed > 0) {
				SpinSpeed -= Time.deltaTime * 0.25f;		
				if (SpinSpeed < 0) {
					SpinSpeed = 0;
				}
			}
			
			if (SpinSpeed < 0) {
				SpinSpeed += Time.deltaTime * 0.25f;
				if (SpinSpeed > 0) {
					SpinSpeed = 0;
				}
			}
			
		}
		
		if (SpinSpeed > 1.5f) {
			SpinSpeed = 1.5f;
		}
		
		if (SpinSpeed < -1.5f) {
			SpinSpeed = -1.5f;
		}
		
	
			// Rises at 3 per second, so MoveDone turns true about a third of a second after a
			// rotation.
			if (movmentFloat < 1f) {
				movmentFloat += Time.deltaTime * 3f;
			} else if (!MoveDone) {
				
				MoveDone = true;
				
			}
			
		
		// The menu stays busy until a rotation has settled and SaveBool has been cleared.
		if (OnMenu && !SaveBool && MoveDone) {
			OnMenu = false;
		}
	}
	
	/// <summary>
	/// Moves one item around the wrap and places the new edge item one gap from its neighbour, so
	/// the row keeps its spacing without jumping.
	/// </summary>
	void MoveList(bool MoveRigth) {
		
		if (MoveRigth) {
			SaveBool = true;
			MoveDone = false;
			
			GameObject tempObj = ItemList2Test[ItemList2Test.Count -1];
			
			ItemList2Test.Remove(tempObj);
			
			ItemList2Test.Insert(0,tempObj);
	
			
			movmentFloat = 0;
			
			ItemList2Test[0].transform.position = Positions[0].transform.position;
			ItemList2Test[1].transform.position = ItemList2Test[2].transform.position - new Vector3(DistanceX,0,0);
			
			ItemList2Test[7].transform.position = Positions[7].transform.position;
			ItemList2Test[ItemList2Test.Count - 1].transform.position = Positions[7].transform.position;
			
		}else {
			SaveBool = true;
			MoveDone = false;
			GameObject tempObj = ItemList2Test[0];
		
			ItemList2Test.Remove(tempObj);
			
			ItemList2Test.Insert(ItemList2Test.Count,tempObj);
			
			movmentFloat = 0;
			
			ItemList2Test[0].transform.position = Positions[0].transform.position;
			ItemList2Test[6].transform.position = ItemList2Test[5].transform.position + new Vector3(DistanceX,0,0);
			
			ItemList2Test[ItemList2Test.Count - 1].transform.position = Positions[7].transform.position;
		}
	}
	
	/// <summary>
	/// Lays the carousel out so the item named like ShortCutList[ID] sits in slot 0, then reorders
	/// the list to match, and does nothing if no name matches.
	/// </summary>
	public void ShortCutFunction(int ID) {
		ShortCutID = ID;
		
		
		for (int y = 0; y < ItemList2Test.Count; y ++) {
			
					// Parks every item first, so only the eight placed below stay in view.
					ItemList2Test[y].transform.position = Positions[Positions.Count - 1].transform.position;
		}
		
		
		for (int i = 0; i < ItemList2Test.Count; i ++) {
			if (ShortCutList[ShortCutID].name.Equals(ItemList2Test[i].name)){
				
				List<GameObject> MenuList = new List<GameObject>();
				int Counter = i;
				
				for (int x = 0; x < Positions.Count; x ++) {
					// Wraps to the list start; with 10 items and a match at 5, slots 0 to 7 get
					// items 5 to 9 and then 0 to 2.
					if (Counter + x > ItemList2Test.Count - 1) {
						Counter = 0 - x;
					}
					
					ItemList2Test[Counter + x].transform.position = Positions[x].transform.position;
					MenuList.Add(ItemList2Test[Counter + x]);
				}
				
				int FlipProblem = 0;
				// Is greater than zero when the eight-slot window runs past the list end, 3 in the
				// example above.
				if (Positions.Count - 1 + i > ItemList2Test.Count - 1) {
					FlipProblem = Positions.Count - 1 + i - (ItemList2Test.Count - 1);
				}
				
				if (FlipProblem == 0) {
					// With no wrap, the items before the match move to the end, so the match
					// becomes index 0.
					List<GameObject> RemovedList = ItemList2Test.GetRange(0,i);
					ItemList2Test.RemoveRange (0,i);
					
					
					
					
					foreach(GameObject CurrentObj in RemovedList) {
						
						if (!ItemList2Test.Exists(x => x.name == CurrentObj.name)) {
							ItemList2Test.Add(CurrentObj);
						}
					}	
					
				}else {
					
					// With wrap, the displayed items are removed and inserted at the front in
					// reverse, so the list starts with them in display order.
					MenuList.Reverse();
					
					
					foreach(GameObject CurrentObj in MenuList) {
						if (ItemList2Test.Exists(x => x.name == CurrentObj.name)) {
							ItemList2Test.Remove(CurrentObj);
						}
					}
					
					foreach(GameObject CurrentObj in MenuList) {
						
						if (!ItemList2Test.Exists(x => x.name == CurrentObj.name)) {
							ItemList2Test.Insert(0,CurrentObj);
						}
					}
				}
				
				
				break;
			}
		}
		SpinSpeed = 0;
	}
	
	/// <summary>
	/// Sets the spin from the finger's horizontal travel in GUI world units, only while nothing is
	/// being built.
	/// </summary>
	public void CheckMove() {
		if (!GameObj.GetComponent<CityBuildScript>().Building && 
		    !GameObj.GetComponent<CityBuildScript>().wantTobuild) {
			
			if (Input.touches.Length > 0) {
				
				Vector3 SlideDis = GUICamera.ScreenToWorldPoint(Input.touches[0].position) - GUICamera.ScreenToWorldPoint(Input.touches[0].position + Input.touches[0].deltaPosition);
				
				
				if (Input.touches[0].deltaPosition.x > 0) {
					MoveRigthbool = false;
					
					SpinSpeed = -SlideDis.x;				
					
				} else {
					MoveRigthbool = true;
					
					SpinSpeed = -SlideDis.x;			
				}
				
				
				// The 5 limit is cut to 1.5 by Update on the next frame.
				if (SpinSpeed > 5f) {
					SpinSpeed = 5f;
				}
				if (SpinSpeed < -5f) {
					SpinSpeed = -5f;
				}
				
				
			}
		}
	}
	
	public void UpdateCurrence() {
	}
}
