/*
 * Runs a children's painting game on a canvas made of 64-pixel square textures. Pointer presses
 * either stamp brush masks or flood fill, and in brush mode Update keeps painting each frame for
 * pointers that AssignPointer tagged. Every write goes through SetPixel, which updates a
 * full-canvas color grid and a per-sector color grid and marks that sector dirty;
 * UpdateChangedTextures then uploads only the dirty sectors. Choosing a picture set loads its top
 * layer and fill reference, and UpdateRef places that reference inside the canvas so fills can map
 * reference pixels to canvas pixels. LoadGame builds the textures, grids, brushes and flood filler
 * and must run before painting, while UnloadGame tears them down; saved drawings rotate through
 * six PNG slots tracked in PlayerPrefs.
 */
#pragma warning disable 0414
using System.Collections.Generic;
using UnityEngine;
using Rapid.Sprites;
using Rapid.Collections;
using Rapid.Input;
using Rapid.Unity;

namespace ZalteVio.ToddlerGarage
{
    public class ToddlerPaint : Rapid.Unity.MonoExtended, IGame, Rapid.Input.IPointerHandler, Rapid.Unity.Gui.IGuiEventReciever
    {
        public enum PaintMode
        {
            Brush,
            FloodFill
        }

        /// <summary>
        /// Matches colors whose summed absolute RGB differences from Ref are at most Threshold,
        /// ignoring alpha. Against white, (240,240,240) sums to 45 and matches, while (230,230,230)
        /// sums to 75 and does not.
        /// </summary>
        public class ColorFill :
            Rapid.IEvaluator<Color32>
        {
            public Color32 Ref = new Color32(255, 255, 255, 255);
            public int Threshold = 70;

            public bool Evaluate(Color32 value)
            {
                return Rapid.Mathr.Abs(this.Ref.r - value.r) +
                    Rapid.Mathr.Abs(this.Ref.g - value.g) +
                    Rapid.Mathr.Abs(this.Ref.b - value.b)
                    <= this.Threshold;
            }

            public bool Evaluate(ref Color32 value)
            {
                return Rapid.Mathr.Abs(this.Ref.r - value.r) +
                    Rapid.Mathr.Abs(this.Ref.g - value.g) +
                    Rapid.Mathr.Abs(this.Ref.b - value.b)
                    <= this.Threshold;
            }
        }

        /// <summary>
        /// Matches any pixel that is not fully opaque. On a fill reference this lets a fill spread
        /// through transparent and semi-transparent areas and stop at opaque outline pixels.
        /// </summary>
        public class ColorAlphaFill :
            Rapid.IEvaluator<Color32>
        {
            public bool Evaluate(Color32 value)
            {
                return (value.a < 255);
            }

            public bool Evaluate(ref Color32 value)
            {
                return (value.a < 255);
            }
        }

        /// <summary>
        /// AssignPointer writes this value to pointer.State, and Update uses it to find the
        /// pointers that began a brush stroke.
        /// </summary>
        private const int Painting = 32;
        /// <summary>
        /// Side length in pixels of each sector texture, so a 1024-pixel canvas side gives 16
        /// sectors.
        /// </summary>
        private const int SubSize = 64;
        private const byte InactiveAlpha = 100;
        /// <summary>
        /// Largest summed RGB difference from the tapped reference color that a color-map pixel may
        /// have and still count as part of the tapped region.
        /// </summary>
        private const int DiffThresh = 51;

        #region Fields

        /// <summary>
        /// LoadGame recomputes the width from the canvas bounds, capped at 1024 and rounded up to a
        /// power of two; the height keeps its 1024 value.
        /// </summary>
        private int CanvasWidth = 1024;
        private int CanvasHeight = 1024;
        private PaintMode _paintMode;

        /// <summary>
        /// Holds the GPU texture for each sector; these textures are what the canvas quads display.
        /// </summary>
        private Rapid.Collections.SectorGridSquared2<Texture2D> _canvas;
        /// <summary>
        /// Holds the CPU color copy of each sector, which UpdateChangedTextures uploads with
        /// SetPixels32 when the sector is flagged in _canvasesChanged.
        /// </summary>
        private Rapid.Collections.GridSquared2<Rapid.Collections.GridSquared2<Color32>> _canvasGrids;
        private Rapid.Collections.GridSquared2<SpriteQuad> _canvasQuads;
        private Rapid.Collections.GridSquared2<bool> _canvasesChanged;

        /// <summary>
        /// FillColorThreshold paints reference pixels whose alpha is at or below this byte.
        /// </summary>
        private readonly byte AThresh = Rapid.Mathr.PercentToByte(.8f);

        /// <summary>
        /// Index into Sets; -1 means a blank canvas with no top layer or fill reference.
        /// </summary>
        private int _currentSet = -1;

        private Rapid.Collections.IGrid2<Color32>[] _brushes;
        /// <summary>
        /// Full-canvas color grid kept in step with the sector grids by SetPixel. Brush blending
        /// reads from it, blank-canvas flood fills run on it, and SaveImage crops from it.
        /// </summary>
        private Rapid.Collections.GridSquared2<Color32> _grid;
        private ColorFill _colorEval;
        private Rapid.Collections.FloodFill2<Color32> _floodfill;
        private ColorAlphaFill _refEval;

        private Color32 _paintColor = Color.white;

		private Rapid.Unity.Aabb2 _canvasBounds;
        /// <summary>
        /// Canvas-pixel position of the top layer's lower corner, set by UpdateRef. Reference pixel
        /// (x,y) corresponds to canvas pixel _outlineOffsetMin + (x,y).
        /// </summary>
        private Rapid.Point2 _outlineOffsetMin = Rapid.Point2.Zero;
        private Rapid.Point2 _outlineOffsetMax = Rapid.Point2.Zero;
        private Rapid.Point2 _topSize = Rapid.Point2.Zero;

