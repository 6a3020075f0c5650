/*
 * Runs the app's content menu and the hidden-object game's scripts in scenes built by hand. The
 * constructor's Begin resets the engine, PlayerPrefs, the sprite database and a 0.05 s frame time;
 * End in Dispose clears them again and restores the resources variable kept in a field. The menu
 * test sets up scene parts, a cloud pool and a game prefab, then clicks buttons whose names carry
 * a game id. The hidden-object test wires the game, its star row and the night button, then
 * triggers the button through reflection.
 */
using System;
using System.Reflection;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using UnityEngine;
using Xunit;
using ZalteVio;
using ZalteVio.ToddlerGarage;
using GuiButton = Rapid.Unity.Gui.Button;

namespace Game.Tests
{
    using static TestScene;

    // Toddler garage app: the content menu's games behind the purchase lock, and the hidden-object
    // game's menu button and star row.
    public class ToddlerMoreTests : IDisposable
    {
        /// <summary>
        /// Read when the instance is built, before Begin runs, so End can put back whatever value
        /// the process had.
        /// </summary>
        readonly string _savedResources = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");

        public ToddlerMoreTests()
        {
            Begin();
        }

        public void Dispose()
        {
            TestScene.End(_savedResources);
        }

        // A game prefab's root, as the content menu finds it by its IGame.
        public class LoadedGame : MonoBehaviour, IGame
        {
            public int Loads, Unloads;
            public GameQuit OnQuit { get; set; }
            public string Name { get { return name; } }
            public void LoadGame() { Loads++; }
            public void UnloadGame() { Unloads++; }
            public void ResetGame() { }
            public void StartGame() { }
            public void Pause() { }
            public void UnPause() { }
            public void QuitGame() { }
            public void SetActive(bool active) { gameObject.SetActive(active); }
            public bool CanReceivePointers { get { return true; } }
            public bool AssignPointer(InputPointer pointer) { return false; }
            public void ReleasePointer(InputPointer pointer) { }
        }

        [Fact]
        public void ContentMenu_RefusesALockedGame_LoadsAFreeOneAfterTheFade_AndClosesIt()
        {
            AppScene.MakeLanguage();
            AppScene.MakeSceneParts();
            ResourceDatabase.Current = new ResourceDatabase();
            PoolCollector.Current = new PoolCollector();
            var cloud = new GameObject("Cloud");
            cloud.AddComponent<PooledObject>();
            cloud.SetActive(false);
            PoolCollector.Current.Add(new Pool(cloud, 0, 4, false, false, false, "Generic", false, false), null);
            var prefab = new GameObject("BeadGame");
            prefab.AddComponent<LoadedGame>();
            prefab.SetActive(false);
            // Registered under the path that the part of the button name after the colon
            // (BeadGame) leads to.
            Resources.Add("Games/BeadGame", prefab);
            new GameObject("App").AddComponent<ToddlerGarageApp>();

            var go = new GameObject("ContentMenu");
            // Kept inactive until the fields are set, because Unity defers Awake and OnEnable
            // until activation.
            go.SetActive(false);
            var menu = go.AddComponent<ToddlerContentMenu>();
            menu.MenuRoot = new GameObject("MenuRoot");
            menu.MainListener = go.AddComponent<AudioListener>();
            menu.Fader = AppScene.MakeFade(go);
            menu.SpriteAtlases = new string[0];
            menu.CloudPools = new[] { new PoolReference { Id = "Cloud" } };
            menu.GamesObjects = menu.MoviesObjects = new GameObject[0];
            menu.Sprites = new Rapid.Sprites.Sprite[0];
            go.SetActive(true);
            menu.OpenGamesMenu();

            // Unpaid, a game button carrying its lock icon only tells so.
            var locked = new GameObject("game2:BoardGame2").AddComponent<GuiButton>();
            // A child named lock marks the button as unpaid. Run(40) is 40 steps of 0.05 s, which
            // is 2 s, letting the menu's fade finish first.
            new GameObject("lock").transform.parent = locked.transform;
            Run(40);
            menu.OnClick(locked, default(WorldPointer));
            // The refusal surfaces as the error popup showing the localized purchase text, and the
            // game stays closed.
            Assert.Equal(LanguageDatabase.GetText("LockedItemsNeedsPurchase"), PopupDialog.ErrorInstance.Text.text);
            Run(40);
            Assert.False(menu.GameActive);
            Assert.True(menu.MenuRoot.activeSelf);

            menu.OnClick(new GameObject("game1:BeadGame").AddComponent<GuiButton>(), default(WorldPointer));
            Run(40);
            Assert.True(menu.GameActive);
            var game = UnityEngine.Object.FindObjectOfType<LoadedGame>();
            Assert.Equal(1, game.Loads);
            Assert.True(game.gameObject.activeSelf);
            Assert.False(menu.MenuRoot.activeSelf);

            // Closing unloads once and destroys the instance. Unity's overloaded == reports a
            // destroyed object as null, so the check uses game == null instead of Assert.Null.
            menu.CloseGame();
            Run(40);
            Assert.False(menu.GameActive);
            Assert.Equal(1, game.Unloads);
            Assert.True(game == null);
            Assert.True(menu.MenuRoot.activeSelf);
        }

