/*
 * Lays out the movie selection grid across a set of page transforms and starts playback when a
 * movie icon is clicked. UpdatePages runs on enable, and again when the file streamer reports a
 * finished stream while the screen is active. It refreshes each MovieInfo, returns all pooled
 * icons, sorts movies into availability groups and places one pooled icon per movie on a
 * row-by-row grid. Icon buttons report to OnClick, which goes through PlayMovie. PlayMovie queues
 * the chosen movie in _queuedMovie, and a delayed coroutine hands it to MovieLinker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Behaviours;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using UnityEngine;
using LanguageDatabase = Rapid.Unity.Localization.LanguageDatabase;
using Object = UnityEngine.Object;
using Sprite = Rapid.Sprites.Sprite;

namespace ZalteVio.Movies
{
    /// <summary>
    /// Acts both as the click receiver for its own icons and as the movie list that
    /// IMovieCollection consumers read through MovieData.
    /// </summary>
    public class MoviesScreen : MonoExtended, IGuiEventReciever, IMovieCollection
    {
        public MovieInfo[] Movies;
        public Transform[] Pages;
        public int PageRows = 3;
        public int PageColumns = 3;
        public Vector2 PageCenterOffset;
        public PoolReference MovieIconPool;
        public PoolReference LockIconPool;
        public AudioReference LockedSound;
        public PoolReference MovieIconNoBtn;
        public EaseAnimator2 NextMovieAnimator;
        public TextMesh CountDown;
        public ColorTweener Fade;
        public GameObject AutoPlayScreen;
        public TextMesh NextMovieText;
        public MovieAutoPlayer AutoPlayer;
        public float AutoPlayInterval = 3;
        public static MoviesScreen Instance = null;

        /// <summary>
        /// Holds the movie chosen by PlayMovie; LaunchMovie reads it and clears it once its delay
        /// has passed.
        /// </summary>
        private MovieInfo _queuedMovie = null;

        public MovieInfo[] MovieData
        {
            get { return Movies; }
        }

        protected override void Awake()
        {
            base.Awake();

            Instance = this;
        }

        private void Start()
        {
            // The assignment replaces any callback already set on the shared streamer rather than
            // adding to it.
            FileStreamer.Instance.OnStreamDone = OnStreamDone;
        }

        private void OnStreamDone()
        {
            // Rebuilds the pages only while the screen is shown; a hidden screen is rebuilt by
            // OnEnable the next time it appears.
            if (Active)
                OnEnable();
        }

        private void OnEnable()
        {
            UpdatePages();
        }

        /// <summary>
        /// Auto-play controls are forwarded unchanged to AutoPlayer.
        /// </summary>
        public void AutoPlay()
        {
            AutoPlayer.AutoPlay();
        }

        public void StopAutoPlay(bool userCancel)
        {
            AutoPlayer.StopAutoPlay(userCancel);
        }

        public void NextMovie()
        {
            AutoPlayer.NextMovie();
        }

        public void UpdatePages()
        {
            // Each reference is initialized on first use, so the pool and sound calls below have
            // something to act on.
            if (!LockedSound.IsInitialized) LockedSound.Initialize(null);
            if (!MovieIconPool.IsInitialized) MovieIconPool.Initialize(null);
            if (!LockIconPool.IsInitialized) LockIconPool.Initialize(null);

            // Update states.
            for (int i = 0; i < Movies.Length; i++)
            {
                MovieInfo mi = Movies[i];
                mi.Initialize();
            }

            // Returns every icon, lock overlay and check mark spawned by an earlier call, so a
            // rebuild starts from empty pages instead of stacking duplicates.
            LockIconPool.GetPool().DeSpawnAll();
            MovieIconPool.GetPool().DeSpawnAll();

            // Sort and update order.

            List<MovieInfo> movies = new List<MovieInfo>(Movies);
            // Each pass below moves matching entries from movies into ordered, so the groups
            // follow one another and each group keeps the Movies array order. Movies still left at
            // the end, such as locked movies marked Hidden, are not shown.
            List<MovieInfo> ordered = new List<MovieInfo>(Movies.Length);

            // Add all local movies first, in order.
            for (int i = 0; i < movies.Count; i++)
            {
                MovieInfo mtag = movies[i];
                mtag.UpdateState();

                if (mtag.Local && !mtag.Locked && !mtag.SortLate)
                {
                    ordered.Add(mtag);

                    // Steps back after removing, so the element that slid into slot i is not
                    // skipped.
                    movies.RemoveAt(i);
                    i--;
                }
            }

            // Add all sort later local movies as well.
            for (int i = 0; i < movies.Count; i++)
            {
                MovieInfo mtag = movies[i];
                mtag.UpdateState();

                if (mtag.Local && !mtag.Locked && mtag.SortLate)
                {
                    ordered.Add(mtag);

                    movies.RemoveAt(i);
                    i--;
                }
            }

            // Then add all streaming, unaccessed movies, in order.
            for (int i = 0; i < movies.Count; i++)
            {
                MovieInfo mtag = movies[i];
                if (!mtag.Local && !mtag.Locked && !mtag.SortLate)
                {
                    ordered.Add(mtag);

                    movies.RemoveAt(i);
                    i--;
                }
            }

            // Then sort late streaming, unaccessed movies.
            for (int i = 0; i < movies.Count; i++)
            {
                MovieInfo mtag = movies[i];
                if (!mtag.Local && !mtag.Locked && mtag.SortLate)
                {
                    ordered.Add(mtag);

                    movies.RemoveAt(i);
                    i--;
                }
            }

            // Then sort late streaming, accessed movies.
            for (int i = 0; i < movies.Count; i++)
            {
                MovieInfo mtag = movies[i];
                if (!mtag.Locked && mtag.SortLate)
                {
                    ordered.Add(mtag);

                    movies.RemoveAt(i);
                    i--;
                }
            }

            // Then locked movies.
            for (int i = 0; i < movies.Count; i++)
            {
                MovieInfo mtag = movies[i];
                if (mtag.Locked && !mtag.Hidden)
                {
                    ordered.Add(mtag);

                    movies.RemoveAt(i);
                    i--;
                }
            }

            // Grid coordinates are centred on zero. With 3 columns and 3 rows both half-sizes are
            // 1, so x runs -1..1 and y runs from 1 down to -1, filling each page from cell (-1,
            // 1).
            int heximumX = PageColumns / 2;
            int heximumY = PageRows / 2;
            Point2 curr = new Point2(-heximumX, heximumY);
            int p = 0;
            // Pages must hold enough transforms for the number of shown movies: at 3x3, ten movies
            // need Pages[0] and Pages[1].
            Transform page = Pages[p];

            // Locked movies are drawn dark grey; available ones get a white tint.
            Color32 lockTint = new Color32(70, 70, 70, 255);
            Color32 hasTint = new Color32(255, 255, 255, 255);

            SpriteType btnType = SpriteDatabase.Current.FindSprite("Shared.checked");

            for (int i = 0; i < ordered.Count; i++)
            {
                MovieInfo mtag = ordered[i];

                IPooled o = MovieIconPool.GetObject();
                o.GetComponent<Button>().EventReciver = this;
                o.transform.parent = page;
                // Example: with PageCenterOffset (100, 80), cell (-1, 1) lands at (-100, 80) in
                // page space.
                o.transform.localPosition = new Vector3(curr.x * PageCenterOffset.x, curr.y * PageCenterOffset.y, 0);
                o.GetComponent<MovieTag>().Data = mtag;

                // A reused pooled icon may still hold lock or check-mark children from an earlier
                // layout; detaching them keeps those from moving with this icon.
                if (o.transform.childCount > 0)
                    o.transform.DetachChildren();

                Sprite s = o.GetComponent<Sprite>();
                s.SetType(mtag.Icon);
                s.Tint = mtag.Locked ? lockTint : hasTint;

                if (mtag.Locked)
                {
                    // The lock overlay becomes the icon's child, placed at its local origin.
                    IPooled lock_ = LockIconPool.GetObject();
                    lock_.transform.parent = o.transform;
                    lock_.transform.localPosition = Vector3.zero;
                    lock_.GetComponent<SpriteEdit>().Initialize();
                    lock_.SetActive(true);
                }

                o.SetActive(true);

                // Local movies get a second clickable icon showing the Shared.checked sprite; it
                // carries the same MovieTag data, so clicking it plays the same movie.
                if (mtag.Local)
                {
                    IPooled btn = MovieIconPool.GetObject();
                    btn.GetComponent<Button>().EventReciver = this;
                    btn.GetComponent<MovieTag>().Data = mtag;
                    // The offset of half the width and half the height, each less 8, places the
                    // mark toward the icon's positive-x, positive-y corner, with z -0.1 separating
                    // it from the icon.
                    btn.transform.SetParent(o.transform, new Vector3(s.Width * 0.5f - 8, s.Height * 0.5f - 8, -0.1f));
                    Sprite c = btn.GetComponent<Sprite>();
                    c.SetType(btnType);

                    c.Tint = hasTint;

                    btn.SetActive(true);
                }

                // Advances one column, wraps to the next row past the last column, and moves to
                // the next page past the bottom row. Example at 3x3: after cell (1, -1), the next
                // movie goes to (-1, 1) on the following page.
                if (++curr.x > heximumX)
                {
                    curr.x = -heximumX;
                    if (--curr.y < -heximumY)
                    {
                        curr.y = heximumY;
                        p++;
                        // The next page is fetched only when another movie remains, so a
                        // completely filled last page does not read past the end of Pages.
                        if (i + 1 < ordered.Count)
                            page = Pages[p];
                    }
                }
            }
        }

        public enum State
        {
            None,
            StartAutoPlay,
            PlayAuto,
            NextMovie,
            Close
        }

        private IEnumerator LaunchMovie(float delay)
        {
            // PlayMovie passes 0.5, so streaming starts at the end of the click's frame plus half
            // a second, after MovieApp.OnPlayVideo has already run.
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(delay);

            MovieInfo video = _queuedMovie;
            _queuedMovie = null;

            // Local movies are streamed with true and all others with false. A Free movie whose
            // FreeStreaming is not yet set is first marked through StreamedFree.
            if (video.Local)
                MovieLinker.Instance.StreamMovie(video.Id, true);
            else if (video.Free && !video.FreeStreaming)
            {
                video.StreamedFree();
                MovieLinker.Instance.StreamMovie(video.Id, false);
            }
            else
                MovieLinker.Instance.StreamMovie(video.Id, false);
        }

        public void PlayMovie(MovieInfo video)
        {
            // In the editor this logs the movie's server URL, and holding Left Alt opens
            // MovieLinker's local path instead of playing.
            if (Application.isEditor)
            {
                Debug.Log("Clicked " + video.Id + " " + MovieLinker.Instance.GetServerUrl(video.Id));

                if (Input.GetKey(KeyCode.LeftAlt))
                {
                    Application.OpenURL(MovieLinker.Instance.LocalPath);
                    return;
                }
            }

            // Clicks on a movie that is still downloading are ignored.
            if (video.Downloading)
                return;

            if (video.Locked)
            {
                // Locked movies show the LockedMovies text for 2 seconds and play LockedSound
                // instead of launching.
                PopupDialog.ShowPopup(LanguageDatabase.GetText("LockedMovies"), 2.0f, true);
                LockedSound.Play();
                return;
            }

            MovieApp.Instance.OnPlayVideo();

            // Only one movie is held at a time; the coroutine reads it after the delay.
            _queuedMovie = video;
            StartCoroutine(LaunchMovie(0.5f));
        }

        public void OnClick(IGuiClickable sender, WorldPointer pointer)
        {
            Control b = sender as Control;
            // Clicks are ignored while MovieLinker reports that a movie is playing.
            if (MovieLinker.Instance.IsPlaying)
                return;
            // The main icon and its check mark both carry a MovieTag, so either one resolves to
            // its movie.
            MovieInfo mtag = b.GetComponent<MovieTag>().Data;
            PlayMovie(mtag);
        }

        /// <summary>
        /// Required by IGuiEventReciever; left empty, so text submits are ignored here.
        /// </summary>
        public void OnSubmit(TextInput sender)
        {
        }

        /// <summary>
        /// Required by IGuiEventReciever; left empty, so scroll-list snaps are ignored here.
        /// </summary>
        public void OnSnap(ScrollList sender)
        {
        }
    }
}
