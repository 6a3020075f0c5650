/*
 * Holds a list of EaseAnimation2 for lookup by index, which gives null when out of range, or by
 * name, which returns the first match or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Rapid.Unity {
    public class EaseAnimationCollection2 : ScriptableObject {
        public List<EaseAnimation2> Animations;

        public EaseAnimation2 GetAnimation(int index) {
            return (index >= 0 && index < Animations.Count) ? Animations[index] : null;
        }

        public EaseAnimation2 GetAnimation(string name) {
            foreach (var anim in Animations) {
                if (anim.Name == name) return anim;
            }
            return null;
        }

        public List<EaseAnimation2>.Enumerator GetEnumerator() {
            // Lets foreach run over the collection itself.
            return Animations.GetEnumerator();
        }
    }
}
