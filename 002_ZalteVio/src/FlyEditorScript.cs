/*
 * At start, turns hand-placed section layouts into text files of x positions grouped by height
 * band. Each timeline transform is matched by name to a section template. Every child of that
 * template becomes a new empty GameObject at the timeline position plus the child's offset, and is
 * sorted into a band list by the child's local y. Star bands are written to FlyStar1.txt to
 * FlyStar15.txt and obstacle bands to OB1.txt to OB6.txt, while OB1Num.txt to OB6Num.txt get the
 * matching template's index, appended in step with the positions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class FlyEditorScript : MonoBehaviour {
	public List<Transform> Obj1StarList;
	public List<Transform> Obj2StarList;
	public List<Transform> Obj3StarList;
	public List<Transform> Obj4StarList;
	public List<Transform> Obj5StarList;
	public List<Transform> Obj6StarList;
	public List<Transform> Obj7StarList;
	public List<Transform> Obj8StarList;
	public List<Transform> Obj9StarList;
	public List<Transform> Obj10StarList;
	public List<Transform> Obj11StarList;
	public List<Transform> Obj12StarList;
	public List<Transform> Obj13StarList;
	public List<Transform> Obj14StarList;
	public List<Transform> Obj15StarList;
	public List<int> OB1Num;
	public List<int> OB2Num;
	public List<int> OB3Num;
	public List<int> OB4Num;
	public List<int> OB5Num;
	public List<int> OB6Num;

	public List<Transform> OB1OBJ;
	public List<Transform> OB2OBJ;
	public List<Transform> OB3OBJ;
	public List<Transform> OB4OBJ;
	public List<Transform> OB5OBJ;
	public List<Transform> OB6OBJ;

	/// <summary>
	/// Star band lists, index 0 for the highest children, in the order Start adds the fifteen
	/// fields.
	/// </summary>
	public List<List<Transform>> SList ;
	public List<List<Transform>> OBList;
	public List<Transform> SectionTimmeline = new List<Transform>();
	public List<Transform> SectionList = new List<Transform>();
	public List<Transform> SectionObjTimmeline = new List<Transform>();
	public List<Transform> SectionObjList = new List<Transform>();
	public List<List<int>> OBListNum = new List<List<int>>();


	// Use this for initialization
	void Start () {
		OBList = new List<List<Transform>>();
		SList = new List<List<Transform>>();
		OBList.Add(OB1OBJ);
		OBList.Add(OB2OBJ);
		OBList.Add(OB3OBJ);
		OBList.Add(OB4OBJ);
		OBList.Add(OB5OBJ);
		OBList.Add(OB6OBJ);

		OBListNum.Add(OB1Num);
		OBListNum.Add(OB2Num);
		OBListNum.Add(OB3Num);
		OBListNum.Add(OB4Num);
		OBListNum.Add(OB5Num);
		OBListNum.Add(OB6Num);

		SList.Add(Obj1StarList);
		SList.Add(Obj2StarList);
		SList.Add(Obj3StarList);
		SList.Add(Obj4StarList);
		SList.Add(Obj5StarList);
		SList.Add(Obj6StarList);
		SList.Add(Obj7StarList);
		SList.Add(Obj8StarList);
		SList.Add(Obj9StarList);
		SList.Add(Obj10StarList);
		SList.Add(Obj11StarList);
		SList.Add(Obj12StarList);
		SList.Add(Obj13StarList);
		SList.Add(Obj14StarList);
		SList.Add(Obj15StarList);


		for(int i = 0; i<SectionTimmeline.Count; i++)
		{
			
			for(int o =0; o<SectionList.Count; o++)
			{
				if(SectionTimmeline[i].name.Equals(SectionList[o].name))
				{
					for(int u = 0; u<SectionList[o].childCount; u++)
					{
						// The new object has no parent, so its position and localPosition hold the
						// same world value, which both save methods read.
						GameObject Obj = new GameObject();
						Obj.transform.position = SectionTimmeline[i].position+SectionList[o].GetChild(u).localPosition;

						// Bands step down by 0.25 from 1.75: a child at y 0.9 fails 1.75, 1.5,
						// 1.25 and 1.0, then passes 0.75 with t at 4.
						float c = 1.75f;
						int t = 0;
						while(true)
						{
							if(SectionList[o].GetChild(u).localPosition.y>c)
							{
								SList[t].Add(Obj.transform);
								break;
							}
							// Multiples of 0.25 are exact in float, so c reaches -1.25 after
							// twelve steps and every child at or below -1.0 lands in band 12; the
							// last two star lists get nothing here.
							if(c == -1.25f)
							{
								SList[t].Add(Obj.transform);
								break;
							}
							else
							{
								t++;
								c-=0.25f;
							}
						}
					}
					// Ends the template search at the first name match, so a duplicated template
					// name adds its children only once.
					o = SectionList.Count;
					
				}
				
				
			}
			
			
			
		}
		

		
		for(int a = 0; a<SList.Count; a++)
		{
			SaveOB(new StreamWriter("FlyStar"+(a+1)+".txt"),SList[a]);
		}


		//Obstacles part

		for(int i = 0; i<SectionObjTimmeline.Count; i++)
		{
			for(int o =0; o<SectionObjList.Count; o++)
			{
				// This pass has no early exit, so every template sharing the name adds its
				// children.
				if(SectionObjTimmeline[i].name.Equals(SectionObjList[o].name))
				{
					for(int u = 0; u<SectionObjList[o].childCount; u++)
					{
						GameObject Obj = new GameObject();
						// The position uses the child offset halved and shifted 1.5 in x, but the
						// band below is chosen from the unhalved child y.
						Obj.transform.position = new Vector3(1.5f,0,0)+SectionObjTimmeline[i].localPosition+SectionObjList[o].GetChild(u).localPosition/2;

						// Bands step down by 0.35 from 1: y 0.5 fails 1 and 0.65, then passes 0.3
						// with t at 2.
						float c = 1f;
						int t = 0;
						while(true)
						{
							if(SectionObjList[o].GetChild(u).localPosition.y>c)
							{
								// Clamping t to 5 keeps the index within the six obstacle lists.
								if(t>5)
								{
									t = 5;
								}

								OBList[t].Add(Obj.transform);
								OBListNum[t].Add(o);
								break;
							}
							if(c == -1.1f)
							{
								if(t>5)
								{
									t = 5;
								}
								OBList[t].Add(Obj.transform);
								OBListNum[t].Add(o);
								break;
							}
							else
							{
								t++;
								c-=0.35f;
							}
						}
					}
					
				}
				
				
			}
		}

		for(int o = 0; o<OBListNum.Count; o++)
		{
			// One template index per line, written to the working directory.
			StreamWriter w = new StreamWriter("OB"+(o+1)+"Num.txt");
			foreach(int l in OBListNum[o])
			{
				w.WriteLine(l);
			}
			w.Close();
		}
		for(int u = 0; u<OBList.Count; u++)
		{
			SaveOB2OB(new StreamWriter("OB"+(u+1)+".txt"),OBList[u]);
		
		}
	}
	private void SaveOB2OB(StreamWriter OBSR, List<Transform> RList)
	{
		foreach(Transform t in RList)
		{
			
			// Local x relative to this object's local x, with no scaling, unlike SaveOB.
			float X = t.localPosition.x  - transform.localPosition.x;

			OBSR.WriteLine(X.ToString());
		}
		OBSR.Close();
	}
	private void SaveOB(StreamWriter OBSR, List<Transform> RList)

	{
		foreach(Transform t in RList)
		{
			// World x is divided by 150 before this object's x is subtracted unscaled: x 300 with
			// this object at 1 writes 1.
			float X = t.position.x/150f - transform.position.x;
			OBSR.WriteLine(X.ToString());
		}
		OBSR.Close();
	}
}
