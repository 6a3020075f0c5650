/*
 * Scene component holding sprite atlases and camera settings, with one static Instance.
 * CheckInitialized reuses the first collector found in the scene or creates a "[_Sprites_]" game
 * object carrying a new one. Dispose clears Instance and SpriteDatabase.Current together.
 */
using System.Collections.Generic;
using UnityEngine;
using Rapid.Collections;
using Rapid.IO;
using Rapid.Sprites;

namespace Rapid.Unity
{
    [ExecuteInEditMode]
    [AddComponentMenu("Rapid/Managers/Sprite Collector")]
    public class SpriteCollector : MonoBehaviour
    {
        public static SpriteCollector Instance = null;
        public bool DebugMessages = true;

        public bool ThrowExceptions = false;
        public int AtlasResolutionID = 0;

        public List<SpriteCameraSetting> SpriteCameraSettings = null;
        public List<SpriteAtlasAsset> Atlases = null;

        public static void CheckInitialized()
        {
            // Once set, Instance is returned at once without searching again.
            if (Instance != null)
                return;

            object[] mgrObjects = FindObjectsOfType(typeof(SpriteCollector));

            if (mgrObjects != null && mgrObjects.Length > 0)
                Instance = (SpriteCollector)mgrObjects[0];

            if (Instance == null)
            {
                // Ensures Instance is never null after CheckInitialized, even in a scene without a
                // collector.
                GameObject temp = new GameObject("[_Sprites_]");
                Instance = temp.AddComponent<SpriteCollector>();
            }
        }

        public static void Dispose()
        {
            Instance = null;
            SpriteDatabase.Current = null;
        }
    }
}
