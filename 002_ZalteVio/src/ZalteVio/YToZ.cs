/*
 * Each frame sets z to Offset + y * Scale; for example, y 2, Scale 1 and Offset 0 give z 2.
 */
using UnityEngine;
using Rapid;
using Rapid.Unity;

namespace ZalteVio {
	public class YToZ : MonoExtended {

        public float Offset;
        public float Scale = 1f;

        void Update() {
		    var pos = transform.position;
            pos.z = Offset + pos.y * Scale;
            transform.position = pos;
	    }

	}
}
