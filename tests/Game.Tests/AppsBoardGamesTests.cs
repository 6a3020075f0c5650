using System;
using System.Collections.Generic;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using UnityEngine;
using Xunit;
using ZalteVio;
using ZalteVio.BoardGames;

namespace Game.Tests
{
    using static TestScene;

    // Board-game hub (IndiaGameApp, BoardGamesStore on the billing stand-in): the free game opens, the
    // others load by scene name only once paid.
    public class AppsBoardGamesTests : IDisposable
    {
        /// <summary>
        /// The store's only SKU; the restore test also buys it straight through GoogleIAB.
        /// </summary>
        const string Sku = "boardgames_unlock";

        readonly string _savedResources = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
        readonly IndiaGameApp _app;

        public AppsBoardGamesTests()
        {
            Begin();
            GoogleIAB.Reset();
            // The store needs a network: the test plays one on any machine.
            Application.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            ResourceDatabase.Current = new ResourceDatabase();
            PoolCollector.Current = new PoolCollector();
            AppScene.MakeLanguage();
            AppScene.MakeSceneParts();
            AppScene.MakeParentLock();

            var lockIcon = new GameObject("LockIcon");
            lockIcon.AddComponent<SpriteEdit>();
            lockIcon.AddComponent<PooledObject>();
            // Kept inactive as a prefab asset is; LockIconPool.Id at 516 names this "LockIcon"
            // pool.
            lockIcon.SetActive(false);
            PoolCollector.Current.Add(new Pool(lockIcon, 0, 8, false, false, false, "Generic", false, false), null);

            var root = new GameObject("IndiaGameApp");
            root.SetActive(false);
            _app = root.AddComponent<IndiaGameApp>();
            var storeGo = new GameObject("Store");
            // The store stays off until a test switches it on, so the constructor's four frames
            // run without it.
            storeGo.SetActive(false);
            _app.Store = storeGo.AddComponent<BoardGamesStore>();
            _app.Store.Skus = new[] { Sku };
            _app.Music = root.AddComponent<AudioSource>();
            _app.MainAnimator = AppScene.MakeAnimator(new GameObject("Main"));
            _app.SecondAnimator = AppScene.MakeAnimator(new GameObject("Second"));
            _app.AppFade = AppScene.MakeFade(root);
            _app.PurchaseText = new GameObject("Price").AddComponent<TextMesh>();
            _app.PurchaseButton = new GameObject("Purchase");
            _app.PurchaseButtonLight = new GameObject("PurchaseLight");
            _app.Locks = new[] { new GameObject("Lock") };
            // Lock icons are counted as the active children of these two game objects.
            _app.GameList = new[] { new GameObject("Game1"), new GameObject("Game2") };
            _app.LockIconPool.Id = "LockIcon";
            root.SetActive(true);
            Run(4);
        }

        public void Dispose()
        {
            GoogleIAB.Reset();
            TestScene.End(_savedResources);
        }

        void Click(string name)
        {
            _app.OnClick(new AppScene.Clickable(name), default(WorldPointer));
        }

        void PassParentLock()
        {
            // Reads the code the popup shows and enters it, which passes the gate.
            AppScene.EnterCode(ParentLockedPopup.Instance, AppScene.ShownDigits(ParentLockedPopup.Instance));
        }

        // The scene a game button asks for once the app has faded out.
        string Opened(string button)
        {
            // Both fields are cleared first, so an earlier click cannot show up in the result.
            Engine.RequestedLevel = null;
            _app.LevelName = null;
            Click(button);
            // The fade takes a second.
            Run(30);
            return Engine.RequestedLevel;
        }

        static int LockIcons(GameObject game)
        {
            int shown = 0;
            foreach (Transform icon in game.transform)
                if (icon.gameObject.activeSelf) shown++;
            return shown;
        }

        [Fact]
        public void LockedGames_OpenOnlyAfterAPaidPurchase()
        {
            // The first game button is free, so it opens even before any purchase.
            Assert.Equal("India_FlyGame", Opened("btn_game1"));
            Assert.Null(Opened("btn_game2"));
            // Every game but the free first one carries a lock icon.
            Assert.Equal(0, LockIcons(_app.GameList[0]));
            Assert.Equal(1, LockIcons(_app.GameList[1]));

            _app.Store.SetActive(true);
            Run(2);
            Click("purchase");
            PassParentLock();
            Run(4);
            Assert.False(IndiaGameApp.IsPurchased);
            Assert.Null(Opened("btn_game5"));

            // Payment is switched on, and four frames run before the next purchase click.
            GoogleIAB.PayPurchases = true;
            Run(4);
            Click("purchase");
            PassParentLock();
            Run(4);
            Assert.True(IndiaGameApp.IsPurchased);
            Assert.False(_app.Locks[0].activeSelf);
            Assert.Equal(0, LockIcons(_app.GameList[1]));
            Assert.Equal("India_PoliceGame", Opened("btn_game5"));
        }

        [Fact]
        public void ReactivateButton_RestoresWhatTheStoreOwns()
        {
            GoogleIAB.PayPurchases = true;
            // Bought directly with payment on, then switched off, so the store owns the SKU but
            // the app has not been told.
            GoogleIAB.purchaseProduct(Sku);
            GoogleIAB.PayPurchases = false;
            Run(2);
            Assert.False(IndiaGameApp.IsPurchased);

            Click("reactivate");
            PassParentLock();
            // The restore goes through the parent lock and needs six frames before IsPurchased is
            // set.
            Run(6);
            Assert.True(IndiaGameApp.IsPurchased);
        }
    }
}
