/*
 * Exposes Unity's global random generator through a lazily created shared instance; Dispose drops
 * it so the next Current makes a new one.
 */
using System;

namespace Rapid.Collections {
    // Replacement for System.Random that uses the Unity random
    public sealed class UnityRandomizer : IRandomNumberGenerator {
        internal static UnityRandomizer _instance = null;
        public static UnityRandomizer Current {
            get {
                _instance = _instance ?? new UnityRandomizer();
                return _instance;
            }
        }

        public static void Dispose() {
            _instance = null;
        }

        public int Seed {
            get { return UnityEngine.Random.seed; }
            set { UnityEngine.Random.seed = value; }
        }

        /// <summary>
        /// Unity's int Range excludes its maximum, so max + 1 makes both ends inclusive.
        /// </summary>
        public int Range(int min, int max) { return UnityEngine.Random.Range(min, max + 1); }
        public float Range(float min, float max) { return UnityEngine.Random.Range(min, max); }
    }
}
