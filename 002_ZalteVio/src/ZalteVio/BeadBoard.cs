/*
 * A bead-pegboard mini-game that runs as a state machine in Update, where transitional states wait
 * on animators before moving on. LoadGame reads the color list XML into BeadType entries and binds
 * each one to a palette button. LoadBoard then lays out peg positions from the chosen level's
 * points file. Beads are placed either by auto-paint, dragging over pegs with the current color,
 * or by dragging single beads from the palette. A full board shows the iron, and ironing every
 * bead saves the design to a PlayerPrefs gallery, shows a score, returns to the menu and opens the
 * gallery. _beads is indexed in step with _worldPositions and _boardPositions, with null marking
 * an empty peg.
 */
#region Using Statements

using ZalteVio;
using ZalteVio.ToddlerGarage;
using Rapid;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Behaviours;
using Rapid.Unity.Gui;
using Rapid.Xml;
using UnityEngine;
using Color32 = UnityEngine.Color32;
using UnityTransform = UnityEngine.Transform;
using Vector3 = UnityEngine.Vector3;
using Sprite = Rapid.Sprites.Sprite;
using System.Collections.Generic;

#endregion

namespace ZalteVio
{
    public class BeadBoard : MonoExtended, IGame, IPointerHandler, IGuiEventReciever
    {
        /// <summary>
        /// Read by Update's switch each frame and by OnClick, which accepts clicks only in the
        /// settled states Gallery, Ironing, Done, Menu and Board.
        /// </summary>
        private State _state = State.Menu;
        /// <summary>
        /// Appended to a bead's sprite id when a design is saved, so gallery items are rebuilt from
        /// the sprite whose id carries this suffix.
        /// </summary>
        private const string SmallSuffix = "_small";

        /// <summary>
        /// ColorIndex is the entry's position in _colorList, and ColorCount uses it to index its
        /// tally array. Outline is the guide-hint sprite and Normal is the placed sprite. DragIron
        /// counts a bead as finished once its sprite equals Filled.
        /// </summary>
        public struct BeadType
        {
            public int ColorIndex;
            public SpriteType Outline;
            public SpriteType Normal;
            public SpriteType Filled;
        }

        public enum State
        {
            Menu,
            BackToMenu,
            ToBoard,
            Board,
            FromGalleryToMenu,
            ToGallery,
            Gallery,
            FromGameToGallery,
            Ironing,
            ToDone,
            Done,
        }

        public string CameraName = "VectorCamera";
        public string SpriteSheetId = "BeadsAtlas";
        public BeadsLevel[] Levels;
        public TextAsset ColorListFile;
        public PoolReference BeadPool;
        public TextureResourced Board;
        public Camera WorldCamera;
        public UnityTransform HintsRoot;
        public GameObject SplashRoot;
        public GameObject UiRoot;
        public EaseAnimator2[] SplashAnimators;
        public EaseAnimator2[] UiAniamtors;
        public UnityTransform BeadsRoot;

        public AudioReference PlaceSfx;
        private static Dictionary<string, int> fq;
        int _currLevel;
        /// <summary>
        /// One (uv, color index) pair per peg, read from the level's points file, in the same order
        /// as _worldPositions.
        /// </summary>
        List<KeyValuePair<Vector2, int>> _boardPositions;
        /// <summary>
        /// World-space centre of each peg. Its index is the peg index shared with _beads.
        /// </summary>
        List<Vector2> _worldPositions;
        /// <summary>
        /// The bead sitting on each peg, or null while the peg is empty. The board counts as full
        /// when it holds no null.
        /// </summary>
        List<Bead> _beads;
        List<string> _colorList;
        List<BeadBoard.BeadType> _beadTypes;
        List<Bead> _placedBeads;
        /// <summary>
        /// World-unit radii. A pointer must be within PaintDist (38) of a peg centre to auto-paint
        /// it, and a dropped bead within SnapDist (90) to snap onto it. A touch within DragDist
        /// (150) picks up a placed bead, and within DragDist/3 (50) of the iron's area it grabs the
        /// iron.
        /// </summary>
        const float PaintDist = 38.0f;
        const float SnapDist = 90.0f;
        const float DragDist = 150.0f;

        /// <summary>
        /// Color used by auto-paint and shown on the brush tip. It is set to the first color on
        /// load and replaced by each palette click.
        /// </summary>
        BeadBoard.BeadType _autoBeadType;
        float _ironVel;
        float _doneTimer;
        /// <summary>
        /// Number of distinct colors in the last finished board. Above 1 the star score screen is
        /// shown and the Done state waits for it.
        /// </summary>
        int _lastWinColorCount = 1;

        #region IGame Members

        public GameQuit OnQuit { get; set; }

        /// <summary>
        /// Initializes the bead pool and the place sound once, and looks up the world camera by
        /// name. LoadGame repeats the lookup if the reference is lost.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            BeadPool.Initialize();
            PlaceSfx.Initialize();
            WorldCamera = GameObject.Find(CameraName).GetComponent<Camera>();
        }

