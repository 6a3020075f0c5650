/*
 * Pooled cloud that drifts right at a random speed while bobbing vertically around its spawn
 * height, then despawns after travelling TravelDistance. Spawn picks a random speed, bob frequency
 * and bob amplitude, and records the start height and end x.
 */
using Rapid;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio
{
    public class CloudX : PooledObject
    {
        public float TravelDistance = 100.0f;
        public float MinSpeedX = 2.0f;
        public float MaxSpeedX = 4.0f;

        private float _anchorY;
        private float _endX;
        private float _speedX = 40.0f;

        private double _freq = 0.6;
        private float _sinAmount = 20.0f;

        public override void Spawn()
        {
            base.Spawn();
            _speedX = Random.Range(MinSpeedX, MaxSpeedX);

            var pos = transform.localPosition;
            _endX = pos.x + TravelDistance;
            _anchorY = pos.y;
            _freq = Random.Range(0.3f, 0.8f);
            _sinAmount = Random.Range(10f, 18f);
        }

        private void Update()
        {
            var delta = RTime.SmoothDelta;
            // The phase comes from the shared time since startup, so clouds differ only by their
            // frequency, not by when they spawned.
            var sin = Mathr.LerpInOut((float) (RTime.TimeSinceStartup*_freq));
            var pos = transform.localPosition;

            pos.x += _speedX*delta;
            pos.y = _anchorY + (Mathr.Sin(sin)*_sinAmount);

            transform.localPosition = pos;

            // E.g. a cloud spawned at x 300 with TravelDistance 100 despawns once it passes x 400.
            if (pos.x > _endX)
            {
                DeSpawn();
            }
        }
    }
}
