/*
 * Every 2.6 seconds spawns a cloud from the next pool in turn at x 300 and a random y between -600
 * and -150. The pools are initialized in Start and reset when the component is disabled.
 */
using Rapid;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio
{
    public class CloudSpawner : MonoExtended
    {
        public PoolReference[] CloudPools;
        public Transform StartPoint;
        public Transform EndPoint;

        private int _lastCloudPool;
        private float _cloudSpawnTimer;

        private void Update()
        {
            _cloudSpawnTimer += RTime.Delta;

            if (_cloudSpawnTimer > 2.6f)
            {
                CloudPools[_lastCloudPool].Spawn(new Vector3(300, Random.Range(-600f, -150f), 0));

                // Wraps back to the first pool, so with three pools the order is 0, 1, 2, 0, and
                // so on.
                _lastCloudPool++;

                if (_lastCloudPool >= CloudPools.Length)
                {
                    _lastCloudPool = 0;
                }
                _cloudSpawnTimer = 0;
            }
        }

        private void Start()
        {
            foreach (var pool in CloudPools)
            {
                pool.Initialize();
            }
        }

        private void OnDisable()
        {
            foreach (var pool in CloudPools)
            {
                pool.ResetPool();
            }
        }
    }
}
