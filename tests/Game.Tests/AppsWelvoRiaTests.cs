/*
 * Checks the WelvoRia app's locks against its store: buying, restoring and the reactivate button.
 * The constructor builds an active app with one lock, a free movie, a paid movie and a store that
 * starts switched off, along with the camera, language, movie, loader and popup objects it needs.
 * The billing class GoogleIAB answers every purchase as unpaid until a test sets PayPurchases.
 * Tests click through a name-only clickable or call the store directly, run frames, then read
 * IsPurchased, the lock's active state and each movie's Locked flag.
 */
using System;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using UnityEngine;
using Xunit;
using ZalteVio;
using ZalteVio.Movies;
using ZalteVio.WelvoRia;

namespace Game.Tests
{
    using static TestScene;

    // WelvoRia app (002 WelvoRia/): locks, purchase and restore over the billing stand-in, which answers
    // unpaid unless the test pays.
    public class AppsWelvoRiaTests : IDisposable
    {
        /// <summary>
        /// The one product the store offers; once bought, it unlocks the app.
        /// </summary>
        const string Sku = "welvoria_unlock_swe";

        readonly WelvoRiaApp _app;
        readonly GameObject _lock;
        readonly MovieInfo _free, _paid;

        /// <summary>
        /// A click target that carries nothing but a name, such as reactivate or movie2.
        /// </summary>
        class Clickable : IGuiClickable
        {
            public Clickable(string name) { Name = name; }
            public string Name { get; private set; }
            public void OnInput() { }
            public void OnClick() { }
        }