        /// <summary>
        /// Pixel rectangle, relative to the canvas minimum, that SaveImage crops out of _grid.
        /// </summary>
        private Rapid.PointRect2 _canvasArea;

        private int _brushIndex = 1;
        /// <summary>
        /// Half the current brush height, subtracted from the pointer pixel so that the brush mask
        /// is centred on it.
        /// </summary>
        private int _brushSizeHalf = 16;

        /// <summary>
        /// LoadGame sets both conversion factors from the VectorGraphics camera setting.
        /// </summary>
        private float _pixelsToWorld = 1;
        private float _worldToPixels = 1;

        private Rapid.Point2 _canvasPixelSize = Rapid.Point2.Zero;
        private Vector2 _canvasSize = Vector2.zero;

        public Camera CameraConvert;

        public Rapid.Unity.EaseAnimator2 DropInAnimator;
        public Rapid.Unity.EaseAnimator2 DropInAnimator2;

        public List<PaintFillSet> Sets;

        public Transform CanvasMin;
        public Transform CanvasMax;
        public Transform CanvasAreaMin;
        public Transform CanvasAreaMax;

		public SpriteQuad TopQuad;
        public Transform FrameCenter;
        public List<SpriteBase> ColorableItems;
        public SpriteQuad BgQuad;

        public Texture2D[] BrushTextures;

        public Rapid.Unity.PoolReference QuadPool;

        public Rapid.Unity.AudioReference TrashSound;
        public Rapid.Unity.AudioReference ColorSelectSound;

        public Rapid.Sprites.Sprite[] SpritesToInit;
        public Rapid.Sprites.Sprite[] SmallBrushSprites;
        public Rapid.Sprites.Sprite[] LargeBrushSprites;
        public Rapid.Sprites.Sprite[] FillSprites;

        public float Inset = 120;
        #endregion Fields

        #region Properties
        private bool _quiting = false;

        public GameObject[] ImageHolders;
        public SpriteQuadEdit[] Images;

        public Rapid.Unity.EaseAnimator2 GalleryAnimator;

        /// <summary>
        /// Returns null while _currentSet is -1.
        /// </summary>
        public PaintFillSet CurrentSet
        {
            get
            {
                return (this._currentSet >= 0 ? this.Sets[this._currentSet] : null);
            }
        }

        public Rapid.Collections.IGrid2<Color32> FloodFillRef
        {
            get
            {
                var set = this.CurrentSet;
                return (set == null ? null : set.FloodFillReference);
            }
        }

        /// <summary>
        /// Returns 0 when no set is selected, so a caller never dereferences a missing reference.
        /// </summary>
        private int CurrentRefWidth
        {
            get
            {
                return (this._currentSet >= 0 ? this.CurrentSet.FloodFillReference.Width : 0);
            }
        }
        private int CurrentRefHeight
        {
            get
            {
                return (this._currentSet >= 0 ? this.CurrentSet.FloodFillReference.Height : 0);
            }
        }

        public Rapid.Collections.IGrid2<Color32> CurrentBrush
        {
            get
            {
                return this._brushes[this._brushIndex];
            }
        }

        public GameQuit OnQuit { get; set; }
        #endregion Properties

        /// <summary>
        /// Awake needs a scene object named VectorCamera that has a Camera; without it, Find
        /// returns null and the GetComponent call throws.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            this.QuadPool.Initialize();
            this.TrashSound.Initialize();
            this.ColorSelectSound.Initialize();
            this.CameraConvert = UnityEngine.GameObject.Find("VectorCamera").GetComponent<Camera>();
        }

        #region IGame

        public void InitializeGame()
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

        public void QuitGame()
        {
        }

        /// <summary>
        /// Selects the first set, so Sets must not be empty. The set is loaded before the canvas is
        /// cleared, and the game starts in flood-fill mode with white paint.
        /// </summary>
        public void ResetGame()
        {
			this._currentSet = 0;
			this.UpdateSet();
			this.ClearCanvas();
			this.SetPaintColor(Color.white);
			this.SetPaintMode (PaintMode.FloodFill);
        }

