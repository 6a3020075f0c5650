/*
 * A pooled bead whose sprite shows a filled look once ironed and a normal look otherwise. Its
 * sprite is cached with the other components, and returning it to the pool detaches and resets it.
 */
using UnityEngine;
using Rapid;
using Rapid.Unity;
using Rapid.Sprites;
using Sprite = Rapid.Sprites.Sprite;

namespace ZalteVio {
    
    public class Bead : PooledObject {
        private Sprite _sprite;
        public Sprite Sprite { get { return _sprite; } }
        public BeadBoard.BeadType BeadType;
        
        public void OnIroned() {
            _sprite.SetType(BeadType.Filled);
        }
        public void OnNormal() {
            _sprite.SetType(BeadType.Normal);
        }
        
        public override void DeSpawn()
        {
            base.DeSpawn();
            // Detaching first makes the zero local position a world-origin reset, ready for the
            // next spawn.
            transform.parent = null;
            transform.localPosition = Vector3.zero;
            
            Reserved = false;
        }
        
        public override void CacheComponents()
        {
            base.CacheComponents();
            _sprite = GetComponent<Sprite>();
        }
    }
}
