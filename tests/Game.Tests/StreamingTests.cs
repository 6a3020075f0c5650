/*
 * Runs the movie streaming and download flow end to end against small HTTP servers that the tests
 * start themselves. The constructor builds a scene holding the download screen, the movie manager
 * screen, the yes/no dialog and their icon pools. It also deletes any local movie files and
 * finally sends console output to a log. Each test points MovieLinker at its server and drives the
 * app with Engine.Step frames until the background work is done. It then checks the files on disk,
 * the screens, the requests the server received and the log. Dispose restores console output,
 * deletes the files and the resources directory, and ends the scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using UnityEngine;
using Xunit;
using ZalteVio;
using ZalteVio.Movies;
using Sprite = Rapid.Sprites.Sprite;

namespace Game.Tests
{
    // Movie streaming and download: MovieLinker asks the server in its settings for a movie's link,
    // FileStreamer fetches the file, DownloadScreen shows the queue, MovieManagerScreen lists and deletes
    // downloaded movies through PopupDialogYesNo. The servers are the test's own, on loopback addresses.
    public class StreamingTests : IDisposable
    {
        /// <summary>
        /// Read when the test object is created, before any scene setup, and handed to
        /// TestScene.End in Dispose.
        /// </summary>
        readonly string _savedResources = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
        readonly string _resources;
        readonly MovieLinker _linker;
        readonly MovieManagerScreen _manager;
        /// <summary>
        /// Both movies are free, and their local files are deleted in the constructor and in
        /// Dispose, so every test starts with nothing downloaded.
        /// </summary>
        readonly MovieInfo[] _movies = { new MovieInfo { Id = "car", Free = true }, new MovieInfo { Id = "truck", Free = true } };
        /// <summary>
        /// Kept so that Dispose can restore console output; _log collects the output in between,
        /// and the streaming test reads the played address from it.
        /// </summary>
        readonly TextWriter _savedOut = Console.Out;
        readonly StringWriter _log = new StringWriter();

        public StreamingTests()
        {
            TestScene.Begin();
            AppScene.MakeLanguage();
            _resources = AppsBookTests.CardsResources("StreamingTests");
            AppsBookTests.CardsScene(_resources);
            _linker = MovieLinker.Instance;
            // The server answers only under /movies; one failure case changes this to /none.
            _linker.ServerMoviePath = "/movies";
            foreach (MovieInfo m in _movies)
            {
                m.Initialize();
                // Initialize runs before GetLocalPath is used for the movie, and any file left
                // from an earlier run is removed.
                File.Delete(_linker.GetLocalPath(m.Id));
            }

            // The icon pools of the two screens, each from a blank prefab kept out of play as a prefab asset is.
            var assets = new GameObject("Prefabs");
            assets.SetActive(false);
            var downloadIcon = new GameObject("DownloadIcon");
            downloadIcon.AddComponent<Sprite>();
            downloadIcon.AddComponent<DownloadIcon>();
            var movieIcon = new GameObject("MovieIcon");
            movieIcon.AddComponent<PooledObject>();
            movieIcon.AddComponent<SpriteEdit>();
            movieIcon.AddComponent<Button>();
            movieIcon.AddComponent<MovieTag>();
            foreach (GameObject prefab in new[] { downloadIcon, movieIcon })
            {
                prefab.transform.parent = assets.transform;
                // The IconPool.Id values set below match these prefab names.
                PoolCollector.Current.Add(new Pool(prefab, 0, 4, false, false, false, "Generic", false, false), null);
            }

            var download = new GameObject("Download");
            // The download screen is filled in while inactive and activated last, so Unity's Awake
            // and OnEnable for it run with every field already set.
            download.SetActive(false);
            var screen = download.AddComponent<DownloadScreen>();
            screen.Animator = AppScene.MakeAnimator(download);
            screen.ProgressQuad = new GameObject("Progress").AddComponent<Scale9Quad>();
            screen.BgQuad = new GameObject("Bg").AddComponent<Scale9Quad>();
            screen.PercentText = new GameObject("Percent").AddComponent<TextMesh>();
            screen.IconPool.Id = "DownloadIcon";
            screen.IconRoot = download.transform;
            download.SetActive(true);

            var moviesGo = new GameObject("Movies");
            moviesGo.SetActive(false);
            moviesGo.AddComponent<MoviesScreen>().Movies = _movies;
            var managerGo = new GameObject("Manager");
            // The manager stays inactive here; each test opens it with Show.
            managerGo.SetActive(false);
            _manager = managerGo.AddComponent<MovieManagerScreen>();
            _manager.Movies = moviesGo;
            _manager.Animator = AppScene.MakeAnimator(managerGo);
            _manager.Anchor1 = new GameObject("Streamed").transform;
            // Anchor1 lists movies that are not on disk and Anchor2 lists downloaded ones, as the
            // tests' Listed checks show; the two anchors are 200 apart on x.
            _manager.Anchor1.localPosition = new Vector3(-200, 0, 0);
            _manager.Anchor2 = new GameObject("Local").transform;
            _manager.IconPool.Id = "MovieIcon";

            var yesNo = new GameObject("YesNo");
            yesNo.SetActive(false);
            var dialog = yesNo.AddComponent<PopupDialogYesNo>();
            yesNo.AddComponent<Scale9Quad>();
            var text = new GameObject("Text");
            text.AddComponent<MeshRenderer>();
            dialog.Text = text.AddComponent<TextMesh>();
            dialog.Animator = AppScene.MakeAnimator(yesNo);
            dialog.Fade = AppScene.MakeFade(yesNo);
            dialog.YesQuad = new GameObject("Yes").AddComponent<Scale9Quad>();
            dialog.NoQuad = new GameObject("No").AddComponent<Scale9Quad>();
            dialog.YesText = new GameObject("YesText").AddComponent<TextMesh>();
            dialog.NoText = new GameObject("NoText").AddComponent<TextMesh>();
            yesNo.SetActive(true);
            // Redirected last, so nothing printed during setup reaches the log.
            Console.SetOut(_log);
        }

        public void Dispose()
        {
            Console.SetOut(_savedOut);
            foreach (MovieInfo m in _movies)
                File.Delete(_linker.GetLocalPath(m.Id));
            TestScene.End(_savedResources);
            Directory.Delete(_resources, true);
        }

        // Steps frames while the network works in the background, until done (at most a few seconds).
        static void RunUntil(Func<bool> done)
        {
            // Up to 400 frames of 0.05 s each with a 5 ms sleep, so a condition that never turns
            // true costs 20 s of app time and at least 2 s of real time. done is checked before
            // each frame, so an already finished condition costs no frame.
            for (int i = 0; i < 400 && !done(); i++)
            {
                Engine.Step(0.05f);
                Thread.Sleep(5);
            }
        }

        // A small HTTP server: the link request (link.php?id=<file>) is answered with the file's address
        // on the same server, without protocol, and a request for /movies/<file> with the movie's bytes.
        // Withhold keeps back the body's last bytes and holds the connection open.
        sealed class Server : IDisposable
        {
            /// <summary>
            /// 30 KiB in which byte i is i mod 256, so a truncated or shifted download does not
            /// match it.
            /// </summary>
            public static readonly byte[] Movie = Enumerable.Range(0, 30 * 1024).Select(i => (byte)i).ToArray();
            readonly TcpListener _listener;
            readonly Task _loop;
            /// <summary>
            /// Set by Dispose to release a connection that Withhold holds open.
            /// </summary>
            readonly ManualResetEventSlim _stop = new ManualResetEventSlim();
            /// <summary>
            /// The address, plus the port when it is not 80, that the tests put into ServerUrl and
            /// that link answers point back to.
            /// </summary>
            public readonly string Host;
            /// <summary>
            /// Request paths in arrival order; they are added under a lock because the accept loop
            /// runs on another thread.
            /// </summary>
            public readonly List<string> Requests = new List<string>();
            /// <summary>
            /// Only shortens movie bodies; set before a download starts.
            /// </summary>
            public int Withhold;

            // Port 0: a free port on 127.0.0.1. Port 80 (the port FileStreamer downloads from): a random
            // loopback address of its own.
            public Server(int port)
            {
                var rnd = new System.Random();
                var address = port == 0 ? IPAddress.Loopback : new IPAddress(new byte[] { 127, (byte)rnd.Next(1, 255), (byte)rnd.Next(1, 255), (byte)rnd.Next(2, 255) });
                _listener = new TcpListener(address, port);
                _listener.Start();
                // Host carries no port for port 80, so a client that assumes the default HTTP port
                // reaches this server.
                Host = address + (port == 0 ? ":" + ((IPEndPoint)_listener.LocalEndpoint).Port : "");
                // Connections are answered one at a time on a pool thread. The loop ends when
                // Dispose stops the listener and AcceptTcpClient throws, and the catch clauses end
                // it quietly.
                _loop = Task.Run(() =>
                {
                    try
                    {
                        while (true)
                            using (TcpClient client = _listener.AcceptTcpClient())
                            using (NetworkStream stream = client.GetStream())
                                Answer(stream);
                    }
                    catch (SocketException) { }
                    catch (InvalidOperationException) { }
                });
            }

            void Answer(NetworkStream stream)
            {
                var request = new byte[4096];
                // A single Read is taken as the whole request, and the path is the second
                // space-separated word of the request line.
                string path = Encoding.ASCII.GetString(request, 0, stream.Read(request, 0, request.Length)).Split(' ')[1];
                lock (Requests) Requests.Add(path);
                // 12 is the length of "link.php?id=", so the text after it is the file name.
                int link = path.IndexOf("link.php?id=", StringComparison.Ordinal);
                byte[] body = !path.StartsWith("/movies/", StringComparison.Ordinal) ? null
                    : link >= 0 ? Encoding.ASCII.GetBytes(Host + "/movies/" + path.Substring(link + 12)) : Movie;
                string head = body == null ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0" : "HTTP/1.1 200 OK\r\nContent-Length: " + body.Length;
                byte[] bytes = Encoding.ASCII.GetBytes(head + "\r\nConnection: close\r\n\r\n");
                stream.Write(bytes, 0, bytes.Length);
                if (body == null) return;
                // Content-Length still announces the full size, so a withheld tail leaves the
                // client waiting for bytes that never arrive.
                stream.Write(body, 0, body.Length - (link >= 0 ? 0 : Withhold));
                // The connection is held for up to 5 s, or until Dispose sets _stop, so the client
                // sees a stall rather than a closed socket.
                if (link < 0 && Withhold > 0) _stop.Wait(5000);
            }

            public void Dispose()
            {
                // _stop is set first so that a held connection is released and the loop can reach
                // the accept call that throws; the wait for the loop is limited to 5 s.
                _stop.Set();
                _listener.Stop();
                _loop.Wait(5000);
            }
        }

        [Fact]
        public void StreamMovie_AsksTheServerInItsSettingsForTheLink_AndPlaysTheAnswer()
        {
            // Only the link request reaches this server, as Assert.Single below checks; the play
            // call shows up only in the console log.
            using (var server = new Server(0))
            {
                _linker.ServerUrl = server.Host;
                // Both settings start at the values expected after playback, so the test shows
                // that they change during play and are restored afterwards.
                Application.runInBackground = false;
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
                _linker.StreamMovie("car");
                // A single frame is enough for IsPlaying to turn on.
                Engine.Step(0.05f);
                Assert.True(_linker.IsPlaying);
                // The screen stays awake and the app runs in the background while the movie is on,
                // and both are given back shortly after it ends.
                Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
                Assert.True(Application.runInBackground);
                RunUntil(() => !_linker.IsPlaying);
                TestScene.Run(3);

                Assert.False(_linker.IsPlaying);
                Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
                Assert.False(Application.runInBackground);
                string file = _linker.GetMoviePath("car");
                // The file name is built from the id, the current language and 720P.
                Assert.Equal("car_" + LanguageDatabase.CurrentLanguageString + "_720P.mp4", file);
                // <ServerMoviePath>/<token>/<hex time>/link.php?id=<file>
                Assert.Matches("^/movies/[0-9A-F]{32}/[0-9A-F]{8}/link.php\\?id=" + file + "$", Assert.Single(server.Requests));
                Assert.Contains("Handheld.PlayFullScreenMovie: http://" + server.Host + "/movies/" + file, _log.ToString());
            }
        }

        MovieTag Listed(Transform anchor, MovieInfo movie)
        {
            // Returns the active MovieTag under the anchor whose Data is the given movie, or null
            // when there is none.
            return anchor.GetComponentsInChildren<MovieTag>().FirstOrDefault(t => t.gameObject.activeInHierarchy && t.Data == movie);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]  // the second is asked for while the first one's link is still pending
        public void Manager_DownloadsAQueueOfMovies_AndListsThemAsLocal(bool firstStarted)
        {
            // On port 80 the host in the link answers carries no port, so FileStreamer reaches
            // this server for the file.
            using (var server = new Server(80))
            {
                _linker.ServerUrl = server.Host;
                _manager.Show();
                Engine.Step(0.05f);
                // The first movie is listed under Anchor1 before anything is downloaded.
                Assert.NotNull(Listed(_manager.Anchor1, _movies[0]));

                // The second waits in the queue until the first is done.
                _manager.OnClick(Listed(_manager.Anchor1, _movies[0]).GetComponent<Button>(), default(WorldPointer));
                // With firstStarted, the second click waits until the download screen shows;
                // otherwise it follows the first click at once.
                if (firstStarted) RunUntil(() => DownloadScreen.Instance.Active);
                _manager.OnClick(Listed(_manager.Anchor1, _movies[1]).GetComponent<Button>(), default(WorldPointer));
                // Done once both movies are local and the download screen has closed.
                RunUntil(() => _movies.All(m => m.Local) && !DownloadScreen.Instance.Active);

                foreach (MovieInfo m in _movies)
                {
                    Assert.Equal(Server.Movie, File.ReadAllBytes(_linker.GetLocalPath(m.Id)));
                    Assert.NotNull(Listed(_manager.Anchor2, m));
                    Assert.Null(Listed(_manager.Anchor1, m));
                    Assert.False(m.Downloading);
                }
                // Four requests: a link and a file for each movie.
                Assert.Equal(4, server.Requests.Count);
                Assert.False(DownloadScreen.Instance.Active);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Manager_DeletesALocalMovieOnlyWhenTheDialogSaysYes(bool yes)
        {
            MovieInfo movie = _movies[0];
            // The movie is written to disk and FileSize is set to its length before UpdateState,
            // so it counts as local and is listed under Anchor2.
            File.WriteAllBytes(_linker.GetLocalPath(movie.Id), Server.Movie);
            movie.FileSize = Server.Movie.Length;
            movie.UpdateState();
            _manager.Show();
            Engine.Step(0.05f);

            // Clicking a local movie opens the yes/no dialog instead of deleting the file straight
            // away.
            _manager.OnClick(Listed(_manager.Anchor2, movie).GetComponent<Button>(), default(WorldPointer));
            Assert.True(PopupDialogYesNo.Instance.Active);
            Assert.Contains(LanguageDatabase.GetText("DeleteMovie"), PopupDialogYesNo.Instance.Text.text);
            // The answer is given through a clickable named yes or no.
            PopupDialogYesNo.Instance.OnClick(new AppScene.Clickable(yes ? "yes" : "no"), default(WorldPointer));

            // Yes removes the file and moves the movie to Anchor1; no keeps the file and leaves
            // the movie under Anchor2.
            Assert.Equal(!yes, File.Exists(_linker.GetLocalPath(movie.Id)));
            Assert.Equal(!yes, movie.Local);
            Assert.NotNull(Listed(yes ? _manager.Anchor1 : _manager.Anchor2, movie));
        }

        // The link fetch fails (404) or the file server named in the link cannot be reached (FileStreamer
        // asks port 80 of the host named): the movie is not queued, no download screen shows, an error
        // shows, and the movie can be asked for again. A second movie asked for meanwhile waits in the
        // queue, fails in the same way when its turn comes, and can be asked for again too.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Download_ThatCannotStart_LeavesTheMovieFreeToDownloadAgain(bool linkAnswered)
        {
            // With /movies the link answer names this server's address, but FileStreamer asks port
            // 80 of that host, where nothing listens; with /none the link request itself gets a
            // 404.
            using (var server = new Server(0))
            {
                _linker.ServerUrl = server.Host;
                _linker.ServerMoviePath = linkAnswered ? "/movies" : "/none";
                MovieInfo movie = _movies[0];
                _linker.Download(movie);
                // The second movie is asked for before the first one fails, so it waits in the
                // queue.
                _linker.Download(_movies[1]);
                // The wait ends once the linker component is disabled, after both queued movies
                // have failed.
                RunUntil(() => !_linker.enabled);

                Assert.True(PopupDialog.ErrorInstance.Active);
                Assert.False(movie.Downloading);
                Assert.False(_movies[1].Downloading);
                Assert.False(DownloadScreen.Instance.Active);
            }
        }

        [Fact]
        public void Download_ThatStalls_TimesOutAsAnErrorAndKeepsNoFile()
        {
            using (var server = new Server(80))
            {
                // 1000 of the 30 KiB are withheld and the connection is held open, so the download
                // stalls.
                server.Withhold = 1000;
                _linker.ServerUrl = server.Host;
                // The timeout is lowered to 0.5 s so that the stall turns into an error well
                // within RunUntil's limit.
                FileStreamer.Instance.MaxTimeout = 0.5f;
                MovieInfo movie = _movies[0];
                _linker.Download(movie);
                RunUntil(() => PopupDialog.ErrorInstance.Active);

                Assert.False(FileStreamer.Instance.DownloadCompleted);
                Assert.False(movie.Local);
                Assert.False(File.Exists(_linker.GetLocalPath(movie.Id)));
                // Neither the final file nor a partial file under the temporary cache path may
                // remain.
                Assert.False(File.Exists(Path.Combine(Application.temporaryCachePath, _linker.GetMoviePath(movie.Id))));
                // The error dialog shows the localized DownloadError text.
                Assert.Contains(LanguageDatabase.GetText("DownloadError"), PopupDialog.ErrorInstance.Text.text);
            }
        }
    }
}