        public void LoadGame()
        {
            if (!Rapid.Unity.ResourceDatabase.Current.LoadSpriteAtlas("PaintGame_bytes"))
            {
                Debug.LogError("Couldn't find sheet PaintGame");
            }
			// The camera scale and pixels-per-unit of this layer define every world-to-pixel
			// conversion used below.
			int layer = UnityEngine.LayerMask.NameToLayer ("VectorGraphics");
			var camSetting = Rapid.Sprites.SpriteDatabase.Current.GetCameraSetting(layer);
			this._pixelsToWorld = camSetting.Scale;
			this._worldToPixels = camSetting.PixelsPerUnit;
            this._canvasBounds = new Rapid.Unity.Aabb2(this.CanvasMin.position, this.CanvasMax.position);
            this._canvasSize = this._canvasBounds.Size;

            var cabounds = new Rapid.Unity.Aabb2(this.CanvasAreaMin.position, this.CanvasAreaMax.position);
            // Converts the offset of the save area from the canvas minimum into pixels. An area
            // starting 0.5 units right of the canvas at 100 pixels per unit gives caMin.x = 50.
            var caMin = ((cabounds.Min - this._canvasBounds.Min) * this._worldToPixels).Point();
            this._canvasArea = new Rapid.PointRect2(
                caMin, 
                caMin + (cabounds.Size * this._worldToPixels).Point());

            this._canvasPixelSize = (this._canvasBounds.Size * this._worldToPixels).Point();
            // For a canvas 7.5 units wide at 100 pixels per unit, the rounded width is 750, which
            // is not a power of two, so the next power of two, 1024, is used.
            this.CanvasWidth = Rapid.Mathr.Min(Rapid.Mathr.RoundInt(this._canvasSize.x * this._worldToPixels), 1024);
            this.CanvasWidth = (Rapid.Mathr.IsPowerOfTwo(this.CanvasWidth) ? this.CanvasWidth : Rapid.Mathr.NextPowerOfTwo(this.CanvasWidth));

			// Builds a grid of CanvasWidth/SubSize by CanvasHeight/SubSize sectors, for example 16
			// by 16 for 1024 by 1024.
			this._canvas = new Rapid.Collections.SectorGridSquared2<Texture2D>(
				new Rapid.Point2(this.CanvasWidth / SubSize,
                    this.CanvasHeight / SubSize), SubSize);
			for (Rapid.Point2 sector = Rapid.Point2.Zero; sector.y < this._canvas.Height; sector.y++) {
				for (sector.x = 0; sector.x < this._canvas.Width; sector.x++) {
					
					// Each sector texture is created linear and without mipmaps, then given point
					// filtering and clamping and cleared to opaque white before its first upload.
					this._canvas[sector] = new Texture2D (SubSize, SubSize, TextureFormat.ARGB32, false, true);
					this._canvas[sector].anisoLevel = 0;
					this._canvas[sector].filterMode = FilterMode.Point;
					this._canvas[sector].wrapMode = TextureWrapMode.Clamp;
					this._canvas [sector].Clear (new Color32 (255, 255, 255, 255));
					this._canvas[sector].Apply(false);
				}
			}

			this._canvasGrids = new Rapid.Collections.GridSquared2<Rapid.Collections.GridSquared2<Color32>>(this._canvas.Size);
			this._canvasesChanged = new Rapid.Collections.GridSquared2<bool>(this._canvas.Size);
			this._canvasesChanged.Fill(false);
			this._canvasQuads = new Rapid.Collections.GridSquared2<SpriteQuad>(this._canvas.Size);
			for (Rapid.Point2 v = Rapid.Point2.Zero; v.y < this._canvas.Height; v.y++)
                for (v.x = 0; v.x < this._canvas.Width; v.x++)
                {
                    this._canvasGrids[v] = new Rapid.Collections.GridSquared2<Color32>(SubSize, SubSize);
					this._canvasGrids [v].Fill (new Color32 (255, 255, 255, 255));
                    // Each pooled quad is sized to one sector, anchored at its top-left corner,
                    // placed at the sector index times SubSize pixels (converted to world units)
                    // from CanvasMin, and set to show that sector's texture.
                    var quad = this.QuadPool.GetObject<Rapid.Unity.PooledObject>();
                    quad.Reserved = true;
					var sprite = quad.GetComponent<Rapid.Sprites.SpriteQuad>();
                    sprite.SetSize(SubSize * this._pixelsToWorld, SubSize * this._pixelsToWorld);
                    sprite.Anchors = SpriteFlags.AnchorLeft | SpriteFlags.AnchorTop;
					sprite.transform.SetParent(CanvasMin.transform, new Vector3(v.x * SubSize * this._pixelsToWorld, v.y * SubSize * this._pixelsToWorld));
                    sprite.Layer = layer;
					quad.SetActive(true);
					sprite.renderer.material.mainTexture = this._canvas[v];
					this._canvasQuads[v] = sprite;
				}
			// Releases the pool reservation and hides each quad whose maximum corner lies outside
			// the canvas bounds, so sectors added by rounding up to a power of two are not drawn.
			foreach (var v in this._canvasQuads)
			{
					var p = v.Bounds2.Max;
					v.GetInterface<Rapid.Unity.IPooled>().Reserved = false;
					v.SetActive(_canvasBounds.Contains(p));
			}

			// The flood filler starts out bound to this full grid with the color evaluator;
			// reference fills borrow it and then restore both.
			this._grid = new Rapid.Collections.GridSquared2<Color32> (this.CanvasWidth, this.CanvasHeight);
			this._grid.Fill(new Color32(255, 255, 255, 255));
            this._colorEval = new ColorFill();
            this._refEval = new ColorAlphaFill();
            this._floodfill = new Rapid.Collections.FloodFill2<Color32>(this._grid, this._colorEval, 512);
            this._brushes = new Rapid.Collections.IGrid2<Color32>[this.BrushTextures.Length];
            for (int i = 0; i < this.BrushTextures.Length; i++)
            {
                // The brush textures become color grids, and Paint uses only the alpha channel of
                // each as a stamp mask.
                this._brushes[i] = this.BrushTextures[i].ToMap();
            }
            // The default brush index is 1, so BrushTextures needs at least two entries.
            this.SetBrushSize(this._brushIndex);
            foreach (var s in this.SpritesToInit)
                s.TryInitialize();
            // The button opacities match the default large brush: large-brush sprites at 255,
            // small-brush and fill sprites dimmed to 100.
            foreach (var s in this.SmallBrushSprites)
                s.Opacity = 100;
            foreach (var s in this.LargeBrushSprites)
                s.Opacity = 255;
            foreach (var s in this.FillSprites)
                s.Opacity = 100;
		}

        /// <summary>
        /// Destroys the gallery textures, detaches and hides the canvas quads, destroys the sector
        /// textures, unloads every set and returns pooled quads. Painting then needs LoadGame
        /// again, because the grids and brushes are set to null.
        /// </summary>
        public void UnloadGame()
        {
            Debug.Log("UNLOADED PAINT GAME");
            this._floodfill = null;
			this._grid = null;

			foreach (var v in Images) {
				Destroy (v.renderer.material.mainTexture);
				v.renderer.material.mainTexture = null;
			}
			foreach (var v in this._canvasQuads) {
				v.renderer.material.mainTexture = null;
				v.transform.parent = null;
				v.SetActive (false);
			}
			for (int i = 0; i < this._canvas.Capacity; i++) {
				Destroy (this._canvas [i]);
			}
			foreach (var v in this.Sets)
                v.Unload();
            this._canvas = null;
			this._canvasGrids = null;
			this._canvasQuads = null;
			this._brushes = null;
            this.QuadPool.DespawnAndUnReserveAll();

			if(Rapid.Unity.SpriteCollector.Instance != null)
				Rapid.Unity.ResourceDatabase.Current.UnloadSpriteAtlas ("PaintGame_bytes", false);
        }
        #endregion IGame

