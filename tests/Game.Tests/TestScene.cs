using System;
using System.Collections.Generic;
using System.IO;
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;

namespace Game.Tests
{
    // Setup and teardown the app tests share: a fresh engine and clock, a Resources folder of the test's own,
    // the main camera; and the statics put back at the end.
    internal static class TestScene
    {
        public static void Begin()
        {
            Engine.Reset();
            PlayerPrefs.DeleteAll();
            SpriteDatabase.Current = new SpriteDatabase();
            AppScene.FrameTime(0.05f);
        }

        public static void End(string savedResources)
        {
            PlayerPrefs.DeleteAll();
            SpriteDatabase.Current = null;
            ResourceDatabase.Current = null;
            PoolCollector.Current = null;
            Engine.Reset();
            AppScene.StopTime();
            Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", savedResources);
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Engine.Step(0.05f);
        }

        // An empty folder (with the given subfolders) in the temp folder, for the test's Resources.
        public static string NewResources(string name, params string[] folders)
        {
            string dir = Path.Combine(Path.GetTempPath(), name + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string f in folders) Directory.CreateDirectory(Path.Combine(dir, f));
            return dir;
        }

        // The main camera, orthographic, 768 world units high.
        public static Camera MakeCamera(Vector3 position)
        {
            var cam = new GameObject("Camera");
            cam.tag = "MainCamera";
            var camera = cam.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 384;
            cam.transform.position = position;
            return camera;
        }

        public static void SpriteCameras(Camera camera)
        {
            SpriteDatabase.Current.SetCameras(new List<SpriteCameraSetting> { new SpriteCameraSetting(1f, camera) }, new[] { camera });
        }
    }
}
