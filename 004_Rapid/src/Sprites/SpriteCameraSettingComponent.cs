/*
 * Attaches a serializable SpriteCameraSetting to a GameObject so it can be edited in the
 * Inspector.
 */
using UnityEngine;

namespace Rapid.Sprites {
    public sealed class SpriteCameraSettingComponent : MonoBehaviour {
        public SpriteCameraSetting Settings;
    }
}