        #region Events

        void OnApplicationQuit()
        {
            this.UnloadGame();
        }

        /// <summary>
        /// Can step down to -1, the blank canvas. The old set is unloaded before the index changes
        /// because CurrentSet is read from the index.
        /// </summary>
        void PreviousLevel()
        {
            if (this._currentSet <= -1)
                return;


            if (this.CurrentSet != null)
				this.CurrentSet.Unload();

            this._currentSet--;
            this.ClearCanvas();
            this.UpdateSet();
        }

        /// <summary>
        /// Stops at the last set; as in PreviousLevel, the old set is unloaded while the index
        /// still points at it.
        /// </summary>
        void NextLevel()
        {
            if (this._currentSet >= this.Sets.Count - 1)
                return;
            

            if (this.CurrentSet != null)
				this.CurrentSet.Unload();

            this._currentSet++;
            this.ClearCanvas();
            this.UpdateSet();
        }

        /// <summary>
        /// Selects the set whose ResourcePath ends with the button name, ignoring case. If none
        /// matches, FindIndex gives -1 and the canvas turns blank. Choosing the set already shown
        /// leaves the canvas untouched.
        /// </summary>
        void LoadRef(string name)
        {
            var c = this.Sets.FindIndex(s => Rapid.StringTools.EndsWithAnyCase(s.ResourcePath, name));

            if (this._currentSet == c)
                return;


            if (this.CurrentSet != null)
                this.CurrentSet.Unload();

            this._currentSet = c;
            this.UpdateSet();
            this.ClearCanvas(Color.white);
            this.UpdateChangedTextures();
        }

        /// <summary>
        /// With no set, only the top layer is hidden. Otherwise the set is loaded, its top layer is
        /// shown at its pixel size in world units, and UpdateRef runs last because it reads the new
        /// TopQuad size.
        /// </summary>
        void UpdateSet()
        {
            if (this._currentSet < 0)
			{
				this.TopQuad.SetActive(false);
                return;
            }
            this.CurrentSet.Load();

            this.TopQuad.renderer.material.mainTexture = this.CurrentSet.TopLayer;

			this.TopQuad.Size2 = Rapid.Unity.VectorExtensions.Vector(this.CurrentSet.TopLayer.GetSize()) * this._pixelsToWorld;
			this.TopQuad.SetActive (true);
            this.UpdateRef();
        }
        /// <summary>
        /// Centres the top layer on FrameCenter. With FrameCenter at (2,1) and a size of (4,3), the
        /// lower corner is at (0,-0.5); with CanvasMin at (-1,-1) and 100 pixels per unit, the
        /// offset becomes (100,50) pixels.
        /// </summary>
        void UpdateRef()
        {
            var cMin = (Vector2)this.CanvasMin.transform.position;

            var topSize = this.TopQuad.Size2 * .5f;
            var topPos = (Vector2)FrameCenter.position - topSize;

            this._outlineOffsetMin = ((topPos - cMin) * this._worldToPixels).Point();
            this._topSize = (this.TopQuad.Size2 * this._worldToPixels).Point();
            this._outlineOffsetMax = this._outlineOffsetMin + this._topSize;
        }

        void ClearCanvas()
        {
            this.ClearCanvas(Color.white);
        }

        /// <summary>
        /// Walks every sector by flat index, clearing its texture and its CPU copy, then fills the
        /// full grid, so all three stores agree without setting dirty flags.
        /// </summary>
        void ClearCanvas(Color32 color)
        {
            for (int i = 0; i < this._canvas.Capacity; i++)
            {
                this._canvas[i].Clear(color);
                this._canvasGrids[i].Fill(color);
            }
            this._grid.Fill(color);
        }

        /// <summary>
        /// Uploads only the sectors that SetPixel flagged and then resets each flag. Apply(false,
        /// false) skips mipmap generation and keeps the texture readable.
        /// </summary>
        void UpdateChangedTextures()
        {
            for (Rapid.Point2 v = Rapid.Point2.Zero; v.y < this._canvas.Height; v.y++)
                for (v.x = 0; v.x < this._canvas.Width; v.x++)
                    if (this._canvasesChanged[v])
                    {
                        var canvas = this._canvas[v];
                        canvas.SetPixels32(this._canvasGrids[v].Elements);
                        canvas.Apply(false, false);
                        this._canvasesChanged[v] = false;
                    }
        }

        /// <summary>
        /// Tints the swatch items with the new color while keeping each item's own alpha.
        /// </summary>
        void SetPaintColor(Color32 color)
        {
            this._paintColor = color;
            for (int i = 0; i < this.ColorableItems.Count; i++)
            {
                var c = this._paintColor;
                c.a = this.ColorableItems[i].Tint.a;
                this.ColorableItems[i].Tint = c;
            }
        }

        void SetPaintMode(PaintMode mode)
        {
            this._paintMode = mode;
        }

        /// <summary>
        /// The index must be within _brushes; the half size is read from the new brush.
        /// </summary>
        void SetBrushSize(int index)
        {
            this._brushIndex = index;
            this._brushSizeHalf = this.CurrentBrush.Height / 2;
        }