        [Fact]
        public void HiddenObject_TheNightButtonStartsPlay_AndAFindLightsAStar()
        {
            var gameObj = new GameObject("HiddenObject");
            gameObj.SetActive(false);
            var game = gameObj.AddComponent<GameScript>();
            game.MainCamera = new GameObject("Camera").AddComponent<Camera>();
            // The button should move the camera from x = -150 to x = 0, keeping z at -3.
            game.MainCamera.transform.position = new Vector3(-150, 0, -3);
            game.Portriat = new GameObject("Portrait");
            game.Portriat.AddComponent<SpriteRenderer>();
            game.AllCharactherList = new UnityEngine.Sprite[3];
            game.PositionList2 = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                game.AllCharactherList[i] = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
                game.PositionList2[i] = new GameObject("Spot" + i).transform;
                game.PositionList2[i].gameObject.AddComponent<SpriteRenderer>().enabled = false;
            }
            var starsObj = new GameObject("Stars");
            var stars = starsObj.AddComponent<StarCheck>();
            stars.Game = gameObj;
            stars.ChildeList = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                stars.ChildeList[i] = new GameObject("Star" + i);
                stars.ChildeList[i].SetActive(false);
            }
            game.StarCheck = starsObj;

            var button = new GameObject("NightButton");
            button.AddComponent<AudioSource>();
            var menu = button.AddComponent<ZalteVio.ToddlerGarage.MenuScript>();
            menu.ButtonObject = button;
            menu.GameObj = gameObj;
            menu.NigthHidden = true;
            // OnMouseDown is a non-public Unity message, so the test calls it through reflection
            // instead of simulating a click.
            typeof(ZalteVio.ToddlerGarage.MenuScript).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(menu, null);
            Assert.True(game.NigthMode);
            Assert.False(game.InMEnu);
            Assert.Equal(new Vector3(0, 0, -3), game.MainCamera.transform.position);
            // A new target, other than the last one, shown on the portrait.
            Assert.NotEqual(0, game.ID);
            Assert.Same(game.AllCharactherList[game.ID], game.Portriat.GetComponent<SpriteRenderer>().sprite);

            // The target is found: its marker shows and the star row gets its first star.
            game.PositionList2[game.ID].GetComponent<SpriteRenderer>().enabled = true;
            // The flag is read on the next frame: one Run lights only the first star and raises
            // the score from 0 to 1.
            stars.AddStar = true;
            Run(1);
            Assert.True(stars.ChildeList[0].activeSelf);
            Assert.False(stars.ChildeList[1].activeSelf);
            Assert.Equal(1, game.score);
            int found = game.ID;
            // Each call must pick a target other than the one just found.
            game.NewPersoneToFind();
            Assert.NotEqual(found, game.ID);
        }
    }
}
