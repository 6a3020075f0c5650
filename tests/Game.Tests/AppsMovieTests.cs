/*
 * Drives the movie app's purchase, restore and streaming paths on a scene built in the
 * constructor. The constructor resets billing, reports a network, and makes the language, scene
 * parts and parental lock. It then wires an inactive MovieStore with one SKU, a funpack screen
 * mapping that SKU to movie2 and game2, a store start screen whose lock tracks game2, and a
 * MovieApp holding them all, running four frames before any test. Tests buy through the billing
 * service, restore through the parental code, stream through MovieLinker, and download through
 * FileStreamer from a one-shot TCP server on the loopback address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Behaviours;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using UnityEngine;
using Xunit;
using ZalteVio;
using ZalteVio.Movies;
using Sprite = Rapid.Sprites.Sprite;

namespace Game.Tests
{
    using static TestScene;

    // Movie app (MovieApp, MovieStore on the billing stand-in, funpacks, parental lock) and streaming
    // (MovieLinker), on a scene built as the app's would be.
    public class AppsMovieTests : IDisposable
    {
        /// <summary>
        /// The one SKU shared by the store, the funpack and BuyElsewhere, so buying it is what
        /// unlocks movie2 and game2.
        /// </summary>
        const string Sku = "funpack_1";

        readonly string _savedResources = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
        readonly MovieApp _app;
        readonly MovieStore _store;
        readonly ParentLockedPopup _lock;
        readonly GameObject _storeLock;
        readonly MovieInfo _movie;

        public AppsMovieTests()
        {
            Begin();
            GoogleIAB.Reset();
            // The store needs a network: the test plays one on any machine.
            Application.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            AppScene.MakeLanguage();
            AppScene.MakeSceneParts();
            _lock = AppScene.MakeParentLock();

            var storeGo = new GameObject("Store");
            // Built inactive; the purchase test turns it on itself.
            storeGo.SetActive(false);
            _store = storeGo.AddComponent<MovieStore>();
            _store.Skus = new[] { Sku };

            var funpacks = new GameObject("Funpacks");
            funpacks.SetActive(false);
            var screen = funpacks.AddComponent<FunpackScreen>();
            screen.Root = new GameObject("FunpackRoot");
            screen.Funpacks = new[] { new Funpack { StoreId = "pack1", AndroidSkuId = Sku, MovieIds = new[] { "movie2" }, UnlockIds = new[] { "game2" } } };
            funpacks.SetActive(true);

            var startGo = new GameObject("StoreStart");
            startGo.SetActive(false);
            var start = startGo.AddComponent<StoreStartScreen>();
            start.Store = _store;
            _storeLock = new GameObject("Lock2");
            start.Locks = new[] { _storeLock };
            // LockIds matches the funpack's UnlockIds, so _storeLock hides once the pack is owned.
            start.LockIds = new[] { "game2" };
            start.AllLock = new GameObject("AllLock");
            start.UnlockAllId = "all";

            var root = new GameObject("MovieApp");
            root.SetActive(false);
            _app = root.AddComponent<MovieApp>();
            _app.Store = _store;
            _app.StoreStartScreen = start;
            _app.Music = root.AddComponent<AudioSource>();
            _app.StoreScreen = new GameObject("StoreScreen");
            _app.MainAnimator = AppScene.MakeAnimator(new GameObject("Main"));
            _app.SecondAnimator = AppScene.MakeAnimator(new GameObject("Second"));
            _app.MainOptions = new GameObject("Options").AddComponent<ScrollList>();
            _app.TopKuliss = new GameObject("Top").AddComponent<SpriteQuad>();
            _app.BottomKuliss = new GameObject("Bottom").AddComponent<SpriteQuad>();
            _app.ScrollPageLeft = new GameObject("Left").AddComponent<Sprite>();
            _app.ScrollPageRight = new GameObject("Right").AddComponent<Sprite>();
            _app.ScrollGamePageLeft = new GameObject("GameLeft").AddComponent<Sprite>();
            _app.ScrollGamePageRight = new GameObject("GameRight").AddComponent<Sprite>();
            // A fresh PoolCollector is set before the games screen's lock icon pool is created.
            PoolCollector.Current = new PoolCollector();
            _app.GamesScreen = MiniGamesATests.Inactive<GamesScreen>("Games");
            _app.GamesScreen.Games = new ZalteVio.Movies.GameInfo[0];
            _app.GamesScreen.LockIconPool = MiniGamesATests.Pool<PooledObject>("LockIcon");
            root.SetActive(true);
            // The menu's opening animation ends before a click counts.
            Run(4);

            // movie2 is the movie the funpack names; each test reads its lock through UpdateState
            // after a purchase or restore.
            _movie = new MovieInfo { Id = "movie2" };
        }

        public void Dispose()
        {
            GoogleIAB.Reset();
            End(_savedResources);
        }

        [Fact]
        public void LockedMovie_StaysLockedUntilAPaidPurchase()
        {
            _store.SetActive(true);
            Run(2);
            _movie.UpdateState();
            Assert.True(_movie.Locked);
            Assert.True(_storeLock.activeSelf);

            // Without PayPurchases the billing service does not pay, so the movie stays locked and
            // no product counts as unlocked.
            _store.Purchase(Sku);
            Run(2);
            _movie.UpdateState();
            Assert.True(_movie.Locked);
            Assert.False(FunpackScreen.Instance.HasUnlockedAnyProduct);

            // Once paid, the same SKU unlocks movie2 and marks a funpack product unlocked.
            GoogleIAB.PayPurchases = true;
            _store.Purchase(Sku);
            Run(2);
            _movie.UpdateState();
            Assert.False(_movie.Locked);
            Assert.True(FunpackScreen.Instance.HasUnlockedAnyProduct);
            // The store start screen opens the game the pack unlocks.
            Assert.False(_storeLock.activeSelf);
        }

        // Bought on another install: the billing service owns it, this app heard nothing.
        void BuyElsewhere()
        {
            // The app is off during the purchase so it sees none of it; PayPurchases is on only
            // for this one purchase, and a frame runs before the app comes back.
            _app.gameObject.SetActive(false);
            GoogleIAB.PayPurchases = true;
            GoogleIAB.purchaseProduct(Sku);
            GoogleIAB.PayPurchases = false;
            Run(1);
            _app.gameObject.SetActive(true);
        }

        [Fact]
        public void ReactivateButton_AfterTheParentCode_RestoresWhatTheStoreOwns()
        {
            BuyElsewhere();
            _movie.UpdateState();
            Assert.True(_movie.Locked);

            // The reactivate button opens the parental lock; entering the digits it shows passes,
            // and four frames later movie2 is unlocked.
            _app.OnClick(new AppScene.Clickable("reactivate"), default(WorldPointer));
            Assert.True(_lock.Active);
            AppScene.EnterCode(_lock, AppScene.ShownDigits(_lock));
            Run(4);
            _movie.UpdateState();
            Assert.False(_movie.Locked);
            // Once the restore is done, the store page opens the game the pack unlocks.
            Run(40);
            Assert.False(_storeLock.activeSelf);
        }

        [Fact]
        public void ReactivateButton_WithAWrongCode_RestoresNothing()
        {
            BuyElsewhere();

            _app.OnClick(new AppScene.Clickable("reactivate"), default(WorldPointer));
            string first = AppScene.ShownDigits(_lock)[0];
            // Enters one digit that can never equal the first shown one, since (d + 1) % 9 differs
            // from d for every digit: "3" gives "4", "8" gives "0".
            AppScene.EnterCode(_lock, new[] { ((int.Parse(first) + 1) % 9).ToString() });
            Run(4);
            _movie.UpdateState();
            Assert.True(_movie.Locked);
        }

        [Fact]
        public void VideoButton_Streams_AndIsDoneWhenTheFetchFails()
        {
            MovieLinker linker = MovieLinker.Instance;
            // No server named in the setting: the link request fails (or there is no network).
            linker.ServerUrl = string.Empty;
            _app.OnClick(new AppScene.Clickable("video:trailer"), default(WorldPointer));
            Run(1);
            Assert.True(linker.IsPlaying);
            // Waits up to 200 frames, 5 ms apart, stopping as soon as the linker no longer plays;
            // the failed fetch must end playback and leave the error popup open.
            for (int i = 0; i < 200 && linker.IsPlaying; i++)
            {
                Run(1);
                System.Threading.Thread.Sleep(5);
            }
            Assert.False(linker.IsPlaying);
            Assert.True(PopupDialog.ErrorInstance.Active);
        }

        [Fact]
        public void FileStreamer_DownloadsAMovieFromAServerOnThisMachine()
        {
            // 20 KiB of bytes from a fixed seed, so the content is the same on every run.
            var body = new byte[20 * 1024];
            new System.Random(7).NextBytes(body);
            // Port 0 lets the system pick a free port, which is read back from the bound endpoint.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            // Serves one connection: it reads up to 1024 bytes of request without parsing them,
            // then answers 200 with a Content-Length of 20480, followed by the body.
            var served = System.Threading.Tasks.Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var request = new byte[1024];
                    stream.Read(request, 0, request.Length);
                    byte[] head = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                }
            });
            try
            {
                FileStreamer streamer = FileStreamer.Instance;
                string error;
                int size;
                // StartDownload succeeds and reports the body's length as the size.
                Assert.True(streamer.StartDownload("localhost", "/movies/movie2.mp4", "movie2_test.mp4", out error, out size, port));
                Assert.Equal(body.Length, size);
                // The loop ends once the streamer component is no longer enabled, or after 200
                // frames.
                for (int i = 0; i < 200 && streamer.enabled; i++)
                {
                    Run(1);
                    System.Threading.Thread.Sleep(5);
                }
                Assert.True(streamer.DownloadCompleted);
                // The file lands in persistentDataPath under the given name and must match the
                // served bytes exactly; it is deleted afterwards.
                string file = Path.Combine(Application.persistentDataPath, "movie2_test.mp4");
                Assert.Equal(body, File.ReadAllBytes(file));
                File.Delete(file);
            }
            finally
            {
                // Stops the listener whether or not the asserts pass, and waits at most 2000 ms
                // for the server task.
                listener.Stop();
                served.Wait(2000);
            }
        }

        [Theory]
        // An answer too small for a movie, and one without a Content-Length (chunked).
        [InlineData("HTTP/1.1 404 Not Found\r\nContent-Length: 9\r\n\r\nNot found")]
        [InlineData("HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\n\r\n0\r\n\r\n")]
        public void FileStreamer_RefusesAnAnswerThatHoldsNoMovie(string reply)
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            var served = System.Threading.Tasks.Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    // Reads the request and discards it; the reply is the same whatever was asked.
                    stream.Read(new byte[1024], 0, 1024);
                    byte[] answer = System.Text.Encoding.ASCII.GetBytes(reply);
                    stream.Write(answer, 0, answer.Length);
                }
            });
            try
            {
                string error;
                int size;
                // Both answers must be refused with the NoMovie text, and nothing counts as
                // downloaded.
                Assert.False(FileStreamer.Instance.StartDownload("localhost", "/movies/none.mp4", "none_test.mp4", out error, out size, port));
                Assert.Equal(LanguageDatabase.GetText("NoMovie"), error);
                Assert.False(FileStreamer.Instance.DownloadCompleted);
            }
            finally
            {
                listener.Stop();
                served.Wait(2000);
            }
        }

        [Fact]
        public void LocalMovie_PlaysAndFreesTheLinker()
        {
            MovieLinker linker = MovieLinker.Instance;
            // One frame in, the linker is playing; three more frames and it no longer plays.
            linker.StreamMovie("movie2", true);
            Run(1);
            Assert.True(linker.IsPlaying);
            Run(3);
            Assert.False(linker.IsPlaying);
        }
    }
}