        /// <summary>
        /// After the back button, Update waits for the menu fader to finish, then reactivates the
        /// menu and deactivates this game, skipping all painting meanwhile.
        /// </summary>
        void Update()
        {
			if (_quiting) {
				if (!ToddlerContentMenu.Instance.Fader.IsPlaying) {
					ToddlerContentMenu.Instance.SetActive(true);
					this.SetActive(false);
					_quiting = false;
				}
				return;
			}

            switch (this._paintMode)
            {
                case PaintMode.Brush:
                    // Continues the strokes of pointers that AssignPointer tagged as Painting and
                    // that are not yet released. Flood fill acts only on the press, so that mode
                    // has no per-frame work.
                    for (int i = 0; i < InputHub.Current.Manager.Pointers.Count; i++)
                    {
                        var p = InputHub.Current.Manager.Pointers[i];
                        if (p.IsReleased || p.State != Painting)
                            continue;
                        this.Paint(p);

                    }

                    break;
                case PaintMode.FloodFill:
                    
                    break;
            }

        }

        /// <summary>
        /// Pointer movement below 1 is ignored. A move longer than 6 screen units (squared length
        /// over 36) is painted as a line from the previous to the current position, except on a
        /// device touch's first frame, when a single stamp is used. A delta of (3,4) has a squared
        /// length of 25 and gives one stamp, while (6,8) gives 100 and is drawn as a line.
        /// </summary>
        void Paint(Rapid.Input.InputPointer p)
        {
            var delta = p.ScreenDelta;
            if (delta.AbsComponents() < 1)
                return;
            else if (delta.SqrMagnitude() > 36 && (p.Touch.phase != TouchPhase.Began || Application.isEditor))
            {
                var from = this.CameraConvert.ScreenToWorldPoint(p.ScreenPosition - delta);
                var to = this.CameraConvert.ScreenToWorldPoint(p.ScreenPosition);
                var line = to - from;
                var mag = line.Magnitude();
                this.PaintLine(from, line * (1 / mag), mag, 6);
                this.UpdateChangedTextures();
            }
            else
            {
                var point = p.ScreenPosition;
                this.Paint(this.CameraConvert.ScreenToWorldPoint(point));
                this.UpdateChangedTextures();
            }
        }
        /// <summary>
        /// Stamps at the origin and then every step along dir while the distance covered stays
        /// below the line length. For a length of 20 and a step of 6, stamps land at 0, 6, 12 and
        /// 18, so the endpoint is left to the next frame.
        /// </summary>
        void PaintLine(Vector2 origin, Vector2 dir, float distance, float step)
        {
            var start = origin;
            var add = dir * step;
            for (float i = 0; i < distance; i += step)
            {
                
                this.Paint(start);
                start += add;
            }
        }
        /// <summary>
        /// Takes the world offset from the canvas minimum and divides it by the world size of one
        /// pixel, giving integer canvas pixel coordinates.
        /// </summary>
        Rapid.Point2 GetCanvasPixel(Vector2 worldPos)
        {
            var temp = worldPos - this._canvasBounds.Min;
            return (temp / this._pixelsToWorld).Point();
        }

        Texture2D GetCanvas(Rapid.Point2 world)
        {
            return this._canvas[this._canvas.ToSector(world)];
        }

        /// <summary>
        /// Stamps the brush mask centred on the pixel under the world position, skipping rows and
        /// columns that fall off the canvas so that edge stamps are clipped. Mask alpha 0 leaves
        /// the pixel alone. Alpha 255 writes the paint color unless the pixel is already within 10
        /// of it in RGB, which avoids needless writes and dirty flags. Other alphas blend toward
        /// the paint color by the mask alpha, and the result is forced opaque.
        /// </summary>
        void Paint(Vector2 worldPosition)
        {
            var brush = this.CurrentBrush;
			Color32 color = this._paintColor;


			var origin = this.GetCanvasPixel(worldPosition);

			var adjustedOrigin = origin - new Rapid.Point2((int)_brushSizeHalf, (int)_brushSizeHalf);
			for (Rapid.Point2 brushPoint = Rapid.Point2.Zero, adjustedPoint = adjustedOrigin; 
                 brushPoint.y < brush.Height; 
                 brushPoint.y++, adjustedPoint.y++)
			{
				if (adjustedPoint.y < 0 || adjustedPoint.y >= this.CanvasHeight)
					continue;
				adjustedPoint.x = adjustedOrigin.x;
				for (brushPoint.x = 0; brushPoint.x < brush.Width; brushPoint.x++, adjustedPoint.x++)
				{
					if (adjustedPoint.x < 0 || adjustedPoint.x >= this.CanvasWidth)
						continue;
					Color32 dest = this._grid.Get(adjustedPoint);
					byte a = brush.Elements[brush.ToIndex(brushPoint)].a;
					switch (a)
					{
						case 0:
							break;
						case 255:
							if (dest.EqualsRgb(color, 10))
								break;
							this.SetPixel(adjustedPoint, color);
							break;
						default:
							Color32 o = dest.BlendLinear(color, a);
							o.a = 255;
							this.SetPixel(adjustedPoint, o);
							break;
					}
				}
			}
        }

        /// <summary>
        /// Writes to the full grid and to the sector grid at the pixel's local position, which is
        /// the pixel minus the sector origin from ToWorld, then flags the sector for upload. If
        /// ToWorld gives (128,64), pixel (130,70) lands at local (2,6).
        /// </summary>
        void SetPixel(int x, int y, Color32 color)
        {
            this._grid.Set(x, y, color);
            var sub = this._canvas.ToSector(x, y);
            Rapid.Point2 v = new Rapid.Point2(x, y);
            this._canvasGrids[sub].Set(v - this._canvas.ToWorld(sub), color);
            this._canvasesChanged[sub] = true;
        }

