/*
 * A pooled colour tween that also drifts its object by MoveAmount, at a speed that falls as the
 * tween advances. Spawning plays the tween; despawning unreserves and hides the object.
 */
using Rapid;
using Rapid.Unity;
using Rapid.Unity.Behaviours;
using UnityEngine;

namespace ZalteVio {
    public class MoveFadeOut : ColorTweener, IPooled {
        public Vector3 MoveAmount = Vector3.zero;

        public bool Reserved { get; set; }

        public bool IsRecycable { get { return !Reserved && !Active; } }

        public byte Priority { get { return 128; } }


        protected override void Awake() {
            base.Awake();
            Reserved = false;
        }
        protected override void OnEnable() {
            _transform = _transform ?? GetComponent<Transform>();

            base.OnEnable();
        }

        public override void Spawn()  {
            base.Spawn();
            Play();
        }
        public override void DeSpawn() {
            Reserved = false;
            SetActive(false);
        }
        

        public override void OnAnimate() {
            base.OnAnimate();

            var p = transform.position;
            // The step scales with 1 - Sample(). Example: at sample 0.25, MoveAmount (4, 8) gives
            // (3, 6) times the frame time. Only x and y move; z is kept.
            var m = MoveAmount * (1f - Tweener.Sample()) * RTime.SmoothDelta;

            p.x += m.x;
            p.y += m.y;

            transform.position = p;
        }

    }
}
