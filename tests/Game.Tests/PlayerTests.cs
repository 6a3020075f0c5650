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
            // Engine.Reset destroys the pooled tween controllers a fresh process would not have.
            foreach (string field in new[] { "pool", "activeAnimationsTweens" })
                ((System.Collections.Generic.List<PRIDALIN.TweenController>)typeof(PRIDALIN.Animation2D).GetField(field,
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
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
        public void Game_ShowsTheFirstTurn_ItsIndicatorSlidesIn()
        {
            string printed;
            Assert.Equal(0, Run(out printed, "WheelRace", "140"));
            string active = ActiveObjects(printed);
            Assert.StartsWith("--- active objects after 140 frames ---", active);
            foreach (string root in new[] { "MainScreenAndPlayerSelect", "GameState", "GameInfo" })
                Assert.Contains("\n" + root + " (", active);
            // GameState.showTurn slides the turn indicator (on a blank material) from y 7 down to 0.
            Assert.Contains("[Log] Showturn started:0", printed);
            Assert.Matches(@"\nturnIndicator \(0\.0, [1-6]\.\d, 0\.0\)", active);
        }

        [Fact]
        public void AppFades_TintTheBlankQuadTheyStandOn()
        {
            string printed;
            Assert.Equal(0, Run(out printed, "MovieApp", "10"));
            // A blank fade stands on a blank quad, as a scene's does: no NullReferenceException every frame.
            Assert.DoesNotContain("ColorTweener", printed);
            var fader = UnityEngine.Object.FindObjectOfType<ZalteVio.Movies.MovieApp>().Fader;
            Assert.Equal(fader.CurrentColor, fader.GetComponent<Rapid.Sprites.SpriteQuad>().Tint);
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