        void SetPixel(Rapid.Point2 world, Color32 color)
        {
            this._grid.Set(world, color);
            var sub = this._canvas.ToSector(world);
            this._canvasGrids[sub].Set(world - this._canvas.ToWorld(sub), color);
            this._canvasesChanged[sub] = true;
        }

        /// <summary>
        /// On a blank canvas, fills the region connected to the tapped pixel with colors near that
        /// pixel's color, limited to the visible canvas pixel size. Taps outside the grid, or an
        /// Initialize that fails, leave the canvas as it was.
        /// </summary>
        void FloodFill(Vector2 worldPosition)
        {
            if (this._currentSet < 0)
            {
                var start = this.GetCanvasPixel(worldPosition);
                if (!this._grid.Contains(start))
                    return;
                this._colorEval.Ref = this._grid.Get(start);
                this._floodfill.SetFillArea(Rapid.Point2.Zero, this._canvasPixelSize);
                if (!this._floodfill.Initialize(start))
                    return;
                while (this._floodfill.Step())
                {
                    var c = this._floodfill.Current;
                    this.SetPixel(c, this._paintColor);
                }
                this.UpdateChangedTextures();
                return;
            }
            // With a set, taps at or beyond the canvas maximum are ignored, and the tap is
            // converted into reference-map coordinates.
            var max = this.CanvasMax.position;
            if (worldPosition.x >= max.x || worldPosition.y >= max.y)
                return;

            var set = this.CurrentSet;
            var map = set.FloodFillReference;
            var cp = GetCanvasPixel(worldPosition);
            var p = cp - this._outlineOffsetMin;
            if (p.x < 0 || p.y < 0 || p.x >= map.Width || p.y >= map.Height)
            {
                // A tap outside the reference does nothing on color-map sets beyond a texture
                // refresh. Other sets paint the area around the reference and continue from
                // reference pixel (0,0).
                if (set.UseColorMap)
                {
                    this.UpdateChangedTextures();
                    return;
                }
                else
                {
                    this.FillEdges(this._paintColor);
                    p = Rapid.Point2.Zero;
                }
            }

            var initialColor = map.Get(p);
            // A mostly transparent tapped pixel, below AlphaThresh, means the tap hit the
            // background, so the area outside the reference is painted as well.
            var drawEdges = initialColor.a < AlphaThresh;

            if (set.UseColorMap)
            {
                for (int y = 0; y < map.Height; y++)
                {
                    for (int x = 0; x < map.Width; x++)
                    {
                        var color = map.Get(x, y);

                        // Decides which color-map pixels to paint. With drawEdges set, every pixel
                        // below AlphaThresh is painted. Otherwise, pixels below MiniThresh are
                        // skipped, and so are pixels with alpha over 127 whose RGB differs from
                        // the tapped color by more than DiffThresh. Everything else gets the paint
                        // color at its canvas position.
                        if (drawEdges && color.a < AlphaThresh) {
                        }
                        else if (color.a < MiniThresh || ((color.a > 127) && (color.GetDiffSumRgb(initialColor) > DiffThresh)))
                            continue;
                        this.SetPixel(new Rapid.Point2(this._outlineOffsetMin.x + x, this._outlineOffsetMin.y + y), this._paintColor);
                    }
                }

                if (drawEdges)
                    this.FillEdges(this._paintColor);
            }
            else
            {
                // A tap on a fully opaque outline pixel does nothing.
                if (map.Get(p).a == 255)
                    return;
                // Points the shared flood filler at the reference map with the transparency
                // evaluator; both exits restore the canvas grid and color evaluator so
                // blank-canvas fills keep working.
                this._floodfill.Evaluator = this._refEval;
                this._floodfill.SetGrid(map);
                this._floodfill.SetFillArea(Rapid.Point2.Zero, map.Size);
                if (!this._floodfill.Initialize(p))
                {
                    this._floodfill.Evaluator = this._colorEval;
                    this._floodfill.SetGrid(this._grid);
                    return;
                }
                while (this._floodfill.Step())
                {
                    var c = this._floodfill.Current;
                    this.SetPixel(new Rapid.Point2(this._outlineOffsetMin.x + c.x, this._outlineOffsetMin.y + c.y), this._paintColor);
                }
                this._floodfill.Evaluator = this._colorEval;
                this._floodfill.SetGrid(this._grid);

                // A fill that reaches the border of the reference, as reported by the filler
                // bounds, is open to the outside, so the area around the reference is painted too.
                if (this._floodfill.MinFilledBound.x == 0 ||
                    this._floodfill.MinFilledBound.y == 0 ||
                    this._floodfill.MaxFilledBound.x == map.Width ||
                    this._floodfill.MaxFilledBound.y == map.Height)
                {
                    this.FillEdges(this._paintColor);
                }
            }
            this.UpdateChangedTextures();
        }

        /// <summary>
        /// Paints everything on the canvas outside the reference rectangle: the rows below it, the
        /// strips to its left and right, and the rows from its top up to the canvas pixel size.
        /// Parts whose bounds give an empty range are skipped by the loops.
        /// </summary>
        void FillEdges(Color32 color)
        {
            for (int y = 0; y < this._outlineOffsetMin.y; y++)
                for (int x = 0; x < this._canvasPixelSize.x; x++)
                    this.SetPixel(x, y, color);

            var maxOff = this._outlineOffsetMax.x;
            for (int y = this._outlineOffsetMin.y; y < this._outlineOffsetMax.y; y++)
            {
                for (int x = 0; x < this._outlineOffsetMin.x; x++)
                    this.SetPixel(x, y, color);
                for (int x = maxOff; x < this._canvasPixelSize.x; x++)
                    this.SetPixel(x, y, color);
            }

            for (int y = this._outlineOffsetMax.y; y < this._canvasPixelSize.y; y++)
                for (int x = 0; x < this._canvasPixelSize.x; x++)
                    this.SetPixel(x, y, color);
        }