        public AppsWelvoRiaTests()
        {
            Engine.Reset();
            // Clears the billing class's state, which Dispose also does, so purchases from another
            // test don't count here.
            GoogleIAB.Reset();
            // The store needs a network: the test plays one on any machine.
            Application.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            PlayerPrefs.DeleteAll();
            SpriteDatabase.Current = new SpriteDatabase();

            var cam = new GameObject("Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>().orthographic = true;
            new GameObject("Language").AddComponent<Rapid.Unity.Localization.LanguageDatabase>();
            new GameObject("MovieLinker").AddComponent<MovieLinker>();
            // Relies on PopupLoader.Instance being set by the time AddComponent returns; the
            // loader then animates with the EaseAnimator2 on its own object.
            new GameObject("Loader").AddComponent<EaseAnimator2>().gameObject.AddComponent<PopupLoader>().Animator =
                PopupLoader.Instance.GetComponent<EaseAnimator2>();
            // One normal and one error popup, each set up inactive and then switched on.
            foreach (bool error in new[] { false, true })
            {
                var popup = new GameObject("Popup");
                popup.SetActive(false);
                var dialog = popup.AddComponent<PopupDialog>();
                dialog.IsError = error;
                dialog.Text = new GameObject("Text").AddComponent<TextMesh>();
                dialog.Text.gameObject.AddComponent<MeshRenderer>();
                dialog.Animator = popup.AddComponent<EaseAnimator2>();
                popup.AddComponent<Scale9Quad>();
                popup.SetActive(true);
            }

            var root = new GameObject("WelvoRia");
            root.SetActive(false);
            _app = root.AddComponent<WelvoRiaApp>();
            _app.BgQuad = new GameObject("Bg").AddComponent<SpriteQuad>();
            _app.BgQuad.renderer.material.mainTexture = new Texture2D(64, 48);
            _app.TopKuliss = new GameObject("Top").AddComponent<SpriteQuad>();
            _app.BottomKuliss = new GameObject("Bottom").AddComponent<SpriteQuad>();
            _app.Music = root.AddComponent<AudioSource>();
            _lock = new GameObject("Lock");
            _app.Locks = new[] { _lock };
            // One free movie and one paid movie; the paid one's Locked flag follows the purchase
            // state.
            _free = new MovieInfo { Id = "episode1", Free = true };
            _paid = new MovieInfo { Id = "episode2" };
            _app.Movies = new[] { _free, _paid };
            _app.Store = new GameObject("Store").AddComponent<WelvoRiaStore>();
            _app.Store.Skus = new[] { Sku };
            // The store starts switched off; a test or a restore turns it on.
            _app.Store.SetActive(false);
            root.SetActive(true);
            // One frame runs with everything in place before the test body starts.
            Engine.Step(0.05f);
        }

        public void Dispose()
        {
            GoogleIAB.Reset();
            PlayerPrefs.DeleteAll();
            SpriteDatabase.Current = null;
            Rapid.Unity.Localization.LanguageDatabase.Current = null;
            Engine.Reset();
        }

        [Fact]
        public void Unpaid_StaysLocked_APaidPurchaseUnlocks()
        {
            Assert.False(WelvoRiaApp.IsPurchased);
            Assert.True(_lock.activeSelf);
            Assert.False(_free.Locked);
            Assert.True(_paid.Locked);

            // The store is switched on and given time to come up before buying.
            _app.Store.SetActive(true);
            Run(2);
            _app.Store.Purchase(Sku);
            Run(2);
            // An unpaid answer leaves everything locked and leaves the store idle.
            Assert.False(WelvoRiaApp.IsPurchased);
            Assert.True(_lock.activeSelf);
            Assert.True(_paid.Locked);
            Assert.False(_app.Store.InUse);

            // Now the billing class pays, so the same purchase unlocks the lock and the paid
            // movie.
            GoogleIAB.PayPurchases = true;
            _app.Store.Purchase(Sku);
            Run(2);
            Assert.True(WelvoRiaApp.IsPurchased);
            Assert.False(_lock.activeSelf);
            Assert.False(_paid.Locked);
        }

        [Fact]
        public void Restore_UnlocksOnlyWhatTheStoreOwns()
        {
            _app.Store.SetActive(true);
            Run(2);
            _app.Store.RestorePurchases();
            Run(2);
            Assert.False(WelvoRiaApp.IsPurchased);

            // Bought on another install, unheard by this one's store: the billing service now lists it.
            _app.Store.SetActive(false);
            // The purchase goes straight to the billing class while paying is on, then paying is
            // turned off so that only a restore can find it.
            GoogleIAB.PayPurchases = true;
            GoogleIAB.purchaseProduct(Sku);
            GoogleIAB.PayPurchases = false;
            Run(2);
            // The switched-off store hears nothing, so the app stays unpaid.
            Assert.False(WelvoRiaApp.IsPurchased);

            // An inactive store is switched on by the restore.
            _app.Store.RestorePurchases();
            Run(3);
            // The restore finds the owned product and unlocks the app.
            Assert.True(WelvoRiaApp.IsPurchased);
        }

        [Fact]
        public void ReactivateButton_RunsARestoreThatEndsWhenTheStoreIsIdle()
        {
            // Reactivate is clicked with nothing owned.
            _app.OnClick(new Clickable("reactivate"), default(WorldPointer));
            Run(4);
            // The store was switched on, asked for the owned products, found none and switched off again.
            Assert.True(_app.Store.HasRecievedProducts);
            Assert.False(_app.Store.Active);
            Assert.False(WelvoRiaApp.IsPurchased);
            Assert.True(_lock.activeSelf);
            // The restore is over, so pointers reach the app again.
            Assert.False((bool)typeof(WelvoRiaApp).GetField("_isRestoring", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(_app));
        }

        // Bought on another install: "reactivate" restores it, and the locks and the paid movie open at once.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReactivateButton_WithAPurchaseOwned_Unlocks(bool sprak)
        {
            // The click goes through IGuiEventReciever, so either app type can take it.
            IGuiEventReciever app = _app;
            if (sprak)
            {
                // The first app is switched off and WelvoRiaApp.Instance cleared; a
                // WelvoRiaAppSprak built from the same quads, music, locks, movies and store then
                // handles the click.
                _app.gameObject.SetActive(false);
                WelvoRiaApp.Instance = null;
                var root = new GameObject("WelvoRiaSprak");
                root.SetActive(false);
                var other = root.AddComponent<WelvoRiaAppSprak>();
                other.BgQuad = _app.BgQuad;
                other.TopKuliss = _app.TopKuliss;
                other.BottomKuliss = _app.BottomKuliss;
                other.Music = _app.Music;
                other.Locks = _app.Locks;
                other.Movies = _app.Movies;
                other.Store = _app.Store;
                root.SetActive(true);
                app = other;
            }
            // The product is owned before the click, bought without the store hearing of it.
            GoogleIAB.PayPurchases = true;
            GoogleIAB.purchaseProduct(Sku);
            GoogleIAB.PayPurchases = false;
            Run(2);

            app.OnClick(new Clickable("reactivate"), default(WorldPointer));
            Run(4);
            Assert.True(WelvoRiaApp.IsPurchased);
            Assert.False(_lock.activeSelf);
            Assert.False(_paid.Locked);
        }

        [Fact]
        public void ALockedMovie_DoesNotPlayWhileUnpaid()
        {
            // movie2 is clicked while the app is unpaid; after 20 runs nothing is playing and the
            // movie is still locked.
            _app.OnClick(new Clickable("movie2"), default(WorldPointer));
            Run(20);
            Assert.False(MovieLinker.Instance.IsPlaying);
            Assert.True(_paid.Locked);
        }
    }
}