        public void InitializeGame()
        {
        }

        public void ResetGame()
        {
        }

        public void Pause()
        {
        }

        public void UnPause()
        {
        }

        public void StartGame()
        {
        }

        bool _quiting;

        /// <summary>
        /// With a host callback, it re-enables the camera and invokes and clears OnQuit, so the
        /// callback fires once. Without one, it hands control back to the toddler content menu,
        /// deactivates this game and ends the quitting wait that ExitGame started.
        /// </summary>
        public void QuitGame()
        {
            if (OnQuit != null)
            {
                WorldCamera.enabled = true;
                OnQuit();
                OnQuit = null;
            }
            else
            {
                ToddlerContentMenu.Instance.SetActive(true);
                SetActive(false);

                _quiting = false;
            }
        }

        bool _hasGuide = true;

        /// <summary>
        /// Each activation reloads the sprite atlas and color data through LoadGame.
        /// </summary>
        public override void SetActive(bool active)
        {
            base.SetActive(active);
            if (active)
            {
                LoadGame();
            }
        }

        /// <summary>
        /// Returns every pooled bead, including guide, gallery and placed ones, and then releases
        /// the paper texture and the sprite atlas.
        /// </summary>
        public void UnloadGame()
        {
            BeadPool.DespawnAndUnReserveAll();
            Paper.UnloadResource();
            if (!ResourceDatabase.Current.UnloadSpriteAtlas(SpriteSheetId))
            {
            }
        }

        /// <summary>
        /// Must run before LoadBoard, because it creates _worldPositions and _beads, which
        /// LoadBoard only clears, and it fills _colorList and _beadTypes, which LoadBoard indexes.
        /// </summary>
        public void LoadGame()
        {
            if (WorldCamera == null)
            {
                WorldCamera = GameObject.Find(CameraName).GetComponent<Camera>();
            }
            WorldCamera.enabled = true;
            if (!ResourceDatabase.Current.LoadSpriteAtlas(SpriteSheetId))
            {
                Debug.LogError("Couldn't find sheet: " + SpriteSheetId);
            }
            // The lists are re-created on each load, so colors are not added twice when the game
            // is activated again.
            _boardPositions = new List<KeyValuePair<Vector2, int>>(64);
            _beadTypes = new List<BeadBoard.BeadType>(16);
            _worldPositions = new List<Vector2>(64);
            _beads = new List<Bead>(64);
            _colorList = new List<string>(32);
            var colors = new XmlCollection(ColorListFile.text).Root;
            var spriteDatabase = SpriteDatabase.Current;
            int index = 0;
            // Color nodes are numbered in file order, so the Nth node's name, sprites and
            // ColorIndex all refer to index N.
            foreach(XmlNode colorNode in colors)
            {
                string name = colorNode.GetAttribute("Name").Value;
                _colorList.Add(name);
                BeadBoard.BeadType beadType = new BeadBoard.BeadType() 
                { 
                    ColorIndex = index,
                    Outline = spriteDatabase.Find(colorNode.GetAttribute("Outline").Value),
                    Normal = spriteDatabase.Find(colorNode.GetAttribute("Normal").Value),
                    Filled = spriteDatabase.Find(colorNode.GetAttribute("Filled").Value)
                };
                index++;
                _beadTypes.Add(beadType);
                // Each color Name must equal the name of a palette button in BeadButtons.
                // Otherwise Find returns null and setting BeadType throws a
                // NullReferenceException.
                BeadButtons.Find(a =>
                {
                    return a.name == name;
                }).BeadType = beadType;
            }
            Paper.LoadResource();
            // Auto-paint starts on, painting with the first color from the file, and the toggle
            // indicator is shown to match.
            _autoBeadType = _beadTypes[0];
            _autoPaint = true;
            AutoPaintOn.SetActive(_autoPaint);
        }