        /// <summary>
        /// Paints the area around the reference, then every reference pixel whose alpha is at or
        /// below AThresh; this needs a selected set.
        /// </summary>
        void FillColorThreshold(Color32 fillColor)
        {
            this.FillEdges(fillColor);
            var set = this.CurrentSet;
            var map = set.FloodFillReference;
            for (int y = 0; y < map.Height; y++)
                for (int x = 0; x < map.Width; x++)
                {
                    var color = map.Get(x, y);

                    if (color.a > this.AThresh)
                        continue;

                    this.SetPixel(this._outlineOffsetMin.x + x, this._outlineOffsetMin.y + y, fillColor);
                }
        }

        /// <summary>
        /// The first six saves use slots 1 to 6 as the count grows. After that, Paint.Images.Last
        /// cycles the slot: it reads 0 before any save, so the seventh save overwrites slot 1, and
        /// a stored 6 wraps back to 1.
        /// </summary>
        void SaveCurrentImage()
        {

            int save = 0;

            var count = PlayerPrefs.GetInt("Paint.Images.Count");

            if (count < 6)
            {
                count++;

                PlayerPrefs.SetInt("Paint.Images.Count", count);
                save = count;
            }
            else
            {
                var last = PlayerPrefs.GetInt("Paint.Images.Last");

                save = last + 1;
                if (save > 6)
                    save = 1;
                PlayerPrefs.SetInt("Paint.Images.Last", save);
            }

            this.SaveImage("Image" + save);
        }

        /// <summary>
        /// Crops the save area. If GetSubGrid returned the live grid itself, it is copied first so
        /// that the overlay cannot change the canvas.
        /// </summary>
        void SaveImage(string fileName)
        {
            var grid = this._grid.GetSubGrid(this._canvasArea.Min, this._canvasArea.Max);

			if (grid == (Rapid.Collections.IGrid2<Color32>)this._grid)
				grid = new Rapid.Collections.Grid2<Color32>(grid);
            if (this._currentSet >= 0)
            {
                // Scales the reference by screen height over 768, so a 1536-pixel screen doubles
                // it, and overlays it at half its clamped outline offset.
                var scale = Screen.height / ((float)768);
                var map = this.CurrentSet.FloodFillReference.GetResizedMapBilinear(this.CurrentSet.FloodFillReference.Size * scale);
                var pos = Rapid.Point2.Max(this._outlineOffsetMin, Rapid.Point2.Zero);
                grid.WriteOverlay(map, pos / 2, Rapid.Point2.Zero, map.Size);
            }
            
            var texture = grid.ToTexture();


            // Writes a PNG without a file extension under the persistent data path and sets a
            // PlayerPrefs flag named after the slot.
            var bytes = texture.EncodeToPNG();
            PlayerPrefs.SetInt(fileName, 1);
            var d = "/" + fileName;
            var filePath = Application.persistentDataPath + d;
            System.IO.File.WriteAllBytes(filePath, bytes);
        }

		/// <summary>
		/// Slot i goes to Images[i - 1], so Images needs at least as many entries as the saved
		/// count, at most six. A missing file hides its quad.
		/// </summary>
		void LoadImages()
		{
			var count = PlayerPrefs.GetInt ("Paint.Images.Count");
			for (int i = 1; i <= count; i++) {
				var name = "Image" + i;
				var tex = LoadImage(name);
				var quad = this.Images [i - 1];
				if (tex == null) {
					quad.SetActive (false);
				} else {
					quad.renderer.material.mainTexture = tex;

					quad.SetActive (true);
				}
			}
		}

        /// <summary>
        /// Returns null when the file is absent. The 2 by 2 texture is only a starting size,
        /// because Texture2D.LoadImage resizes it to the decoded image.
        /// </summary>
        Texture2D LoadImage(string fileName)
        {
            var d = "/" + fileName;
            var filePath = Application.persistentDataPath + d;

			if (!System.IO.File.Exists(filePath)) 
			{
				return null;
			}
			var imageBytes = System.IO.File.ReadAllBytes(filePath);
			var tex = new Texture2D(2, 2, TextureFormat.RGB24, false, true);
			tex.wrapMode = TextureWrapMode.Clamp;
			tex.filterMode = FilterMode.Bilinear;
			tex.LoadImage(imageBytes);

			return tex;
        }

		/// <summary>
		/// Removes the file and clears its PlayerPrefs flag, but leaves Paint.Images.Count as it
		/// was.
		/// </summary>
		void DeleteImage(string fileName)
		{
			var d = "/" + fileName;
			var filePath = Application.persistentDataPath + d;
			System.IO.File.Delete (filePath);

			PlayerPrefs.SetInt (fileName, 0);
		}
		bool _galleryVisible = false;
		/// <summary>
		/// Plays clip 0 when opening and clip 1 when closing, and reloads the saved images each
		/// time the gallery opens.
		/// </summary>
		void ToggleGallery()
		{
			this._galleryVisible = !this._galleryVisible;
			this.GalleryAnimator.Play(this._galleryVisible ? 0 : 1, false);
			if (_galleryVisible)
				this.LoadImages ();
		}

        private bool _droppedIn = false;
        /// <summary>
        /// Plays clip 0 when the panel is not dropped in and clip 1 when it is, then flips the
        /// flag; both animators always get the same clip.
        /// </summary>
        private void DropIn()
        {
            var button = _droppedIn ? 1 : 0;
            this.DropInAnimator.Play(button, false);
            this.DropInAnimator2.Play(button, false);
            this._droppedIn = !this._droppedIn;
        }


