/*
 * Drives a vehicle over a city grid one cell at a time. Each frame the parent transform either
 * glides toward the target object WantedSpace or, once it is close enough, picks the next occupied
 * neighbour cell from BuildingScript.SquareList. Neighbours are tried in random order, and a step
 * is allowed only when the PrefabArray indices of the current and neighbour objects, matched by
 * name, pass the table for that direction and the car's vehicule value. Some indices put the car
 * in crossing mode, where it keeps stepping along CrosDir until its target is a different object,
 * and turns back if the way ahead is blocked. OldSpace and OldX/OldY remember where the car came
 * from, so it avoids turning straight back but returns there when nothing else is allowed. Setting
 * Moving hides the car and pauses all of this.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Must sit on a child object. The renderer it toggles is this object's own, while position and
/// rotation are written to its parent, which must exist for the arrival test.
/// </summary>
public class CarAI : MonoBehaviour
{
    /// <summary>
    /// Crossing mode flag. While it is set, each search steps along CrosDir instead of using the
    /// direction tables. It is cleared when the new target is no longer CrossedObject, and on every
    /// frame in which Moving is true.
    /// </summary>
    public bool Cros = false;
    /// <summary>
    /// Object being crossed. It is compared with each new target to detect the moment the car
    /// leaves it.
    /// </summary>
    public GameObject CrossedObject = null;
    /// <summary>
    /// Unit step of the crossing, with components -1, 0 or 1 stored as floats and truncated back to
    /// int when applied.
    /// </summary>
    public Vector2 CrosDir;
    public int Cost = 0;
	/// <summary>
	/// Supplies SquareList, a grid of objects indexed [x,y] in which one object can fill several
	/// cells. It also supplies PrefabArray, whose indices are what the direction tables test, found
	/// by comparing names.
	/// </summary>
	public CityBuildScript BuildingScript;
	/// <summary>
	/// Object the car arrived from. A neighbour holding it is not entered unless it is also the
	/// current cell's object, and it is the target the car falls back to when no direction works.
	/// </summary>
	public GameObject OldSpace;
	/// <summary>
	/// Current target object; its transform position is what the parent drives toward. While it is
	/// null, the gate in Update stops all driving.
	/// </summary>
	public GameObject WantedSpace;
	/// <summary>
	/// Grid cell of the current target (CurrentPositionY is its row). A normal step moves it by
	/// one; the fallback paths can snap or reset it. The code treats truncated world x and y as
	/// grid indices.
	/// </summary>
	public int CurrentPositionX;
	public int CurrentPositionY;
    /// <summary>
    /// While true the car is hidden and does not drive; this class never sets it.
    /// </summary>
    public bool Moving;
    /// <summary>
    /// Chooses which prefab index groups the car may enter: 0 and 1 share one rule set, and 2 and 3
    /// each have their own. Any other value matches no group, so every normal step is refused.
    /// </summary>
    public int vehicule;
    private bool Stuck;
    /// <summary>
    /// Fallback cell (with OldY) restored when every direction fails. Each search resets it to the
    /// arrival cell, and a neighbour holding OldSpace can overwrite it.
    /// </summary>
    public int OldX = 0;
    public int OldY = 0;
  	// Use this for initialization
	void Start () 
	{
		
	}
  	// Update is called once per frame
	void Update () 
	{
		// Moving hides the car and drops any crossing state. The gate below also skips all driving
		// while it is set, so the car freezes in place. When Moving clears, the next search starts
		// with no forced crossing direction.
		if(Moving == true)
        {
            Cros = false;
            CrossedObject = null;
            if(this.transform.GetComponent<MeshRenderer>().enabled == true)
            {
                this.transform.GetComponent<MeshRenderer>().enabled = false;
            }
        }
        else
        {
            // GetComponent runs on each access, so this object needs its own MeshRenderer; without
            // one, reading enabled throws.
            if(this.transform.GetComponent<MeshRenderer>().enabled == false)
            {
                this.transform.GetComponent<MeshRenderer>().enabled = true;
            }
        }
		// Driving runs only when the current cell lies inside the Width by Height grid, that cell
		// holds a live object, a target exists and Moving is off. Unity's object test counts null
		// and destroyed objects as false. For example, CurrentPositionX equal to
		// CityBuildScript.Width fails the test, and the car stays still until something else
		// changes its position fields.
		if(CurrentPositionX >= 0 && CurrentPositionY >= 0 && CurrentPositionX < CityBuildScript.Width && CurrentPositionY < CityBuildScript.Height && BuildingScript.SquareList[CurrentPositionX,CurrentPositionY] && WantedSpace && !Moving)
		{
			// Arrival test. The parent counts as having reached WantedSpace when it is within 0.2
			// world units of it, z included. Only on arrival is a new cell chosen; otherwise the
			// else branch keeps steering toward the current target.
			if((WantedSpace.transform.position - this.transform.parent.position).magnitude < 0.2f)
			{
				// Direction codes 0 to 3 stand for the four neighbour steps below. Shuffling them
				// makes the order in which turns are tried random.
				List<int> randomlist = new List<int>();
				randomlist.Add(0);
				randomlist.Add(1);
				randomlist.Add(2);
				randomlist.Add(3);
                // Fisher-Yates shuffle. The integer Random.Range excludes its maximum, so slot i
                // swaps with a slot from i to Count-1, which makes all 24 orders equally likely.
                // Example: at i = 0, a draw of 2 swaps codes 0 and 2, giving 2,1,0,3.
                for(int i = 0;i<randomlist.Count;i++)
				{
					int temp = randomlist[i]; 
					int randomIndex = Random.Range(i,randomlist.Count);
					randomlist[i]=randomlist[randomIndex]; 
					randomlist[randomIndex] = temp;
				}
                // The search starts with the arrival cell as fallback. A neighbour found to hold
                // OldSpace may replace it before any fallback is used.
                OldX = CurrentPositionX;
                OldY = CurrentPositionY;
                // Each pass tries only the head of the list. Every path either breaks out or
                // removes that code, so the loop runs at most four passes.
                while(randomlist.Count > 0)
                {
                    if(randomlist.Count == 0)
                    {
                        break;
                    }
                    int ran = randomlist[0];
                    int helpx = 0;
                    int helpy = 0;
                    // Code 0 steps y by -1, 1 steps x by -1, 2 steps x by +1, and 3 (the final
                    // else) steps y by +1.
                    if(ran == 0)
                    {
                        helpy = -1;
                    }
                    else if(ran == 1)
                    {
                        helpx = -1;
                    }
                    else if(ran == 2)
                    {
                        helpx = 1;
                    }
                    else
                    {
                        helpy = 1;
                    }
                    // The neighbour must be inside the grid before SquareList is indexed; an
                    // off-grid direction goes to the last else.
                    if(CurrentPositionX + helpx >= 0 && CurrentPositionY + helpy >= 0 && CurrentPositionX + helpx < CityBuildScript.Width && CurrentPositionY+helpy < CityBuildScript.Height)
                    {
                        // A neighbour cell with a null or destroyed object cannot be entered, and
                        // its code is dropped in the matching else.
                        if(BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy])
                        {
                            // goLeft stays true unless this direction only runs deeper into the
                            // current object. empty records that such a skip used up the last
                            // remaining direction.
                            bool goLeft = true;
                            bool empty = false;
                            // The neighbour is a candidate when it is not OldSpace, when it is the
                            // same object as the current cell, or whenever crossing mode is on. So
                            // a car does not turn straight back into the object it came from,
                            // unless a fallback later sends it there.
                            if((BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy] != OldSpace || BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy] == BuildingScript.SquareList[CurrentPositionX,CurrentPositionY]) || Cros)
                            {
                                // Outside crossing mode, when the neighbour and the cell two steps
                                // away both hold the current cell's object, this direction is
                                // skipped. The two-step cell is bounds-checked before it is
                                // indexed. Example: at (3,5), with one object filling (3,5), (4,5)
                                // and (5,5), code 2 is removed here.
                                if(!Cros&&BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy] == BuildingScript.SquareList[CurrentPositionX,CurrentPositionY] && CurrentPositionX+helpx+helpx >= 0 && CurrentPositionY + helpy+helpy >= 0 && CurrentPositionX+helpx+helpx < CityBuildScript.Width && CurrentPositionY+helpy+helpy < CityBuildScript.Height)
                                {
                                    if(BuildingScript.SquareList[CurrentPositionX + helpx +helpx,CurrentPositionY +helpy+helpy] && BuildingScript.SquareList[CurrentPositionX+helpx+helpx,CurrentPositionY+helpy+helpy] == BuildingScript.SquareList[CurrentPositionX,CurrentPositionY])
                                    {
                                        goLeft = false;
                                        // Removing the code before the Count check lets empty
                                        // report that this skip took the last direction.
                                        randomlist.Remove(ran);
                                        if(randomlist.Count == 0)
                                        {
                                            empty = true;
                                        }
                                    }
                                }
                                // Every remaining direction was skipped this way. The cell snaps
                                // to the one the current object's position truncates to, and
                                // WantedSpace and OldSpace both become that object. Example: an
                                // object at (4.0, 7.0) gives cell (4,7). goLeft is false and
                                // crossing mode is off, so neither branch below runs, and the
                                // empty list ends the loop.
                                if(empty)
                                {
                                    Vector3 pos = BuildingScript.SquareList[CurrentPositionX,CurrentPositionY].transform.position;
                                    CurrentPositionX = (int)pos.x;
                                    CurrentPositionY = (int)pos.y;
                                    OldX = CurrentPositionX;
                                    OldY = CurrentPositionY;
                                    WantedSpace = BuildingScript.SquareList[CurrentPositionX,CurrentPositionY];
                                    OldSpace = WantedSpace;
                                }
                                // Normal step: find the PrefabArray indices of the current and
                                // neighbour objects by name, then check that pair for this
                                // direction and vehicule. A current name equal to no prefab name
                                // leaves here at -1, which fails every check that reads here. The
                                // branches for 70, 7, 82, 37, 40 and 41 do not read it.
                                if(goLeft && !Cros)
                                {
                                    bool canMove = false;
                                    int here = -1;
                                    // Setting i past the end stops at the first matching name, so
                                    // the lowest matching index wins. The comparison is exact and
                                    // case-sensitive.
                                    for(int i = 0;i<BuildingScript.PrefabArray.Length;i++)
                                    {
                                        if(BuildingScript.PrefabArray[i].name.Equals(BuildingScript.SquareList[CurrentPositionX,CurrentPositionY].name))
                                        {
                                            here = i;
                                            i = BuildingScript.PrefabArray.Length+1;
                                        }
                                    }
                                    // This loop does not stop at a match, so every prefab sharing
                                    // the neighbour's name is tested. Inside it, continue moves to
                                    // the next prefab and break leaves only this loop, not the
                                    // while loop.
                                    for(int i = 0;i<BuildingScript.PrefabArray.Length;i++)
                                    {
                                        if(BuildingScript.PrefabArray[i].name.Equals(BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy].name))
                                        {
                                            // First group. With && binding tighter than ||, this
                                            // means indices below 15 except 7, plus 76. For each
                                            // direction, the current index must be in the first
                                            // list and the neighbour's in the second. Example: an
                                            // x step of -1 from index 3 into index 5 passes, and
                                            // the reverse step from 5 into 3 passes the helpx 1
                                            // table.
                                            if(i < 15 && i != 7 || i == 76)
                                            {
                                                // Only vehicule 0 and 1 may use this group. Cars
                                                // with vehicule 2 or 3 get no move from these
                                                // neighbour indices.
                                                if(vehicule == 0 || vehicule == 1)
                                                {
                                                    if(helpx == -1)
                                                    {
                                                        if(here == 0 || here == 3 || here == 4 || here == 1 || here == 70 || here == 76 || here == 8 || here == 11 || here == 12 || here == 9 || here == 82)
                                                        {
                                                            if(i == 5 || i == 0 || i == 6 || i == 1 || i == 70 || i == 76 || i == 13 || i == 8 || i == 14 || i == 9)
                                                            {
                                                                canMove = true;
                                                            }
                                                        }
                                                    }
                                                    if(helpx == 1)
                                                    {
                                                        if(here == 0 || here == 5 || here == 6 || here == 1 || here == 70 || here == 76 || here == 8 || here == 13 || here == 14 || here == 9 || here == 82)
                                                        {
                                                            if(i == 3 || i == 0 || i == 4 || i == 1 || i == 70 || i == 76 || i == 11 || i == 8 || i == 12 || i == 9)
                                                            {
                                                                canMove = true;
                                                            }
                                                        }
                                                    }
                                                    // The y tables accept 7 and 37 as the current index,
                                                    // where the x tables accept 70 and 82.
                                                    if(helpy == 1)
                                                    {
                                                        if(here == 0 || here == 4 || here == 6 || here == 2 || here == 7 || here == 76 || here == 8 || here == 12 || here == 14 || here == 10 || here == 37)
                                                        {
                                                            if(i == 3 || i == 0 || i == 5 || i == 2 || i == 70 || i == 76 || i == 11 || i == 8 || i == 13 || i == 10)
                                                            {
                                                                canMove = true;
                                                            }
                                                        }
                                                    }
                                                    if(helpy == -1)
                                                    {
                                                        if(here == 0 || here == 3 || here == 5 || here == 2 || here == 7 || here == 76 || here == 8 || here == 11 || here == 13 || here == 10 || here == 37)
                                                        {
                                                            if(i == 4 || i == 0 || i == 6 || i == 2 || i == 70 || i == 76 || i == 12 || i == 8 || i == 14 || i == 10)
                                                            {
                                                                canMove = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if(i > 14 && i < 22 || i == 73 || i == 24)
                                            {
                                                if(vehicule == 2)
                                                {
                                                    if(helpx == -1)
                                                    {
                                                        if(here == 24 || here == 18 || here == 19 || here == 16 || here == 7)
                                                        {
                                                            if(i == 20 || i == 24 || i == 21 || i == 16)
                                                            {
                                                                canMove = true;
                                                            }
                                                        }
                                                    }
                                                    if(helpx == 1)
                                                    {
                                                        if(here == 24 || here == 20 || here == 21 || here == 16 || here == 7)
                                                        {
                                                            if(i == 18 || i == 24 || i == 19 || i == 16)
                                                            {
                                                                canMove = true;
                                                            }
                                                        }
                                                    }
                                                    if(helpy == 1)
                                                    {
                                                        if(here == 24 || here == 19 || here == 21 || here == 17 || here == 15 || here == 73 || here == 70)
                                                        {
                                                            if(i == 18 || i == 24 || i == 20 || i == 17 || i == 15 || i == 73)
                                                            {
                                                                canMove = true;
                                                            }
                                                        }
                                                    }
                                                    if(helpy == -1)
                                                    {
                                                        if(here == 24 || here == 18 || here == 20 || here == 17 || here == 15 || here == 73 || here == 70)
                                                        {
                                                            if(i == 19 || i == 24 || i == 21 || i == 17 || i == 15 || i == 73)
                                                            {
                                                                canMove = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if(i > 29 && 37 > i)
                                            {
                                                if(vehicule == 3)
                                                {
                                                    if(helpx == -1)
                                                    {
                                                        if(here == 30 || here == 33 || here == 34 || here == 31 || here == 82 || here == 37 || here == 40 || here == 41)
                                                        {
                                                            if(i == 35 || i == 30 || i == 36 || i == 31)
                                                            {
                                                                canMove = true;
                                                            }
                                                        }
                                                    }
                                                    if(helpx == 1)
                                                    {
                                                        if(here == 30 || here == 35 || here == 36 || here == 31 || here == 82 || here == 37 || here == 40 || here == 41)
                                                        {
                                                            if(i == 33 || i == 30 || i == 34 || i == 31)
                                                            {
                                                                canMove = true;
                                                            }
                                                        }
                                                    }
                                                    if(helpy == 1)
                                                    {
                                                        if(here == 30 || here == 34 || here == 36 || here == 32 || here == 82 || here == 37 || here == 40 || here == 41)
                                                        {
                                                            if(i == 33 || i == 30 || i == 35 || i == 32 || i == 82)
                                                            {
                                                                canMove = true;
                                                            }
                                                        }
                                                    }
                                                    if(helpy == -1)
                                                    {
                                                        if(here == 30 || here == 33 || here == 35 || here == 32 || here == 82 || here == 37 || here == 40 || here == 41)
                                                        {
                                                            if(i == 34 || i == 30 || i == 36 || i == 32 || i == 82)
                                                            {
                                                                canMove = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if(i == 70 || i == 7)
                                            {
                                                if(vehicule == 0 || vehicule == 1 || vehicule ==2)
                                                {
                                                    if(vehicule == 0 || vehicule == 1)
                                                    {
                                                        Vector3 pos = BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy].transform.position;
                                                        // Vehicule 0 and 1 may enter only at the cell the
                                                        // object's position truncates to. Example: stepping
                                                        // x by +1 from (2,3) passes only if that position
                                                        // truncates to (3,3).
                                                        if((int)pos.x == CurrentPositionX+helpx && (int)pos.y == CurrentPositionY+helpy)
                                                        {
                                                            CrossedObject = BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy];
                                                            CrosDir = new Vector2((float)helpx,(float)helpy);
                                                            Cros = true;
                                                            canMove = true;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Vehicule 2 enters from any cell, with no position
                                                        // check.
                                                        CrossedObject = BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy];
                                                        CrosDir = new Vector2((float)helpx,(float)helpy);
                                                        Cros = true;
                                                        canMove = true;
                                                    }
                                                }
                                            }
                                            else if(i == 82 || i == 37)
                                            {
                                                if(vehicule == 0 || vehicule == 1 || vehicule == 3)
                                                {
                                                    // When the neighbour cell is in neither the column
                                                    // nor the row of the object's position cell, this
                                                    // block sets no canMove.
                                                    if((int)BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy].transform.position.x != CurrentPositionX+helpx)
                                                    {
                                                        if((int)BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy].transform.position.y != CurrentPositionY+helpy)
                                                        {
                                                            if(i == 82)
                                                            {
                                                                if(vehicule == 3)
                                                                {
                                                                    if(helpy != 0)
                                                                    {
                                                                        if((int)BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy].transform.position.x == CurrentPositionX+helpx)
                                                                        {
                                                                            CurrentPositionX = (int)BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy].transform.position.x;
                                                                            CurrentPositionY = (int)BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy].transform.position.y;
                                                                            WantedSpace = BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy];
                                                                            OldSpace = BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy];
                                                                            randomlist.Clear();
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if(helpx != 0)
                                                                    {
                                                                        if((int)BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy].transform.position.y == CurrentPositionY+helpy)
                                                                        {
                                                                            CurrentPositionX = (int)BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy].transform.position.x;
                                                                            CurrentPositionY = (int)BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy].transform.position.y;
                                                                            WantedSpace = BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy];
                                                                            OldSpace = BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy];
                                                                            randomlist.Clear();
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            continue;
                                                        }
                                                    }
                                                    // Index 82: vehicule 0 and 1 may enter when the
                                                    // neighbour is in the object's position row, and
                                                    // vehicule 3 when it is in its position column.
                                                    if(i == 82)
                                                    {
                                                        if((int)BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy].transform.position.y == CurrentPositionY+helpy)
                                                        {
                                                            // Vehicule 0 and 1 look two cells along x, at x +
                                                            // 2·helpx in the neighbour's row. That cell must
                                                            // hold an index from the list for helpx 1, or else
                                                            // from the other list. When helpx is 0, the cell is
                                                            // the neighbour itself. Example: stepping x by +1
                                                            // from (2,3), cell (4,3) must be index 1, 3, 4, 9,
                                                            // 11, 12, 76, 82 or 70.
                                                            if(vehicule == 0 || vehicule == 1)
                                                            {
                                                                bool go = false;
                                                                if(helpx == 1)
                                                                {
                                                                    int go2 = -1;
                                                                    for(int j = 0;j<BuildingScript.PrefabArray.Length;j++)
                                                                    {
                                                                        // Only x needs a bounds check, since the row is the
                                                                        // neighbour's, which is already inside the grid. An
                                                                        // empty or off-grid cell leaves go2 at -1, which
                                                                        // neither list accepts. Setting j to Length stops at
                                                                        // the first name match.
                                                                        if(CurrentPositionX+helpx+helpx >= 0 && CurrentPositionX+helpx+helpx < CityBuildScript.Width && BuildingScript.SquareList[CurrentPositionX+helpx+helpx,CurrentPositionY+helpy] && BuildingScript.PrefabArray[j].name.Equals(BuildingScript.SquareList[CurrentPositionX+helpx+helpx,CurrentPositionY+helpy].name))
                                                                        {
                                                                            go2 = j;
                                                                            j = BuildingScript.PrefabArray.Length;
                                                                        }
                                                                    }
                                                                    if(go2 == 1 || go2 == 3 || go2 == 4 || go2 == 9 || go2 == 11 || go2 == 12 || go2 == 76 || go2 == 82 || go2 == 70)
                                                                    {
                                                                        go = true;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    int go2 = -1;
                                                                    for(int j = 0;j<BuildingScript.PrefabArray.Length;j++)
                                                                    {
                                                                        if(CurrentPositionX+helpx+helpx >= 0 && CurrentPositionX+helpx+helpx < CityBuildScript.Width && BuildingScript.SquareList[CurrentPositionX+helpx+helpx,CurrentPositionY+helpy] && BuildingScript.PrefabArray[j].name.Equals(BuildingScript.SquareList[CurrentPositionX+helpx+helpx,CurrentPositionY+helpy].name))
                                                                        {
                                                                            go2 = j;
                                                                            j = BuildingScript.PrefabArray.Length;
                                                                        }
                                                                    }
                                                                    if(go2 == 1 || go2 == 5 || go2 == 6 || go2 == 9 || go2 == 13 || go2 == 14 || go2 == 76 || go2 == 82 || go2 == 70)
                                                                    {
                                                                        go = true;
                                                                    }
                                                                }
                                                                // A passing look-ahead turns on crossing mode in the
                                                                // same way as index 70 or 7.
                                                                if(go)
                                                                {
                                                                    CrossedObject = BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy];
                                                                    CrosDir = new Vector2((float)helpx,(float)helpy);
                                                                    Cros = true;
                                                                    canMove = true;
                                                                }
                                                            }
                                                        }
                                                        // Vehicule 3 enters index 82 without a look-ahead
                                                        // when the neighbour is in the object's position
                                                        // column.
                                                        if((int)BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy].transform.position.x == CurrentPositionX+helpx)
                                                        {
                                                            if(vehicule == 3)
                                                            {
                                                                CrossedObject = BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy];
                                                                CrosDir = new Vector2((float)helpx,(float)helpy);
                                                                Cros = true;
                                                                canMove = true;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Index 37. Having passed the test above, a
                                                        // neighbour off the position row lies on its column.
                                                        // Vehicule 0 and 1 may then enter after a look-ahead
                                                        // along y, at the neighbour's column and y +
                                                        // 2·helpy.
                                                        if((int)BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy].transform.position.y != CurrentPositionY+helpy)
                                                        {
                                                            if(vehicule == 0 || vehicule == 1)
                                                            {
                                                                bool go = false;
                                                                if(helpy == 1)
                                                                {
                                                                    int go2 = -1;
                                                                    for(int j = 0;j<BuildingScript.PrefabArray.Length;j++)
                                                                    {
                                                                        // Only y needs a bounds check here, since the column
                                                                        // is the neighbour's.
                                                                        if(CurrentPositionY + helpy+helpy >= 0 && CurrentPositionY + helpy+helpy < CityBuildScript.Height && BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy+helpy] && BuildingScript.PrefabArray[j].name.Equals(BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy+helpy].name))
                                                                        {
                                                                            go2 = j;
                                                                            j = BuildingScript.PrefabArray.Length;
                                                                        }
                                                                    }
                                                                    // Example: stepping y by +1 from (5,2) to (5,3) when
                                                                    // (5,3) is off the position row, cell (5,4) must
                                                                    // hold index 2, 3, 5, 11, 13, 37, 76 or 7.
                                                                    if(go2 == 2 || go2 == 3 || go2 == 5 || go2 == 11 || go2 == 13 || go2 == 37 || go2 == 76 || go2 == 7)
                                                                    {
                                                                        go = true;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    int go2 = -1;
                                                                    for(int j = 0;j<BuildingScript.PrefabArray.Length;j++)
                                                                    {
                                                                        if(CurrentPositionY + helpy+helpy >= 0 && CurrentPositionY + helpy+helpy < CityBuildScript.Height && BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy+helpy] && BuildingScript.PrefabArray[j].name.Equals(BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy+helpy].name))
                                                                        {
                                                                            go2 = j;
                                                                            j = BuildingScript.PrefabArray.Length;
                                                                        }
                                                                    }
                                                                    if(go2 == 2 || go2 == 4 || go2 == 6 || go2 == 12 || go2 == 14 || go2 == 37 || go2 == 76 || go2 == 7)
                                                                    {
                                                                        go = true;
                                                                    }
                                                                }
                                                                if(go)
                                                                {
                                                                    CrossedObject = BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy];
                                                                    CrosDir = new Vector2((float)helpx,(float)helpy);
                                                                    Cros = true;
                                                                    canMove = true;
                                                                }
                                                            }
                                                        }
                                                        // Vehicule 3 may enter index 37 when the neighbour
                                                        // is off the position column. It uses the x
                                                        // look-ahead, with lists that again differ by helpx.
                                                        if((int)BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy].transform.position.x != CurrentPositionX+helpx)
                                                        {
                                                            if(vehicule == 3)
                                                            {
                                                                bool go = false;
                                                                if(helpx == 1)
                                                                {
                                                                    int go2 = -1;
                                                                    for(int j = 0;j<BuildingScript.PrefabArray.Length;j++)
                                                                    {
                                                                        if(CurrentPositionX+helpx+helpx >= 0 && CurrentPositionX+helpx+helpx < CityBuildScript.Width && BuildingScript.SquareList[CurrentPositionX+helpx+helpx,CurrentPositionY+helpy] && BuildingScript.PrefabArray[j].name.Equals(BuildingScript.SquareList[CurrentPositionX+helpx+helpx,CurrentPositionY+helpy].name))
                                                                        {
                                                                            go2 = j;
                                                                            j = BuildingScript.PrefabArray.Length;
                                                                        }
                                                                    }
                                                                    if(go2 == 31 || go2 == 34 || go2 == 33 || go2 == 37 || go2 == 70 || go2 == 40 || go2 == 30)
                                                                    {
                                                                        go = true;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    int go2 = -1;
                                                                    for(int j = 0;j<BuildingScript.PrefabArray.Length;j++)
                                                                    {
                                                                        if(CurrentPositionX+helpx+helpx >= 0 && CurrentPositionX+helpx+helpx < CityBuildScript.Width && BuildingScript.SquareList[CurrentPositionX+helpx+helpx,CurrentPositionY+helpy] && BuildingScript.PrefabArray[j].name.Equals(BuildingScript.SquareList[CurrentPositionX+helpx+helpx,CurrentPositionY+helpy].name))
                                                                        {
                                                                            go2 = j;
                                                                            j = BuildingScript.PrefabArray.Length;
                                                                        }
                                                                    }
                                                                    if(go2 == 31 || go2 == 35 || go2 == 36 || go2 == 37 || go2 == 70 || go2 == 40 || go2 == 30)
                                                                    {
                                                                        go = true;
                                                                    }
                                                                }
                                                                if(go)
                                                                {
                                                                    CrossedObject = BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy];
                                                                    CrosDir = new Vector2((float)helpx,(float)helpy);
                                                                    Cros = true;
                                                                    canMove = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if(i == 40 || i == 41)
                                            {
                                                if(vehicule == 2 || vehicule == 3)
                                                {
                                                    if(vehicule == 3)
                                                    {
                                                        Vector3 pos = BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy].transform.position;
                                                        // Vehicule 3 enters only at the object's position
                                                        // cell, and only when the two-step x look-ahead
                                                        // finds an accepted index.
                                                        if((int)pos.x == CurrentPositionX+helpx && (int)pos.y == CurrentPositionY+helpy)
                                                        {
                                                            bool go = false;
                                                            if(helpx == 1)
                                                            {
                                                                int go2 = -1;
                                                                for(int j = 0;j<BuildingScript.PrefabArray.Length;j++)
                                                                {
                                                                    if(CurrentPositionX+helpx+helpx >= 0 && CurrentPositionX+helpx+helpx < CityBuildScript.Width && BuildingScript.SquareList[CurrentPositionX+helpx+helpx,CurrentPositionY+helpy] && BuildingScript.PrefabArray[j].name.Equals(BuildingScript.SquareList[CurrentPositionX+helpx+helpx,CurrentPositionY+helpy].name))
                                                                    {
                                                                        go2 = j;
                                                                        j = BuildingScript.PrefabArray.Length;
                                                                    }
                                                                }
                                                                if(go2 == 31 || go2 == 33 || go2 == 34 || go2 == 37 || go2 == 30)
                                                                {
                                                                    go = true;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                int go2 = -1;
                                                                for(int j = 0;j<BuildingScript.PrefabArray.Length;j++)
                                                                {
                                                                    if(CurrentPositionX+helpx+helpx >= 0 && CurrentPositionX+helpx+helpx < CityBuildScript.Width && BuildingScript.SquareList[CurrentPositionX+helpx+helpx,CurrentPositionY+helpy] && BuildingScript.PrefabArray[j].name.Equals(BuildingScript.SquareList[CurrentPositionX+helpx+helpx,CurrentPositionY+helpy].name))
                                                                    {
                                                                        go2 = j;
                                                                        j = BuildingScript.PrefabArray.Length;
                                                                    }
                                                                }
                                                                if(go2 == 31 || go2 == 35 || go2 == 36 || go2 == 37 || go2 == 30)
                                                                {
                                                                    go = true;
                                                                }
                                                            }
                                                            if(go)
                                                            {
                                                                CrossedObject = BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy];
                                                                CrosDir = new Vector2((float)helpx,(float)helpy);
                                                                Cros = true;
                                                                canMove = true;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Vehicule 2 enters from any cell, without a
                                                        // look-ahead.
                                                        CrossedObject = BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy];
                                                        CrosDir = new Vector2((float)helpx,(float)helpy);
                                                        Cros = true;
                                                        canMove = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // A granted step commits. The reached target becomes OldSpace,
                                    // the neighbour's object becomes the new target, and the cell
                                    // moves one step. The break leaves any remaining codes
                                    // untried. Example: at (2,3) with code 2, the car now heads
                                    // for SquareList[3,3], with CurrentPositionX 3.
                                    if(canMove)
                                    {
                                        OldSpace = WantedSpace;
                                        WantedSpace = BuildingScript.SquareList[CurrentPositionX+helpx,CurrentPositionY+helpy];
                                        CurrentPositionX += helpx;
                                        CurrentPositionY += helpy;
                                        randomlist.Remove(ran);
                                        break;
                                    }
                                    // Refused direction: drop it. When none remain, the car turns
                                    // back toward OldSpace at the fallback cell, which is the
                                    // arrival cell, or the cell of OldSpace if that was seen.
                                    // OldSpace stays as it is, so it now equals WantedSpace.
                                    randomlist.Remove(ran);
                                    if(randomlist.Count == 0)
                                    {
                                        WantedSpace = OldSpace;
                                        CurrentPositionX = OldX;
                                        CurrentPositionY = OldY;
                                        break;
                                    }
                                }
                                else if(Cros)
                                {
                                    if(CurrentPositionX + (int)CrosDir.x >= 0 && CurrentPositionY + (int)CrosDir.y >= 0 && CurrentPositionX + (int)CrosDir.x < CityBuildScript.Width && CurrentPositionY + (int)CrosDir.y < CityBuildScript.Height)
                                    {
                                        // Unity's object test treats a null or destroyed object
                                        // ahead as blocked.
                                        if(BuildingScript.SquareList[CurrentPositionX + (int)CrosDir.x,CurrentPositionY+(int)CrosDir.y])
                                        {
                                            CurrentPositionY += (int)CrosDir.y;
                                            CurrentPositionX += (int)CrosDir.x;
                                            OldSpace = WantedSpace;
                                            WantedSpace = BuildingScript.SquareList[CurrentPositionX,CurrentPositionY];
                                            // Crossing ends only when the new target is a
                                            // different object. Every cell of one object shares
                                            // one target position, so after an inner step the
                                            // parent is already within reach. The next step
                                            // therefore happens on the following frame, and the
                                            // car drives straight to the object beyond.
                                            if(CrossedObject != WantedSpace)
                                            {
                                                Cros = false;
                                                CrossedObject = null;
                                            }
                                            randomlist.Clear();
                                            break;
                                        }
                                        else
                                        {
                                            // The way ahead is blocked. CrosDir is reversed and
                                            // the car steps one cell back along it, staying in
                                            // crossing mode, so it heads back the way it came.
                                            CrosDir = -CrosDir;
                                            CurrentPositionY += (int)CrosDir.y;
                                            CurrentPositionX += (int)CrosDir.x;
                                            OldSpace = WantedSpace;
                                            WantedSpace = BuildingScript.SquareList[CurrentPositionX,CurrentPositionY];
                                            randomlist.Clear();
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // An off-grid cell ahead is handled the same way as an
                                        // empty one.
                                        CrosDir = -CrosDir;
                                        CurrentPositionY += (int)CrosDir.y;
                                        CurrentPositionX += (int)CrosDir.x;
                                        OldSpace = WantedSpace;
                                        WantedSpace = BuildingScript.SquareList[CurrentPositionX,CurrentPositionY];
                                        randomlist.Clear();
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // The neighbour holds OldSpace and is a different object from the
                                // current cell's, so it is not entered. Its cell becomes the
                                // fallback, so a dead end sends the car back there. If this
                                // removes the last code, the target and cell stay unchanged, and
                                // the search repeats next frame with a new shuffle.
                                OldX = CurrentPositionX+helpx;
                                OldY = CurrentPositionY + helpy;
                                randomlist.Remove(ran);
                            }
                        }
                        else
                        {
                            // Empty neighbour: drop the code. If it was the last one, the car
                            // falls back to OldSpace at OldX/OldY, as in the refused-step case.
                            randomlist.Remove(ran);
                            if(randomlist.Count == 0)
                            {
                                WantedSpace = OldSpace;
                                CurrentPositionX = OldX;
                                CurrentPositionY = OldY;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Off-grid direction. When none remain, the target and cell go back to
                        // the fallback, as on the other paths.
                        randomlist.Remove(ran);
                        if(randomlist.Count == 0)
                        {
                            WantedSpace = OldSpace;
                            CurrentPositionX = OldX;
                            CurrentPositionY = OldY;
                            break;
                        }
                    }
                }
			}
			else
			{
				// Not yet arrived: the parent moves straight toward WantedSpace at one world unit
				// per second, whatever the frame rate. At 60 frames per second a step is about
				// 0.017 units. Only a frame longer than 0.4 seconds, a step over 0.4 units, can
				// jump across the 0.2 radius.
				this.transform.parent.position += (WantedSpace.transform.position - this.transform.parent.position).normalized*Time.deltaTime;
				Quaternion rot = this.transform.parent.localRotation;
				// The heading is taken after this frame's step, from the new offset to the target.
				Vector3 normal = (WantedSpace.transform.position - this.transform.parent.position).normalized;
				// The larger component of the heading picks one of four z angles: +x gives 270, -x
				// gives 90, +y gives 0 and -y gives 180. Equal components choose the y heading.
				// Example: heading (0.8, 0.6) gives 270, and (-0.6, -0.8) gives 180.
				if(normal.x > 0)
				{
					if(normal.y > 0)
					{
						if(normal.x > normal.y)
						{
							rot.eulerAngles = new Vector3(0,0,270);
						}
						else
						{
							rot.eulerAngles = new Vector3(0,0,0);
						}
					}
					else
					{
						float help = -normal.y;
						if(normal.x > help)
						{
							rot.eulerAngles = new Vector3(0,0,270);
						}
						else
						{
							rot.eulerAngles = new Vector3(0,0,180);
						}
					}
				}
				else
				{
					float help = -normal.x;
					if(normal.y > 0)
					{
						if(help > normal.y)
						{
							rot.eulerAngles = new Vector3(0,0,90);
						}
						else
						{
							rot.eulerAngles = new Vector3(0,0,0);
						}
					}
					else
					{
						float help2 = -normal.y;
						if(help > help2)
						{
							rot.eulerAngles = new Vector3(0,0,90);
						}
						else
						{
							rot.eulerAngles = new Vector3(0,0,180);
						}
					}
				}
				// Setting eulerAngles on the copied local rotation replaces all three angles, so
				// any x or y tilt of the parent is reset to zero on every frame it moves.
				this.transform.parent.localRotation = rot;
			}
		}
	}
}
