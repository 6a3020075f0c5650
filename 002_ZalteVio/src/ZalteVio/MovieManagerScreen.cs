/*
 * Builds the movie manager's icon grids each time the screen is enabled and handles taps on the
 * icons. OnEnable reads the movie list from the IMovieCollection on Movies. Unlocked remote movies
 * go under Anchor1 and unlocked local ones under Anchor2, and each icon is tagged with its
 * MovieInfo so OnClick can find it. Tapping a local movie asks for deletion through a yes/no
 * dialog, which OnDelete finishes; tapping any other movie starts a download. Show and Hide play
 * Animator, and Update deactivates the screen once a hide has finished playing.
 */
using Rapid;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Behaviours;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using ZalteVio.Movies;
using UnityEngine;

namespace ZalteVio
{
    public class MovieManagerScreen : MonoExtended, IGuiEventReciever
    {
        public static MovieManagerScreen Instance = null;
        
        public GameObject Movies;
        
        public Vector2 MovieIconScale = Vector2.one * 0.5f;
        public EaseAnimator2 Animator;
        public Transform Anchor1, Anchor2;
        public Vector2 Spacing;
        public PoolReference IconPool;
        /// <summary>
        /// Movie picked in OnClick, kept until the yes/no dialog answers through OnDelete.
        /// </summary>
        private MovieInfo _deleteMov;

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
            IconPool.Initialize();
        }

        private void OnEnable()
        {
            // Returns every icon to the pool first, so a repeat call from UpdateAllMovies rebuilds
            // the grids instead of adding a second set.
            IconPool.ResetPool();

            Vector3 p = Vector3.zero;
            int guiLayer = LayerMask.NameToLayer("GuiLayer2");
            // Mask with only the GuiLayer2 bit set; the icons are put on that same layer below so
            // they can be hit.
            Control.HitMask = Mask.SetFlagAt(0, guiLayer, true);

            // Row width is twice Anchor1's horizontal offset, and both grids wrap at it.
            float width = Mathr.Abs(Anchor1.localPosition.x) * 2;
            var mm = Movies.GetInheritedType<IMovieCollection>();

            // Each movie lands in at most one of the two loops, so MovieData.Length objects are
            // enough for both grids.
            if (IconPool.PoolHandle.GetAllObjects().Count < mm.MovieData.Length)
            {
                IconPool.PoolHandle.AllocateObjects(mm.MovieData.Length);       
            }

            for (int i = 0; i < mm.MovieData.Length; i++)
            {
                var m = mm.MovieData[i];
                if (m.Local || m.Locked)
                    continue;

                IPooled p_ = IconPool.GetObject();

                SpriteEdit s = p_.GetComponent<SpriteEdit>();
                s.Spawn();
                s.Initialize();

                if (!s.SetType(m.Id))
                    Debug.LogWarning("Did not find sprite icon: " + m.Id);

                s.Scale = MovieIconScale;
                s.transform.parent = Anchor1;
                s.transform.localPosition = p;
                s.GetComponent<Button>().EventReciver = this;
                s.GetComponent<MovieTag>().Data = m;
                s.Layer = guiLayer;
                s.SetActive(true);

                // Wrapping is tested after placing, so an icon that starts just short of width can
                // reach past it. Example: width 6, icon 1.5 and spacing 0.5 give x = 0, 2, 4;
                // after the third icon x is 6, so the next icon starts a new row at x 0, lowered
                // by icon height plus spacing.
                p.x += s.Size2.x + Spacing.x;
                if (p.x >= width)
                {
                    p.x = 0;
                    p.y -= s.Size2.y + Spacing.y;
                }
            }

            // Local movies start their own grid at Anchor2's origin, with the same setup but no
            // warning for a missing sprite.
            p = Vector3.zero;
            for (int i = 0; i < mm.MovieData.Length; i++)
            {
                var m = mm.MovieData[i];
                if (!m.Local || m.Locked)
                    continue;

                IPooled p_ = IconPool.GetObject();

                SpriteEdit s = p_.GetComponent<SpriteEdit>();
                s.Spawn();
                s.Initialize();
                s.SetType(m.Id);
                s.Scale = MovieIconScale;
                s.transform.parent = Anchor2;
                s.transform.localPosition = p;
                s.GetComponent<Button>().EventReciver = this;
                s.GetComponent<MovieTag>().Data = m;
                s.Layer = guiLayer;
                s.SetActive(true);

                p.x += s.Size2.x + Spacing.x;
                if (p.x >= width)
                {
                    p.x = 0;
                    p.y -= s.Size2.y + Spacing.y;
                }
            }
        }

        /// <summary>
        /// Runs only while enabled: Hide enables it, Show disables it, so the screen turns itself
        /// off only after a hide animation ends.
        /// </summary>
        void Update()
        {
            if (!Animator.IsPlaying)
                SetActive(false);
        }

        public void Show()
        {
            SetActive(true);
            Animator.Play(0, false, 0.01f);
            enabled = false;
            SetActive(true);
        }

        public void Hide()
        {
            Animator.Play(0, true, 0.01f);
            enabled = true;
            SetActive(true);
        }

        /// <summary>
        /// Refreshes the movies page when it is showing, and rebuilds this screen's grids only
        /// while it is active.
        /// </summary>
        public void UpdateAllMovies()
        {
            var mgs = MoviesScreen.Instance;
            if (mgs != null && mgs.Active)
            {
                mgs.UpdatePages();
            }

            if (Active)
            {
                OnEnable();
            }
        }

        /// <summary>
        /// The mask returns to GuiLayer2 on both answers, undoing the GuiLayer3 mask set while the
        /// dialog was open.
        /// </summary>
        private void OnDelete(bool yes)
        {
            if (yes)
            {
                _deleteMov.Delete();
                UpdateAllMovies();
            }
            Control.HitMask = Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer2"), true);
        }

        /// <summary>
        /// The sender must be a Component with a MovieTag, except the button named close, which is
        /// ignored here.
        /// </summary>
        public void OnClick(IGuiClickable sender, WorldPointer pointer)
        {
            Debug.Log("Click " + sender.Name);

            if (sender.Name == "close")
                return;

            var c = sender as Component;
            var m = c.GetComponent<MovieTag>();

            if (m.Data.Local)
            {
                _deleteMov = m.Data;
                PopupDialogYesNo.Instance.Show(LanguageDatabase.GetText("DeleteMovie") + " \"" + LanguageDatabase.GetText(m.Data.Id) + "\"?", LanguageDatabase.GetText("Yes"), LanguageDatabase.GetText("No"), OnDelete);
                
                // Only GuiLayer3 takes hits while the dialog is up, so the icons behind it cannot
                // be tapped.
                Control.HitMask = Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer3"), true);
                return;
            }

            MovieLinker.Instance.Download(m.Data);
        }

        public void OnSubmit(TextInput sender)
        {
        }

        public void OnSnap(ScrollList sender)
        {
        }
    }
}
