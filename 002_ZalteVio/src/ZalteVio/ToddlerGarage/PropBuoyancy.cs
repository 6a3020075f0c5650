/*
 * Bobs a pooled prop up and down around the position given to Init, using the sine of accumulated
 * smooth time. Init must run before the first Update, since Update reads _parent.
 */
using System;
using Rapid;
using UnityEngine;
using Rapid.Unity;

namespace ZalteVio.ToddlerGarage {
    public class PropBuoyancy : PooledObject {
        public double BobSpeed = 5;
        public float BobAmount = .25f;
        
        private Vector3 _pos = Vector3.zero;
        private double _bob;
        private Vector3 _upVector = Vector3.up;
        [HideInInspector]
        public float CurrentSin;
        
        private Transform _parent;

        public void Init(Vector3 pos) {
            transform.position = pos;
            _pos = transform.localPosition;
            
            _upVector = Vector3.up * BobAmount;
            _bob = 0;

            // The bob offset is turned into the parent's local space so it stays along world up,
            // and without a parent the prop's own transform is used.
            _parent = transform.parent ?? transform;
        }
        
        
        private void Update() {
            _bob += RTime.SmoothDelta;
            
            // CurrentSin runs from -1 to 1, so the offset spans ±BobAmount; with BobSpeed 5 a full
            // cycle takes about 2π/5 ≈ 1.26 seconds.
            CurrentSin = (float)Math.Sin( _bob * BobSpeed );
            
            _transform.localPosition = _pos +
                                       _parent.InverseTransformDirection( _upVector * CurrentSin );
        }
    }
}
