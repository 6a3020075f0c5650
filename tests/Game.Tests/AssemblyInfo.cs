using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in's state (scene, time, input) is shared: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    internal static class TestData
    {
        // A test run keeps its PlayerPrefs and data folders in a fresh folder of its own, never the player's.
        [ModuleInitializer]
        internal static void UseOwnFolder()
        {
            string folder = Directory.CreateTempSubdirectory("UnityStandInTests").FullName;
            Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", folder);
            AppDomain.CurrentDomain.ProcessExit += delegate { Directory.Delete(folder, true); };
        }
    }
}
