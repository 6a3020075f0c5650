/*
 * Runs the Game9 memory game through its first level and checks that clearing the board scores the
 * level and deals the second one. The constructor starts a test scene, builds a card resource
 * folder, sets the language, points the resources variable at that folder and adds a camera.
 * Dispose restores the saved variable and deletes the folder. Tap turns a card's world position
 * into a screen point, hands the game a pointer there and runs frames so the press registers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;
using Xunit;
using ZalteVio;
using ZalteVio.Movies;

namespace Game.Tests
{
    using static TestScene;

    // Movie app mini-games (MiniGame subclasses): Game9, the memory game with levels.
    public class AppsMiniGamesTests : IDisposable
    {
        /// <summary>
        /// Read before the constructor changes the variable, so Dispose can hand the old value to
        /// End.
        /// </summary>
        readonly string _savedResources = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
        readonly string _resources;

        public AppsMiniGamesTests()
        {
            Begin();
            _resources = AppsBookTests.CardsResources("AppsMiniGamesTests");
            AppScene.MakeLanguage();
            Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", _resources);
            SpriteCameras(MakeCamera(new Vector3(512, 384, -10)));
        }

        public void Dispose()
        {
            TestScene.End(_savedResources);
            Directory.Delete(_resources, true);
        }

        /// <summary>
        /// One frame runs with the pointer placed but not pressed; only then does its state become
        /// Start, and 15 more frames pass before the next tap.
        /// </summary>
        static void Tap(Game9 game, MemoryCard card)
        {
            var pointer = new InputPointer();
            pointer.Assign(Camera.main.WorldToScreenPoint(card.transform.position));
            game.AssignPointer(pointer);
            Run(1);
            pointer.State = ActionState.Start;
            Run(15);
        }

        [Fact]
        public void Game9_AClearedBoardScoresAndDealsTheNextLevel()
        {
            AppsBookTests.MakeCardPool();
            var firework = new GameObject("Firework");
            firework.AddComponent<PooledObject>();
            firework.SetActive(false);
            // StageSequence finds its fireworks by the pool id "Firework", so the pool is
            // registered before the stage is activated.
            PoolCollector.Current.Add(new Pool(firework, 0, 4, false, false, false, "Generic", false, false), null);
            var stage = new GameObject("Stage");
            // Kept inactive while its fields are filled, so Unity's activation callbacks on
            // StageSequence see them set.
            stage.SetActive(false);
            var sequence = stage.AddComponent<StageSequence>();
            sequence.TransitionHandle = new GameObject("Transition").transform;
            sequence.LevelWinText = new GameObject("LevelText").AddComponent<TextMesh>();
            sequence.FireworksSound = stage.AddComponent<AudioSource>();
            sequence.Fireworks = new List<PoolReference> { new PoolReference("Firework") };
            stage.SetActive(true);

            var go = new GameObject("Game9");
            go.SetActive(false);
            var game = go.AddComponent<Game9>();
            game.Background = new GameObject("Background");
            game.Items = new GameObject("Items");
            game.Board.CardPool.Id = "Card";
            game.Board.BoardHandle = go.transform;
            game.Board.CardSpacing = new Vector2(200, 200);
            game.Board.Height = 1;
            game.CardSet.CardTypes = new List<string> { "car", "truck" };
            // Levels and Widths are read per level: two pairs on a 4 x 1 board first, then one
            // pair on a 2 x 1 board.
            game.Levels = new List<int> { 2, 1 };
            game.Widths = new List<int> { 4, 2 };
            go.SetActive(true);

            // As the movie app starts a game: initialize, load, deal, start.
            game.InitializeGame();
            game.LoadGame();
            game.PostLoadGame();
            game.StartGame();
            foreach (MemoryPair pair in game.Board.Pairs)
                pair.Card1.PairImage.Size2 = pair.Card2.PairImage.Size2 = new Vector2(100, 100);
            Run(15);
            Assert.Equal(2, game.Board.Pairs.Count);

            // Walks a copy of the pair list, so the loop does not rely on the board's list staying
            // the same while cards are matched.
            foreach (MemoryPair pair in new List<MemoryPair>(game.Board.Pairs))
            {
                Tap(game, pair.Card1);
                Tap(game, pair.Card2);
                Assert.True(pair.GotPair);
            }
            Assert.True(game.Board.Win);

            // The cards turn back one by one, then the level screen shows the score: two pairs, no miss.
            Run(40);
            Assert.Equal("Level 1\nScore 200", sequence.LevelWinText.text);
            Run(40);
            // Level two: one pair on a 2 x 1 board.
            Assert.Single(game.Board.Pairs);
        }
    }
}
