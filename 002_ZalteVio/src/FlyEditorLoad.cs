/*
 * Loads spawn timings from text files into MovmentScript components, also while in the editor.
 * Star objects read one float per line from a numbered file each. Each of the six rock groups
 * reads a list of object indices and a list of times; each listed object gets one time and the
 * house type whose integer value matches its index. Setting Save in the inspector runs the load
 * again on the next Update.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[ExecuteInEditMode]
public class FlyEditorLoad : MonoBehaviour {
	
	public List<GameObject> StarobjList = new List<GameObject>();
	public List<GameObject> Rockobj1;
	public List<GameObject> Rockobj2;
	public List<GameObject> Rockobj3;
	public List<GameObject> Rockobj4;
	public List<GameObject> Rockobj5;
	public List<GameObject> Rockobj6;

	/// <summary>
	/// Filled from the six lists on the first load only, when slot 0 is still null.
	/// </summary>
	public List<GameObject>[] RockHolder = new List<GameObject>[6];

	public bool Save;
	// Use this for initialization
	void Start () {
		
		checkValue();
		
		
	}
	
	// Update is called once per frame
	void Update () {
		if (Save) {
			checkValue();	
			Save = false;
		}
	}
	
	
	void checkValue() {
		
		if (RockHolder[0] == null) {
			RockHolder[0] = Rockobj1;
			RockHolder[1] = Rockobj2;
			RockHolder[2] = Rockobj3;
			RockHolder[3] = Rockobj4;
			RockHolder[4] = Rockobj5;
			RockHolder[5] = Rockobj6;
		}

		for (int i = 0; i < StarobjList.Count; i ++) {
			// Star file N belongs to list entry N-1, resolved from the working directory; the
			// first line that fails float.Parse throws and stops the rest of the load.
			StreamReader sr = new StreamReader("FlyStar" + (i + 1).ToString() + ".txt");
			StarobjList[i].GetComponent<MovmentScript>().ActiveSpawnTimmer.Clear();
			
			while(!sr.EndOfStream) {
				StarobjList[i].GetComponent<MovmentScript>().ActiveSpawnTimmer.Add(float.Parse(sr.ReadLine()));
			}
		}
		
		for (int i = 0; i < RockHolder.Length; i ++) {
			StreamReader sr = new StreamReader ("OB" + (i + 1).ToString() + "Num.txt");
			StreamReader sr2 = new StreamReader ("OB" + (i + 1).ToString() + ".txt");
			LoadOB(sr2,sr,RockHolder[i]);
		}
	}
	
	/// <summary>
	/// OBNumSR gives one list index per line; OBSR gives the times in the same order.
	/// </summary>
	void LoadOB(StreamReader OBSR, StreamReader OBNumSR,List<GameObject> RList) {
		
		List<int> ObjInt = new List<int>();
		
		while(!OBNumSR.EndOfStream) {
			
			ObjInt.Add(int.Parse(OBNumSR.ReadLine()));
		}
		
		
		for (int i = 0; i < RList.Count; i ++ ) {
			RList[i].GetComponent<MovmentScript>().ActiveSpawnTimmer.Clear();
			RList[i].GetComponent<MovmentScript>().HouseList.Clear();
		}
		while (!OBSR.EndOfStream) {
			// Reads one time per listed index, e.g. indices 0 and 2 with times 1.5 and 3.0 give
			// object 0 the time 1.5 and object 2 the time 3.0; the return after this pass leaves
			// later lines unread.
			for (int i = 0; i < ObjInt.Count; i ++) {
				RList[ObjInt[i]].GetComponent<MovmentScript>().ActiveSpawnTimmer.Add(float.Parse(OBSR.ReadLine()));
				
				System.Array val = System.Enum.GetValues(typeof(MovmentScript.TypeHouse));
				foreach (MovmentScript.TypeHouse val2 in val) {
					// Adds only the enum value whose integer equals the index, so an index with no
					// matching value adds a time but no house type.
					if ((int)val2 == ObjInt[i]) {
						
						
						RList[ObjInt[i]].GetComponent<MovmentScript>().HouseList.Add(val2);
						
					}
				}
			}
			return;
		}	
	}
}
