using System;
using System.IO;
using Rapid.Unity.Gui;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The start (player/): a root named on the command line is made as a scene would hold it, run for some
    // frames with scripted taps, and its log and active objects printed.
    public class PlayerTests : IDisposable
    {
        readonly string _savedResources = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
        readonly TextWriter _savedOut = Console.Out;

        public PlayerTests()
        {
            Engine.Reset();
            // The player starts as a fresh process would: no hit mask or selection left by earlier tests' screens.
            Control.HitMask = -1;
            Control.LastSelectedControl = null;
            PlayerPrefs.DeleteAll();
            Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", AppScene.ShippedResources());
        }

        public void Dispose()
        {
            Console.SetOut(_savedOut);
            PlayerPrefs.DeleteAll();
            Engine.Reset();
            Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", _savedResources);
        }

        static int Run(out string printed, params string[] args)
        {
            var output = new StringWriter();
            Console.SetOut(output);
            int code = global::Player.Main(args);
            printed = output.ToString();
            return code;
        }

        static string ActiveObjects(string printed)
        {
            int at = printed.IndexOf("--- active objects after", StringComparison.Ordinal);
            Assert.True(at >= 0, printed);
            return printed.Substring(at);
        }

        [Fact]
        public void App_StartsWithItsRuntimeLanguageAndInputHub_AndATapReachesItsButton()
        {
            string printed;
            Assert.Equal(0, Run(out printed, "ToddlerGarageApp", "20", "512,384@5"));
            string active = ActiveObjects(printed);
            foreach (string root in new[] { "RapidRuntime", "LanguageDatabase", "ToddlerGarageApp", "InputHub", "Main Camera" })
                Assert.Contains("\n" + root + " (", "\n" + active);
            // The tap goes InputHub -> app -> Control.AssignPointer -> the scene's CarButton, whose receiver the scene links.
            Assert.Contains("[Error] Button CarButton has no reciever.", printed.Substring(0, printed.Length - active.Length));
        }

        [Fact]
        public void Game_RunsItsFramesAndListsItsRoots()
        {
            string printed;
            Assert.Equal(0, Run(out printed, "DiceRace", "30", "512,384@3;512,384@12"));
            string active = ActiveObjects(printed);
            Assert.StartsWith("--- active objects after 30 frames ---", active);
            foreach (string root in new[] { "DiceManager", "AIManager", "FortuneWheel" })
                Assert.Contains("\n" + root + " (", active);
        }

        [Theory]
        [InlineData("NoSuchRoot")]
        [InlineData("")]
        public void UnknownRoot_PrintsTheRootsAndFails(string root)
        {
            string printed;
            int code = root.Length == 0 ? Run(out printed) : Run(out printed, root);
            Assert.NotEqual(0, code);
            Assert.Contains("usage: player <Root>", printed);
            Assert.Contains(" MovieApp ", printed);
            Assert.DoesNotContain("--- active objects", printed);
        }
    }
}