        /// <summary>
        /// Resets the pool and the peg lists, loads the level texture, and builds one peg per child
        /// node of the level's points file. The guide outline beads are spawned under HintsRoot
        /// when the file allows them.
        /// </summary>
        public void LoadBoard(int boardIndex)
        {
            _currLevel = boardIndex;

            // The pool is reset before any guide bead is taken, so a previous board's beads are
            // not carried over.
            BeadPool.ResetPool();
            _boardPositions = _boardPositions ?? new List<KeyValuePair<Vector2, int>>(64);
            _boardPositions.Clear();
            _placedBeads = _placedBeads ?? new List<Bead>(64);
            _worldPositions.Clear();
            _beads.Clear();

            var level = Levels[_currLevel];

            Board.LoadResource(level.MainTextureResourcePath);

            if (level.PointsFile != null)
            {
                var quad = Board.GetComponent<SpriteQuad>();
                // The quad height is used as the scale for uv coordinates, so a uv of (1, 0) lies
                // one board height to the right of the layout origin.
                float radius = quad.Height;

                // The layout origin is shifted left by 0.886 and down by 0.5 of the height. With a
                // height of 400 and this object at (0, 0), the origin is (-354.4, -200), and a peg
                // with uv (0.5, 0.5) lands at (-154.4, 0).
                Vector2 centerOffset = new Vector2(radius*0.886f, radius*0.5f);
                Vector2 overallPos = Position2 - centerOffset;

                //next, for use of uv and the right layout
                var pointsCollection = new XmlCollection(level.PointsFile.text);
                var pointsRoot = pointsCollection.Root;
                _hasGuide = pointsRoot.TryGetAttributeBool("HasGuide", true);

                // The optional Offset attribute moves both the board quad and every peg by the
                // same x/y amount, so the pegs stay aligned with the texture.
                var offsetAttribute = pointsRoot.TryGetAttribute("Offset");
                Vector3 offsetVector = offsetAttribute != null ? offsetAttribute.GetVector3() : Vector3.zero;

                quad.Offset = offsetVector;
                overallPos.x += offsetVector.x;
                overallPos.y += offsetVector.y;

                for (int i = 0; i < pointsRoot.Count; i++)
                {
                    var beadNode = pointsRoot.GetChild(i);

                    Vector2 uv = beadNode.GetAttribute("Uv").GetVector2();
                    // IndexOf returns -1 for a color name that is not in the list. The guide
                    // branch below would then index _beadTypes with -1 and throw.
                    int color = _colorList.IndexOf(beadNode.GetAttribute("Color").Value);
                    _boardPositions.Add(new KeyValuePair<Vector2, int>(uv, color));

                    Vector2 finalPos = overallPos + uv*radius;

                    _worldPositions.Add(finalPos);
                    // A null placeholder is added for every peg, so _beads always has as many
                    // entries as _worldPositions.
                    _beads.Add(null);

                    // Guide beads are drawn at half sprite scale with the outline sprite, on a
                    // local z of 1 under HintsRoot. They never enter _beads, so they do not count
                    // toward filling the board.
                    if (_hasGuide)
                    {
                        var b = BeadPool.GetObject<Bead>();
                        //NOTE: Seems to be a bug caused by
                        //      Validate position being called on a parent change.
                        //      Need to set parent to null first.
                        b.transform.parent = null;
                        b.transform.position = finalPos;
                        b.Sprite.SetType(_beadTypes[color].Outline);
                        b.Sprite.Scale = new Vector2(0.5f, 0.5f);
                        b.transform.parent = HintsRoot;
                        b.Spawn();
                        b.transform.SetLocalPositionZ(1);
                        b.transform.localScale = Vector3.one;
                        b.Reserved = true;
                    }
                }
            }

            // The splash and UI animators play clip 0 with 0 and 0.75 as their third argument. The
            // ToBoard state then holds until IsAnimating reports no UI animator playing.
            UiRoot.SetActive(true);
            HintsRoot.gameObject.SetActive(true);
            foreach(var item in SplashAnimators)
            {
                item.Play(0, false, 0);
            }
            foreach (var item in UiAniamtors)
            {
                item.Play(0, false, 0.75f);
            }
            _state = State.ToBoard;
            // Any paper left from an earlier board is stopped and hidden before play starts.
            PaperAnimator.Stop();
            Paper.SetActive(false);
        }

        /// <summary>
        /// Clears placed, guide and gallery beads at once, since all of them come from BeadPool.
        /// </summary>
        void RemoveBeads()
        {
            BeadPool.DespawnAndUnReserveAll();
        }

        /// <summary>
        /// Linear scan by squared distance. It returns -1 only when there are no pegs. On equal
        /// distances the earlier index wins, because the comparison is strict.
        /// </summary>
        int FindClosest(Vector2 pos)
        {
            int index = -1;
            float distSqr = float.MaxValue;
            for (int i = 0; i < _worldPositions.Count; i++)
            {
                var v = pos - _worldPositions[i];
                var d = v.SqrMagnitude();
                if (d < distSqr)
                {
                    distSqr = d;
                    index = i;
                }
            }
            return index;
        }

        #endregion