    /// <summary>
    /// FloodFill uses these two thresholds to classify color-map pixels by alpha.
    /// </summary>
    private static byte AlphaThresh = Rapid.Mathr.PercentToByte(.1f);
    private static byte MiniThresh = Rapid.Mathr.PercentToByte(.01f);

    #endregion Events
    #region IPointerHandler
    /// <summary>
    /// Pointers are refused while the gallery is open. In brush mode the press stamps at once and
    /// tags the pointer as Painting so Update continues the stroke. In flood-fill mode the press
    /// runs a single fill.
    /// </summary>
    public bool AssignPointer(InputPointer pointer)
    {
        if (this._galleryVisible)
            return false;

        switch (this._paintMode)
        {
            case PaintMode.Brush:
                this.Paint(this.CameraConvert.ScreenToWorldPoint(pointer.ScreenPosition));
                this.UpdateChangedTextures();
                pointer.State = Painting;
                return true;
            case PaintMode.FloodFill:
                this.FloodFill(this.CameraConvert.ScreenToWorldPoint(pointer.ScreenPosition));
                return true;
        }

        return false;
    }

    public void ReleasePointer(InputPointer pointer)
    {
    }
    #endregion IPointerHandler

    #region Rapid.Unity.Gui.IGuiEventReciever
    /// <summary>
    /// Pointers are accepted only while this component is active.
    /// </summary>
    public bool CanReceivePointers { get { return this.Active; } }
    public void OnClick(Rapid.Unity.Gui.IGuiClickable sender, Rapid.Unity.Gui.WorldPointer pointer)
    {
        var name = sender.Name;
        // The sender must be a Control, because a failed cast gives null and reading transform
        // then throws.
        var transform = (sender as Rapid.Unity.Gui.Control).transform;
        
        switch (name)
        {
            case "back_btn":
				ToddlerGarageApp.Instance.AnimateButton(transform);
				ToddlerContentMenu.Instance.CloseGame();
				// Update sees this flag and swaps back to the menu once the fader stops.
				this._quiting = true;
				break;
            case "trash_btn":
                if (_galleryVisible)
                    return;

				ToddlerGarageApp.Instance.AnimateButton(transform);
                this.ClearCanvas();
                this.TrashSound.Play();
                break;
            case "paint_brush_small":
                if (_galleryVisible)
                    return;
				
				ToddlerGarageApp.Instance.AnimateButton(transform);
                this.SetPaintMode(PaintMode.Brush);
                this.SetBrushSize(0);
                this.ColorSelectSound.Play();
                foreach (var v in this.SmallBrushSprites)
                    v.Opacity = 255;
                foreach (var v in this.LargeBrushSprites)
                    v.Opacity = 100;
                foreach (var v in this.FillSprites)
                    v.Opacity = 100;
                break;
            case "paint_brush_large":
                if (_galleryVisible)
                    return;
				
				ToddlerGarageApp.Instance.AnimateButton(transform);
                this.SetPaintMode(PaintMode.Brush);
                this.SetBrushSize(1);
                this.ColorSelectSound.Play();
                foreach (var v in this.LargeBrushSprites)
                    v.Opacity = 255;
                foreach (var v in this.SmallBrushSprites)
                    v.Opacity = 100;
                foreach (var v in this.FillSprites)
                    v.Opacity = 100;
                break;
            case "paint_bucket":
                if (_galleryVisible)
                    return;
				
				ToddlerGarageApp.Instance.AnimateButton(transform);
                this.SetPaintMode(PaintMode.FloodFill);
                this.ColorSelectSound.Play();
				foreach (var v in this.FillSprites)
                    v.Opacity = 255;
                foreach (var v in this.SmallBrushSprites)
                    v.Opacity = 100;
                foreach (var v in this.LargeBrushSprites)
                    v.Opacity = 100;
                break;
            case "save_btn":
                if (_galleryVisible)
                    return;

				ToddlerGarageApp.Instance.AnimateButton(transform);
                this.SaveCurrentImage();
                break;
            case "gallery_btn":
				ToddlerGarageApp.Instance.AnimateButton(transform);
                if (GalleryAnimator.IsPlaying)
                    return;
                ToggleGallery();
                break;
            case "drop_in_btn":
                if (_galleryVisible)
                    return;
                if (DropInAnimator.IsPlaying)
                    return;
				ToddlerGarageApp.Instance.AnimateButton(transform);
                this.DropIn();
                break;
            // Switches to the blank canvas and closes the drop-in panel with clip 1, resetting the
            // flag so the next DropIn opens it again.
            case "Empty":
                if (DropInAnimator.IsPlaying)
                    return;
                this._currentSet = -1;
                this.UpdateSet();
                this.ClearCanvas(Color.white);
                this.UpdateChangedTextures();
                this.DropInAnimator.Play(1, false);
                this.DropInAnimator2.Play(1, false);
				this._droppedIn = false;
                break;
            default:
                // Color buttons take their paint color from a ColorAttachement component on the
                // sender.
                if (Rapid.StringTools.StartsWithAnyCase(name, "color"))
                {
                    if (_galleryVisible)
                        return;
                    this.SetPaintColor(((sender as MonoBehaviour).GetComponent<ColorAttachement>()).Color);
                    this.ColorSelectSound.Play();
                }
                else if (Rapid.StringTools.EndsWithAnyCase(name, "drawing"))
                {
                    if (DropInAnimator.IsPlaying)
                        return;
                    this.LoadRef(name);
                    this.DropInAnimator.Play(1, false);
                    this.DropInAnimator2.Play(1, false);
					this._droppedIn = false;
                }
                break;
        }
    }

    public void OnSubmit(Rapid.Unity.Gui.TextInput sender)
    {
    }

    public void OnSnap(Rapid.Unity.Gui.ScrollList sender)
    {
    }
    #endregion Rapid.Unity.Gui.IGuiEventReciever
}
}
