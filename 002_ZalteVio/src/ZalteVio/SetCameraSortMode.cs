/*
 * Sets the sibling camera's transparency sort mode from SortMode once, on Awake.
 */
using UnityEngine;

namespace ZalteVio {
public class SetCameraSortMode : MonoBehaviour {
    public TransparencySortMode SortMode;
    void Awake(){	
        GetComponent<Camera>().transparencySortMode = SortMode;
    }
}
}