        /// <summary>
        /// Checks only UiAniamtors. The splash animators do not hold back the ToBoard or BackToMenu
        /// transitions.
        /// </summary>
        bool IsAnimating
        {
            get
            {
                for (int i = 0; i < UiAniamtors.Length; i++)
                {
                    if (UiAniamtors[i].IsPlaying)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        bool _isBoardFilled = false;

        /// <summary>
        /// Shows or hides the iron and resets it to local (-700, -540, -1). If the paper is up, it
        /// plays the paper's clip 1 and lets the animator disable it when finished.
        /// </summary>
        void SetBoardFilled(bool t)
        {
            _isBoardFilled = t;
            BeadIron.SetActive(t);
            BeadIron.transform.localPosition = new Vector3(
                -700, -540, -1);
            if (Paper.Active)
            {
                PaperAnimator.Play(1);
                PaperAnimator.DisableWhenDone = true;
            }
        }

        public BeadIron BeadIron;
        public EaseAnimator2 PaperAnimator;
        public TextureResourced Paper;
        public List<Bead> BeadButtons;
        public EaseAnimator2 GalleryAnimator;
        public UnityTransform GalleryRoot;
        public UnityTransform[] GalleryAnchors;
        public Button GalleryBackBtn;
        public Button GalleryBtn;

        /// <summary>
        /// The FromGalleryToMenu state waits for the gallery animation and then calls RemoveBeads,
        /// which also returns the gallery's pooled beads.
        /// </summary>
        void CloseGalleries()
        {
            GalleryBackBtn.SetActive(false);
            GalleryBtn.SetActive(true);
            _state = State.FromGalleryToMenu;
            GalleryAnimator.Play(1);
        }

        /// <summary>
        /// The gallery beads are spawned before the gallery root is shown and animated in, and the
        /// ToGallery state waits for the animation to finish.
        /// </summary>
        void OpenGallery()
        {
            GalleryBackBtn.SetActive(true);
            GalleryBtn.SetActive(false);
            LoadGalleries();
            GalleryRoot.gameObject.SetActive(true);
            GalleryAnimator.Play(0);
            _state = State.ToGallery;
        }

        /// <summary>
        /// Serializes each bead as its sprite id plus SmallSuffix and its position relative to this
        /// object. It is called only after DragIron has counted every bead as non-null. It then
        /// pushes the new design to slot 0 of a newest-first PlayerPrefs list.
        /// </summary>
        void SaveToGallery()
        {
            var root = new XmlCollection();
            for (int i = 0; i < _beads.Count; i++)
            {
                var b = _beads[i];
                var offset = new XmlAttribute("Pos");
                offset.SetVector2(b.transform.position - Position3);
                root.Root.Add(new XmlNode(
                    "Bead",
                    new XmlAttribute("Sprite", b.Sprite.SpriteType.Id + SmallSuffix),
                    offset));
            }

            // The count is seeded to 0 on first use, so the shift loop below runs zero times.
            if (!PlayerPrefs.HasKey("BeadsGalleryCount"))
            {
                PlayerPrefs.SetInt("BeadsGalleryCount", 0);
            }
            int count = PlayerPrefs.GetInt("BeadsGalleryCount");
            int maxCount = GalleryAnchors.Length;
            
            // Slots are shifted from the top down so that no slot is overwritten before it has
            // been copied. With count 2, slot 1 moves to 2, slot 0 moves to 1, and the new design
            // goes to slot 0.
            for (int i = count-1; i >= 0; i--)
            {
                PlayerPrefs.SetString(
                    "BeadsGallery" + (i+1),
                    PlayerPrefs.GetString("BeadsGallery" + i));
            }

            string output = root.ToString();
            PlayerPrefs.SetString("BeadsGallery0", output);
            print(output);
            // The count is capped at the number of gallery anchors. With 3 anchors and count 3,
            // slot 3 is still written but never read, so the oldest design drops out of view.
            if (count < maxCount)
            {
                PlayerPrefs.SetInt("BeadsGalleryCount", count+1);
            }
        }

        /// <summary>
        /// Because SaveToGallery caps BeadsGalleryCount at GalleryAnchors.Length, each index here
        /// has an anchor.
        /// </summary>
        void LoadGalleries()
        {
            int count = PlayerPrefs.GetInt("BeadsGalleryCount");
            for (int i = 0; i < count; i++)
            {
                LoadGalleryItem(GalleryAnchors[i], PlayerPrefs.GetString("BeadsGallery" + i));
            }
        }

        /// <summary>
        /// Rebuilds one saved design as reserved pool beads parented to the given anchor, at the
        /// saved local positions. The scale is set to one only when the sprite id resolved to a
        /// sprite type.
        /// </summary>
        void LoadGalleryItem(UnityTransform root, string data)
        {
            var collection = new XmlCollection(data);
            var rootNode = collection.Root;
            for (int i = 0; i < rootNode.Count;i++)
            {
                var beadNode = rootNode[i];
                var b = BeadPool.GetObject<Bead>();
                b.Sprite.SetType(beadNode.GetAttribute("Sprite").Value);
                if (b.Sprite.SpriteType != null)
                {
                    b.Sprite.Scale = Vector2.one;
                }
                b.transform.parent = root;
                b.transform.localPosition = beadNode.GetAttribute("Pos").GetVector3();
                b.transform.localScale = Vector3.one;
                b.SetActive(true);
                b.Reserved = true;
            }
        }

        /// <summary>
        /// Runs from the component's context menu. It spawns a random-colored bead on every peg and
        /// marks the board full, so the ironing step can be reached quickly.
        /// </summary>
        [ContextMenu("Fill all")]
        void DebugFillAll()
        {
            for (int i = 0; i < _beads.Count; i++)
            {
                var b = BeadPool.SpawnGet<Bead>(_worldPositions[i]);
                b.BeadType = _beadTypes[UnityEngine.Random.Range(0, _beadTypes.Count)];
                b.transform.localScale = Vector3.one;
                b.OnNormal();
                b.Sprite.Scale = new Vector2(.5f,.5f);
                _beads[i] = b;
            }
            SetBoardFilled(true);
        }

        void DragIron()
        {
            if (_dragPointer == null)
            {
                return;
            }
            // On release the pointer is dropped and the Ironing state remains, so a later touch
            // near the iron resumes ironing.
            if (_dragPointer.IsReleased)
            {
                _dragPointer = null;
            }
            else
            {
                Vector3 pos = WorldCamera.ScreenToWorldPoint(_dragPointer.ScreenPosition);
                pos.z = -2;
                BeadIron.Position3 = pos;

                int count = 0;

                for (int i = 0; i < _beads.Count;i++)
                {
                    var b = _beads[i];
                    if (b == null)
                    {
                        continue;
                    }
                    if (BeadIron.PointInArea(b.Position2))
                    {
                        count++;
                        b.OnIroned();
                    }
                    else if(b.Sprite.SpriteType == b.BeadType.Filled)
                    {
                        count++;
                    }
                }

                // The count is raised only for non-null beads, so equality also guarantees the
                // board is full before SaveToGallery reads every bead.
                if (count == _beads.Count)
                {
                    PaperAnimator.Play(1);

                    SaveToGallery();

                    _state = State.ToDone;
                    // Clearing the flag stops AssignPointer from grabbing the iron again while it
                    // slides away.
                    _isBoardFilled = false;
                }

            }
        }

        /// <summary>
        /// Counts distinct colors among the placed beads. For example, a board of red and blue
        /// beads returns 2. Every peg must hold a bead, because each entry's BeadType is read
        /// without a null check.
        /// </summary>
        public int ColorCount()
        {
            int[] colorCount = new int[_colorList.Count];
            for (int i = 0; i < _colorList.Count; i++)
            {
                colorCount[i] = 0;
            }
            for (int i = 0; i < _beads.Count; i++)
            {
                var b = _beads[i];
                colorCount[b.BeadType.ColorIndex]++;
            }
            int filled = 0;
            for (int i = 0; i < _colorList.Count; i++)
            {
                if (colorCount[i] > 0)
                {
                    filled++;
                }
            }
            return filled;
        }

        UnityTransform _animateElement;

        /// <summary>
        /// Restores the previous element to normal scale before switching to the new one, so two
        /// buttons never stay stretched at once.
        /// </summary>
        public void AnimateButton(UnityTransform t)
        {
            if (_animateElement != null)
            {
                _animateElement.localScale = Vector3.one;
            }
            _animateElement = t;
            _animElemTimer = 0;
        }

        float _animElemTimer;

        private bool _autoPaint = false;
        public GameObject AutoPaintOn;
        public Sprite BrushTip;
        public float BounceSpeed = 1.0f;

        /// <summary>
        /// Drives the button bounce, the wait for a quit fade, and the per-state behaviour in that
        /// order.
        /// </summary>
        void Update()
        {
            if (_animateElement != null)
            {
                // The timer goes from 0 to 1 at BounceSpeed*1.5 per second. On the frame it
                // finishes, the element is reset and the method returns early, so the state
                // machine skips that frame.
                if (Mathr.SeekLinear(ref _animElemTimer, 1, BounceSpeed*1.5f*RTime.SmoothDelta))
                {
                    _animElemTimer = 0;
                    _animateElement.localScale = Vector3.one;
                    _animateElement = null;
                    return;
                }
                else
                {
                    float scale = EaseMath.Punch(_animElemTimer, 1.0f);
                    // The punch value stretches the width by up to 30% and the height by up to
                    // 10%.
                    Vector3 realScale = new Vector3(1.0f + scale * 0.3f, 1.0f+ scale * 0.1f, 1);
                    _animateElement.localScale = realScale;
                }
            }
            #region Update state
            if (_quiting)
            {

                // Waits until the content menu's fader has stopped, and only when there is no host
                // callback, before finishing the quit.
                if (OnQuit == null && !ToddlerContentMenu.Instance.Fader.IsPlaying)
                {
                    QuitGame();
                }
            }


            switch(_state)
            {
            case State.Menu:
                {
                    break;
                }
            // Beads are cleared and the UI hidden only after the UI animators have played clip 1
            // to the end.
            case State.BackToMenu:
                {
                    //Resets the beads
                    if (!IsAnimating)
                    {
                        RemoveBeads();
                        UiRoot.SetActive(false);
                        _state = State.Menu;
                    }
                    break;
                }
            case State.ToBoard:
                {
                    if (!IsAnimating)
                    {
                        _state = State.Board;
                    }
                    break;
                }
            case State.FromGalleryToMenu:
                {
                    if (!GalleryAnimator.IsPlaying)
                    {
                        RemoveBeads();
                        _state = State.Menu;
                    }
                    break;
                }
            case State.ToGallery:
                {
                    if (!GalleryAnimator.IsPlaying)
                    {
                        _state = State.Gallery;
                    }
                    break;
                }
            case State.Ironing:
                {
                    if (_dragPointer != null)
                    {
                        DragIron();
                    }
                    break;
                }
            case State.ToDone:
                {
                    // With no star score screen present, the iron animation and score are skipped
                    // and play goes straight back to the menu and then the gallery.
                    if(ToddlerGarage.StarScoreScreen.Instance == null)
                    {
                        BackToMenu();
                        _state = State.FromGameToGallery;
                    }
                    else
                    {
                        // The speed starts at no less than 60, gains 6000 per second, and then
                        // grows by a factor of (1 + dt) three times. At dt 0.016 from rest it goes
                        // 60, 156, then about 163.6, which moves the iron about 2.6 units that
                        // frame.
                        _ironVel = _ironVel.Max(60);
                        _ironVel += RTime.SmoothDelta * 6000;
                        _ironVel += _ironVel * RTime.SmoothDelta;
                        _ironVel += _ironVel * RTime.SmoothDelta;
                        _ironVel += _ironVel * RTime.SmoothDelta;

                        BeadIron.transform.localPosition += new Vector3(-1, -0.5f, 0) * (RTime.SmoothDelta * _ironVel);
                        // The iron slides down and to the left until it is more than 1500 units
                        // from its parent's origin.
                        if (BeadIron.transform.localPosition.SqrMagnitude() > 1500 * 1500)
                        {
                            _ironVel = 0;
                            _lastWinColorCount = ColorCount();
                            // A board with more than one color gets the three-star screen and a
                            // longer wait of 1.7 seconds. A single-color board waits 0.7 seconds
                            // without a score.
                            if (_lastWinColorCount > 1)
                            {
                                ToddlerGarage.StarScoreScreen.Instance.Show(3);
                                _doneTimer = 1.7f;
                            }
                            else
                            {
                                _doneTimer = 0.7f;
                            }
                            _state = State.Done;
                        }
                    }
                    break;
                }
            case State.Done:
                {
                    if (_lastWinColorCount > 1 && !ToddlerGarage.StarScoreScreen.Instance.IsDone)
                    {
                        //Wait
                    }
                    else
                    {

                        // Counts down in real time, once the score screen reports done when it is
                        // shown.
                        _doneTimer -= RTime.RealDelta;
                        if (_doneTimer <= 0)
                        {
                            if (_lastWinColorCount > 1)
                            {
                                ToddlerGarage.StarScoreScreen.Instance.Hide();
                            }
                            BackToMenu();
                            _state = State.FromGameToGallery;
                        }
                    }
                    break;
                }
            case State.FromGameToGallery:
                {
                    // Waits on the first UI animator only, which BackToMenu has just set playing
                    // clip 1.
                    if (!UiAniamtors[0].IsPlaying)
                    {
                        OpenGallery();
                    }
                    break;
                }
            case State.Board:
                {
                    // Auto-paint mode paints the nearest peg within PaintDist while the pointer is
                    // held. Manual mode moves a single dragged bead and drops it on release.
                    if (_autoPaint)
                    {
                        if (_dragPointer != null)
                        {
                            if(!_dragPointer.IsReleased)
                            {
                                //AutoPaint
                                var wpos = (Vector2)WorldCamera.ScreenToWorldPoint(_dragPointer.ScreenPosition);
                                int index = FindClosest(wpos);
                                var dif = wpos;
                                if (index >= 0)
                                {
                                    if ((_worldPositions[index] - dif).SqrMagnitude() < PaintDist * PaintDist)
                                    {
                                        if (_beads[index] != null)
                                        {
                                            var b = _beads[index];
                                            // A bead is recoloured, and the sound played, only
                                            // when its Normal sprite differs, so dragging over
                                            // beads of the same color stays silent.
                                            if (_autoBeadType.Normal != b.BeadType.Normal)
                                            {
                                                b.BeadType = _autoBeadType;
                                                b.OnNormal();
                                                PlaceSfx.Play();
                                            }
                                        }
                                        else
                                        {
                                            var b = BeadPool.GetObject<Bead>();
                                            b.BeadType = _autoBeadType;
                                            b.OnNormal();
                                            b.Sprite.Scale = new Vector2(.5f, .5f);
                                            Vector3 v = _worldPositions[index];
                                            // Placed beads sit at z -1, in front of the guide
                                            // outlines at local z 1 and behind a dragged bead at z
                                            // -10.
                                            v.z = -1;
                                            b.Position3 = v;
                                            b.transform.parent = BeadsRoot;
                                            b.transform.localScale = Vector3.one;
                                            b.Spawn();
                                            _beads[index] = b;
                                            //Check if board is filled
                                            if (!_beads.Contains(null))
                                            {
                                                SetBoardFilled(true);
                                                _dragPointer = null;
                                            }
                                            PlaceSfx.Play();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (_dragBead != null)
                        {
                            if (_dragPointer.IsReleased)
                            {
                                // The drop is judged by where the dragged bead is when the pointer
                                // is released.
                                Vector2 dragPos = _dragBead.Position2;
                                int index = FindClosest(dragPos);
                                var dif = dragPos;
                                if (index >= 0)
                                {
                                    // A drop within SnapDist of a filled peg copies the sprite
                                    // and BeadType onto that bead and removes the dragged one.
                                    // ColorCount reads the peg's BeadType.
                                    if ((_worldPositions[index] - dif).SqrMagnitude() < SnapDist * SnapDist)
                                    {
                                        if (_beads[index] != null)
                                        {
                                            _beads[index].BeadType = _dragBead.BeadType;
                                            _beads[index].Sprite.SetType(_dragBead.Sprite.SpriteType);
                                            _dragBead.DeSpawn();
                                        }
                                        else
                                        {
                                            _dragBead.Position3 = _worldPositions[index];
                                            _beads[index] = _dragBead;
                                            // Moving the bead onto an empty peg may fill the
                                            // board, which brings up the iron.
                                            _dragBead.transform.parent = BeadsRoot;
                                            //Check if board is filled
                                            if (!_beads.Contains(null))
                                            {
                                                SetBoardFilled(true);
                                            }
                                        }
                                        PlaceSfx.Play();
                                    }
                                    else
                                    {
                                        // A drop farther than SnapDist from every peg discards the
                                        // bead back to the pool.
                                        _dragBead.DeSpawn();
                                    }
                                }
                                else
                                {
                                    _dragBead.DeSpawn();
                                }

                                _dragBead = null;
                                _dragPointer = null;
                            }
                            else
                            {
                                // While held, the bead follows the pointer at z -10, in front of
                                // the board's beads.
                                Vector3 dragPos = WorldCamera.ScreenToWorldPoint(_dragPointer.ScreenPosition);
                                dragPos.z = -10;
                                _dragBead.transform.position = dragPos;
                            }
                        }
                    }
                    break;
                }
            case State.Gallery:
                {
                    break;
                }
        }
        #endregion
        }

        //Input handling
        #region IPointerHandler Members


        Bead _dragBead;
        InputPointer _dragPointer;

        /// <summary>
        /// Checks are made in priority order: any touch closes an open gallery; a touch near the
        /// iron on a full board starts ironing; in auto-paint the Board state claims every pointer;
        /// visible paper blocks the rest; and otherwise a touch near a placed bead picks it up.
        /// Returning true claims the pointer.
        /// </summary>
        public bool AssignPointer(InputPointer pointer)
        {
            Vector2 wpos = WorldCamera.ScreenToWorldPoint(pointer.ScreenPosition);

            if (_state == State.Gallery)
            {
                CloseGalleries();
            }

            // The paper is shown and animated in only when it is hidden, so repeated grabs of the
            // iron do not restart its animation.
            if (_isBoardFilled && BeadIron.AreaDistance(wpos) < DragDist/3)
            {
                if (!Paper.Active)
                {
                    PaperAnimator.Stop();
                    Paper.SetActive(true);
                    PaperAnimator.DisableWhenDone = false;
                    PaperAnimator.Play();
                }
                _dragPointer = pointer;
                _state = State.Ironing;
                return true;
            }

            if (_state == State.Board && _autoPaint)
            {
                _dragPointer = pointer;
                pointer.State = ActionState.Unused2;
                return true;
            }

            if (Paper.Active)
            {
                return false;
            }

            // A nearest peg is needed only for the pick-up case. A board with no pegs returns -1
            // and the pointer is declined.
            int index = FindClosest(wpos);
            if (index < 0 || _state != State.Board)
            {
                return false;
            }

            //If there is a bead, move it around
            if (_beads[index] != null)
            {
                if ((_worldPositions[index] - wpos).SqrMagnitude() < DragDist * DragDist)
                {
                    _dragPointer = pointer;
                    _dragBead = _beads[index];
                    // The bead is taken off its peg and unparented so it can follow the pointer.
                    // Clearing the peg makes the board not full, which hides the iron.
                    _dragBead.transform.parent = null;
                    _dragBead.transform.SetLocalPositionZ(-10);
                    _beads[index] = null;
                    SetBoardFilled(false);

                    return true;
                }
            }

            return false;
        }

        public void ReleasePointer(InputPointer pointer)
        {
        }

        public bool CanReceivePointers
        {
            get { return true; }
        }

        #endregion

        /// <summary>
        /// With a host callback, the camera is disabled and OnQuit invoked, but it is not cleared.
        /// Otherwise the content menu is told to close and _quiting makes Update call QuitGame once
        /// the fader stops.
        /// </summary>
        private void ExitGame()
        {
            if (OnQuit != null)
            {
                WorldCamera.enabled = false;
                OnQuit();
            }
            else
            {
                ToddlerContentMenu.Instance.CloseGame();
                _quiting = true;
            }
        }

        /// <summary>
        /// Hides the iron, paper and hints, plays clip 1 on all animators with the splash delayed
        /// by 0.75, and enters BackToMenu, which clears the beads once the UI animation ends.
        /// </summary>
        void BackToMenu()
        {
            BeadIron.SetActive(false);
            Paper.SetActive(false);
            HintsRoot.gameObject.SetActive(false);
            _state = State.BackToMenu;
            foreach (var item in SplashAnimators)
            {
                item.Play(1, false, 0.75f);
            }
            foreach (var item in UiAniamtors)
            {
                item.Play(1, false, 0f);
            }
        }


        #region IGuiEventReciever Members

        public void OnClick(IGuiClickable sender, WorldPointer pointer)
        {
            // Clicks during any transition are ignored, which keeps level loads and gallery
            // changes from overlapping an animation.
            switch (_state)
            {
                case State.Gallery:
                case State.Ironing:
                case State.Done:
                case State.Menu:
                case State.Board:
                    break;
                default:
                    return;
            }
            switch(sender.Name)
            {
                case "btn_home":
                    // In the gallery, home only closes the gallery and does not animate the button
                    // or exit the game.
                    if (_state == State.Gallery)
                    {
                        CloseGalleries();
                        return;
                    }
                    AnimateButton((sender as Control).transform);
                    ExitGame();
                    break;
                case "btn_back":
                    if (_state == State.ToGallery || _state == State.Gallery)
                    {
                        CloseGalleries();
                    }
                    else
                    {
                        BackToMenu();
                    }
                    break;
                case "btn_guide":
                    if (_hasGuide)
                    {
                        HintsRoot.gameObject.SetActive(!HintsRoot.gameObject.activeSelf);
                    }
                    break;

                case "btn_gallery":
                    OpenGallery();
                    break;

                case "AutoOff":
                    _autoPaint = !_autoPaint;
                    AutoPaintOn.SetActive(_autoPaint);
                    break;

                // Level buttons do nothing while the gallery is open. btn_01 to btn_06 load
                // Levels[0] to Levels[5], so Levels needs at least as many entries as there are
                // buttons.
                case "btn_01":
                    if(_state == State.Gallery)
                    {
                        return;
                    }
                    LoadBoard(0);
                    break;
                case "btn_02":
                    if (_state == State.Gallery)
                    {
                        return;
                    }
                    LoadBoard(1);
                    break;
                case "btn_03":
                    if (_state == State.Gallery)
                    {
                        return;
                    }
                    LoadBoard(2);
                    break;
                case "btn_04":
                    if (_state == State.Gallery)
                    {
                        return;
                    }
                    LoadBoard(3);
                    break;
                case "btn_05":
                    if (_state == State.Gallery)
                    {
                        return;
                    }
                    LoadBoard(4);
                    break;
                case "btn_06":
                    if (_state == State.Gallery)
                    {
                        return;
                    }
                    LoadBoard(5);
                    break;

                // Any other sender is treated as a palette bead and must carry Bead and
                // ColorAttachement components. It sets the brush tint and the auto-paint color and
                // takes the clicking pointer as the drag pointer.
                default:
                    {
                        _dragPointer = pointer.Pointer;
                        var b = (sender as Control).GetComponent<Bead>();
                        var color = b.GetComponent<ColorAttachement>();
                        ((SpriteQuad)BrushTip).Tint = color.Color;
                        _autoBeadType = b.BeadType;
                        // In auto-paint, the selected color is all that changes. In manual mode, a
                        // new half-scale bead is spawned at the pointer, and the Board state moves
                        // it and drops it on release. Both paths return early, so palette beads
                        // skip the button bounce.
                        if (_autoPaint)
                        {
                            return;
                        }
                        _dragBead = BeadPool.GetObject<Bead>();
                        _dragBead.BeadType = b.BeadType;
                        _dragBead.OnNormal();
                        _dragBead.Sprite.Scale = new Vector2(.5f, .5f);
                        _dragBead.Position2 = pointer.WorldPosition;
                        _dragBead.SetActive(true);
                        return;
                    }
            }
            // Only the named buttons that break out of the switch get the bounce animation.
            AnimateButton((sender as Control).transform);
        }

        public void OnSubmit(TextInput sender)
        {
        }

        public void OnSnap(ScrollList sender)
        {
        }

        #endregion
    }
}
