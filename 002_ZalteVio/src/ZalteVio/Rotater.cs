/*
 * Spins the transform about Axis by Speed degrees per smoothed second, in the space chosen by
 * SimSpace.
 */
using Rapid;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio {
public class Rotater : MonoExtended {
    public Space SimSpace;
    public float Speed = 10;
    public Vector3 Axis = new Vector3(0, 0, 1f);
	
    void Update () {
        Vector3 dir = Axis * (Speed * RTime.SmoothDelta);
        transform.Rotate(dir, SimSpace);
	}
}
}
