/*
 * Implements a painting mini-game and a small fire particle object. The canvas is a fixed 1024-row
 * bitmap kept in three forms: a full-size color grid used for reads, one 64×64 color buffer per
 * sector, and one texture and pooled quad per sector for display. Every write goes through
 * SetPixel, which updates the first two forms and flags the sector dirty, and
 * UpdateChangedTextures must run afterwards to upload the dirty sectors. Pointer presses arrive in
 * AssignPointer, which either stamps the brush and tags the pointer so Update keeps painting it
 * each frame, or runs a fill that floods the free canvas by color similarity or, when a set is
 * loaded, paints regions picked from the set's reference map. LoadGame builds all these grids and
 * textures before any painting, and QuitGame releases them.
 */
using System;
using System.Collections.Generic;
using Rapid.Input;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio.Movies
{
    public class Game3 : MiniGame
    {
        public enum PaintMode
        {
            Brush,
            FloodFill,
        }

        /// <summary>
        /// Marker written into a pointer's State by AssignPointer in brush mode; Update only keeps
        /// painting pointers that carry it.
        /// </summary>
        private const int Painting = 32;
        
        private const int CanvasHeight = 1024;

        /// <summary>
        /// Starts at the canvas height and is recomputed in LoadGame from the space left of the
        /// palette, then rounded up to a power of two, so it never exceeds 1024.
        /// </summary>
        private int CanvasWidth = CanvasHeight;
        
        /// <summary>
        /// Alpha ceiling, about 80% of 255, at or below which FillColorThreshold paints a reference
        /// pixel.
        /// </summary>
        private readonly byte AThresh = Rapid.Mathr.PercentToByte(0.8f);

        /// <summary>
        /// A picked reference pixel below roughly 10% alpha counts as transparent, which switches
        /// FloodFill to background filling.
        /// </summary>
        private static byte AlphaThresh = Rapid.Mathr.PercentToByte(0.1f);

        /// <summary>
        /// When an opaque region is filled, reference pixels below roughly 1% alpha are skipped.
        /// </summary>
        private static byte MiniThresh = Rapid.Mathr.PercentToByte(0.01f);

        private static Dictionary<string, int> fe;

        /// <summary>
        /// Edge length of each canvas sector, texture and quad; CanvasWidth and CanvasHeight are
        /// whole multiples of it.
        /// </summary>
        private const int SubSize = 64;
        /// <summary>
        /// Horizontal gap, in world units, that UpdateRef keeps between the reference image and x =
        /// 0.
        /// </summary>
        public float Inset = 120;
        
        /// <summary>
        /// Largest GetDiffSumRgb from the picked color for which an opaque reference pixel still
        /// belongs to the picked region.
        /// </summary>
        private const int DiffThresh = 51;
        
        public List<CameraRelative> AnchoredElements;

        public List<PaintFillSet> Sets;

        /// <summary>
        /// Index into IndexOrder, not into Sets; -1 is free-painting mode with no reference image,
        /// and ResetGame starts at 0.
        /// </summary>
        private int _currentSet = -1;
        public PaintFillSet CurrentSet { get { return _currentSet >= 0 ? Sets[IndexOrder[_currentSet]] : null; } }
        public Rapid.Collections.IGrid2<Color32> FloodFillRef { get { var set = CurrentSet; return set != null ? set.FloodFillReference : null; } }
        /// <summary>
        /// Size of the current reference map, or zero in free mode.
        /// </summary>
        private int CurrentRefWidth { get { return _currentSet >= 0 ? CurrentSet.FloodFillReference.Width : 0; } }
        private int CurrentRefHeight { get { return _currentSet >= 0 ? CurrentSet.FloodFillReference.Height : 0; } }

        public Transform Canvas;
        public Transform CanvasRoot;
        public Rapid.Sprites.SpriteQuad TopQuad;
        public Rapid.Sprites.SpriteQuad PaletteQuad;
        public List<Rapid.Sprites.SpriteEdit> ColorableItems;
        public Rapid.Sprites.SpriteQuad PaintBrush;
        public Rapid.Sprites.SpriteQuad PaintBucket;

        public Rapid.Sprites.SpriteQuad BgQuad;
        public Texture2D[] BrushTextures;
        public Rapid.Sprites.SpriteQuad[] Brushes;
        public Rapid.Sprites.SpriteQuad PrevBtn, NextBtn;
        public Rapid.Unity.PoolReference QuadPool;

        /// <summary>
        /// Display textures, one per 64×64 sector; ToSector and ToWorld convert between canvas
        /// pixels and sector coordinates.
        /// </summary>
        private Rapid.Collections.SectorGridSquared2<Texture2D> _canvas;
        /// <summary>
        /// Per-sector pixel buffers uploaded by UpdateChangedTextures; they hold the same pixels as
        /// _grid, in sector-local coordinates.
        /// </summary>
        private Rapid.Collections.GridSquared2<Rapid.Collections.GridSquared2<Color32>> _canvasGrids;
        private Rapid.Collections.GridSquared2<Rapid.Sprites.SpriteQuad> _canvasQuads;
        /// <summary>
        /// Dirty flags set by SetPixel and cleared once the sector's texture has been uploaded.
        /// </summary>
        private Rapid.Collections.GridSquared2<bool> _canvasesChanged;

        private PaintMode _paintMode = PaintMode.FloodFill;
        private Color32 _paintColor = Color.white;

        private Rapid.Collections.IGrid2<Color32>[] _brushes;
        private int _brushIndex = (int) PaintSize.s32;
        /// <summary>
        /// Half the current brush height, subtracted from the touched pixel so the stamp is
        /// centred; SetBrushSize keeps it in step with _brushIndex.
        /// </summary>
        private int _brushSizeHalf = 32 / 2;
        /// <summary>
        /// Maps the set counter to an index in Sets, so the play order can differ from the list
        /// order.
        /// </summary>
        public int[] IndexOrder;
        public Rapid.Collections.IGrid2<Color32> CurrentBrush { get { return _brushes[_brushIndex]; } }

        /// <summary>
        /// Full-canvas copy of every pixel, read by brush blending and by the free-mode flood fill.
        /// </summary>
        private Rapid.Collections.GridSquared2<Color32> _grid;
        private Rapid.Collections.FloodFill2<Color32> _floodfill;
        private ColorFill _colorEval;

        /// <summary>
        /// Canvas column where reference column 0 lands, and the canvas rows of the reference
        /// image's lower and upper bounds; all are computed by UpdateRef.
        /// </summary>
        private int _xOffset;
        private int _yOffsetMin, _yOffsetMax;
        /// <summary>
        /// World point that maps to canvas pixel (0,0); GetCanvasPixel subtracts it.
        /// </summary>
        private Vector2 _canvasAnchorPos;

        public Rapid.Unity.AudioReference TrashSound, ColorSelectSound;
        
        #region Fsm

        /// <summary>
        /// Prepares the quad pool that LoadGame draws the sector quads from, along with the two
        /// sounds.
        /// </summary>
        public override void InitializeGame()
        {
            QuadPool.Initialize();
            
            TrashSound.Initialize();
            ColorSelectSound.Initialize();
        }

        /// <summary>
        /// Returns to the first set, loads it and wipes the canvas white, then selects white paint
        /// and the fill bucket.
        /// </summary>
        public override void ResetGame()
        {
            _currentSet = 0;
            UpdateSet();
            ClearCanvas();
            SetPaintColor(Color.white);
            SetPaintMode(PaintMode.FloodFill);
        }

        public override void ClearGame()
        {

        }

        /// <summary>
        /// Builds the canvas from scratch on each load: sector textures, buffers and quads, then
        /// the full grid, the flood fill and the brush grids.
        /// </summary>
        public override void LoadGame()
        {
            base.LoadGame();

            // A missing atlas is only logged, and loading continues.
            if(!Rapid.Unity.ResourceDatabase.Current.LoadSpriteAtlas("Game3"))
                Debug.LogError("Couldn't find sheet Game3");
            
            // Anchored elements are repositioned before the canvas is sized from the positions of
            // CanvasRoot and PaletteQuad.
            for (int i = 0; i < AnchoredElements.Count; i++)
            {
                AnchoredElements[i].UpdatePosition();
            }

            _canvasAnchorPos = _canvasAnchorPos = new Vector2(CanvasRoot.position.x, -384);
            // Width is twice CanvasRoot's distance from x = 0, minus the palette width, capped at
            // 1024. For example, CanvasRoot at x -300 with a 200-wide palette gives 600 - 200 =
            // 400, which the next line rounds up to 512; any result above 512 becomes 1024.
            CanvasWidth = Rapid.Mathr.Min(Rapid.Mathr.RoundInt(Rapid.Mathr.Abs(CanvasRoot.position.x) * 2 - PaletteQuad.Width), CanvasHeight);
            CanvasWidth = Rapid.Mathr.IsPowerOfTwo(CanvasWidth) ? CanvasWidth : Rapid.Mathr.NextPowerOfTwo(CanvasWidth);

            // 16 sector rows of 64 pixels give the fixed CanvasHeight of 1024; the column count
            // follows CanvasWidth, e.g. 512 / 64 = 8.
            _canvas = new Rapid.Collections.SectorGridSquared2<Texture2D>(new Rapid.Point2(CanvasWidth / SubSize, 16), SubSize);
            for (Rapid.Point2 i = Rapid.Point2.Zero; i.y < _canvas.Height; i.y++)
            {
                for (i.x = 0; i.x < _canvas.Width; i.x++)
                {
                    // Point filtering, clamping and no mipmaps make each sector show its exact
                    // pixels, with no interpolation across its edges.
                    _canvas[i] = new Texture2D(SubSize, SubSize, TextureFormat.ARGB32, false, true)
                                 {
                                     anisoLevel = 0,
                                     filterMode = FilterMode.Point,
                                     wrapMode = TextureWrapMode.Clamp
                                 };
                    _canvas[i].Clear(new Color32(255, 255, 255, 255));
                    _canvas[i].Apply(false);
                }
            }

            _canvasGrids = new Rapid.Collections.GridSquared2<Rapid.Collections.GridSquared2<Color32>>(_canvas.Size);
            _canvasesChanged = new Rapid.Collections.GridSquared2<bool>(_canvas.Size);
            _canvasesChanged.Fill(false);

            _canvasQuads = new Rapid.Collections.GridSquared2<Rapid.Sprites.SpriteQuad>(_canvas.Size);
            for (Rapid.Point2 i = Rapid.Point2.Zero; i.y < _canvas.Height; i.y++)
            {
                for (i.x = 0; i.x < _canvas.Width; i.x++)
                {
                    _canvasGrids[i] = new Rapid.Collections.GridSquared2<Color32>(SubSize, SubSize);
                    _canvasGrids[i].Fill(new Color32(255, 255, 255, 255));

                    // Each sector gets a pooled quad, anchored at its top centre and placed at its
                    // pixel offset under CanvasRoot, that shows its own texture through its own
                    // material instance.
                    var quad = QuadPool.GetObject<Rapid.Unity.PooledObject>().GetComponent<Rapid.Sprites.SpriteQuad>();
                    quad.SetSize(SubSize, SubSize);
                    quad.Anchors = Rapid.Sprites.SpriteFlags.AnchorCenter | Rapid.Sprites.SpriteFlags.AnchorTop;
                    quad.transform.SetParent(CanvasRoot.transform, new Vector3(i.x * SubSize, i.y * SubSize, 0));
                    quad.SetActive(true);
                    quad.renderer.material.mainTexture = _canvas[i];
                    _canvasQuads[i] = quad;
                }
            }
            
            _grid = new Rapid.Collections.GridSquared2<Color32>(CanvasWidth, CanvasHeight);
            _grid.Fill(new Color32(255, 255, 255, 255));
            _colorEval = new ColorFill();
            // The flood fill walks _grid directly and asks _colorEval which neighbours match.
            _floodfill = new Rapid.Collections.FloodFill2<Color32>(_grid, _colorEval, 512);

            _brushes = new Rapid.Collections.IGrid2<Color32>[BrushTextures.Length];
            for (int i = 0; i < BrushTextures.Length; i++)
            {
                // Brush textures are turned into color grids once, so stamping reads brush alpha
                // without touching the textures.
                _brushes[i] = BrushTextures[i].ToMap();
            }

            // Refreshes _brushSizeHalf and the brush button highlight for the default size.
            SetBrushSize(_brushIndex);
        }

        /// <summary>
        /// Quads are stripped of their textures, detached and deactivated before the sector
        /// textures they showed are destroyed; sets and the sprite atlas are unloaded last.
        /// </summary>
        public override void QuitGame()
        {
            base.QuitGame();

            _floodfill = null;
            _grid = null;

            foreach (var quad in _canvasQuads)
            {
                quad.renderer.material.mainTexture = null;
                quad.transform.parent = null;
                quad.SetActive(false);
            }

            for (int i = 0; i < _canvas.Capacity; i++)
            {
                Destroy(_canvas[i]);
            }
            _canvas = null;

            _brushes = null;

            for (int i = 0; i < Sets.Count; i++)
            {
                Sets[i].Unload();
            }
            if(Rapid.Unity.ResourceDatabase.Current != null)
                Rapid.Unity.ResourceDatabase.Current.UnloadSpriteAtlas("Game3", false);
        }

        public override void Continue()
        {

        }

        /// <summary>
        /// Runs the same teardown when the application closes.
        /// </summary>
        private void OnApplicationQuit()
        {
            QuitGame();
        }

        #endregion
        
        #region Set

        /// <summary>
        /// Steps down one set: from 0 it goes into free mode (-1), and at -1 it does nothing. The
        /// outgoing set is unloaded before the counter changes.
        /// </summary>
        private void PreviousLevel()
        {
            if(_currentSet <= -1) return;

            if(CurrentSet != null)
                CurrentSet.Unload();
            _currentSet--;
            ClearCanvas();
            UpdateSet();
        }

        /// <summary>
        /// Stops at the last set; from free mode (-1) it moves to the first set.
        /// </summary>
        public override void NextLevel()
        {
            if(_currentSet >= Sets.Count - 1) return;

            if (CurrentSet != null)
                CurrentSet.Unload();
            _currentSet++;
            ClearCanvas();
            UpdateSet();
        }

        /// <summary>
        /// In free mode, hides the reference image and dims Prev. Otherwise it unloads and then
        /// loads the current set, shows its top layer at the reference map's size, recomputes the
        /// canvas offsets, and dims Next on the last set.
        /// </summary>
        private void UpdateSet()
        {
            if (_currentSet < 0)
            {
                TopQuad.SetActive(false);
                PrevBtn.Opacity = 60;
                NextBtn.Opacity = 255;
                return;
            }

            CurrentSet.Unload();
            CurrentSet.Load();

            TopQuad.renderer.material.mainTexture = CurrentSet.TopLayer;
            TopQuad.Size2 = CurrentSet.FloodFillReference.Size.Vector();
            TopQuad.SetActive(true);

            UpdateRef();
            if (_currentSet >= Sets.Count - 1)
            {
                NextBtn.Opacity = 60;
            }
            else
            {
                NextBtn.Opacity = 255;
            }
            PrevBtn.Opacity = 255;
        }

        private void UpdateRef()
        {
            // The image's x is minus half its width minus Inset; the offsets below are measured
            // from this position, so it must be set first.
            TopQuad.Position2 = new Vector2(-TopQuad.Width * 0.5f - Inset, 0);

            var pos = CanvasRoot.transform.position;

            var topPos = TopQuad.Position2;
            var topBounds = TopQuad.Bounds2;
            
            // Horizontal distance from CanvasRoot to the image position, clamped at 0 so reference
            // pixels never land left of column 0. For example, an image at x -400 and a root at
            // -600 give column 200.
            var xOffset = topPos.x - pos.x;
            if (xOffset < 0) xOffset = 0;

            _xOffset = Rapid.Mathr.RoundInt(xOffset);
            // Absolute vertical distances from CanvasRoot to the image's lower and upper bounds;
            // FloodFill writes reference row i to canvas row _yOffsetMin + i.
            _yOffsetMin = Rapid.Mathr.RoundInt(Mathf.Abs(pos.y - topBounds.Min.y));
            _yOffsetMax = Rapid.Mathr.RoundInt(Mathf.Abs(pos.y - topBounds.Max.y));
        }

        #endregion
        
        #region Paint

        private void ClearCanvas()
        {
            ClearCanvas(new Color32(255, 255, 255, 255));
        }

        /// <summary>
        /// Resets every sector texture, its buffer and the full grid to one color; the textures are
        /// applied here directly rather than through the dirty flags.
        /// </summary>
        private void ClearCanvas(Color32 color)
        {
            for (int i = 0; i < _canvas.Capacity; i++)
            {
                _canvas[i].Clear(color);
                _canvas[i].Apply(false);
                _canvasGrids[i].Fill(color);
            }
            _grid.Fill(color);
            BgQuad.Tint = Color.white;
        }

        /// <summary>
        /// Uploads each dirty sector's buffer with one SetPixels32 and one Apply, then clears its
        /// flag. Painting paths call this once after all their SetPixel calls, so each touched
        /// sector is uploaded once.
        /// </summary>
        private void UpdateChangedTextures()
        {
            for (Rapid.Point2 i = Rapid.Point2.Zero; i.y < _canvas.Height; i.y++)
            {
                for (i.x = 0; i.x < _canvas.Width; i.x++)
                {
                    if(!_canvasesChanged[i])
                        continue;

                    var tex = _canvas[i];
                    tex.SetPixels32(_canvasGrids[i].Elements);
                    tex.Apply(false);
                    _canvasesChanged[i] = false;
                }
            }
        }
        

        private void SetPaintColor(Color32 color)
        {
            // Tints the color swatch items and the brush size buttons with the new color.
            _paintColor = color;
            for (int i = 0; i < ColorableItems.Count; i++)
            {
                ColorableItems[i].Tint = _paintColor;
            }

            for (int i = 0; i < Brushes.Length; i++)
            {
                var brush = Brushes[i];
                color.a = brush.Opacity;
                brush.Tint = _paintColor;
            }
        }
        
        private void SetPaintMode(PaintMode mode)
        {
            _paintMode = mode;
            bool brush = mode == PaintMode.Brush;
            // The active tool's button is fully opaque and the other is dimmed to 60.
            PaintBrush.Opacity = (byte) (brush ? 255 : 60);
            PaintBucket.Opacity = (byte) (brush ? 60 : 255);
        }

        private void SetBrushSize(int index)
        {
            // The index picks both the brush grid and which Brushes button is highlighted, so
            // BrushTextures and Brushes are expected in the same order.
            _brushIndex = index;
            _brushSizeHalf = CurrentBrush.Height / 2;

            for (int i = 0; i < Brushes.Length; i++)
            {
                Brushes[i].Opacity = (byte)(i == index ? 255 : 80);
            }
        }

        private void Update()
        {
            // Only brush mode paints continuously: each frame, every pointer that is still held
            // and was tagged Painting by AssignPointer adds to its stroke. Fills happen once, in
            // AssignPointer.
            switch (_paintMode)
            {
                case PaintMode.Brush:
                {
                    for (int i = 0; i < InputHub.Current.Manager.Pointers.Count; i++)
                    {
                        var pointer = InputHub.Current.Manager.Pointers[i];
                        if(pointer.IsReleased)
                            continue;
                        if(pointer.State != Painting)
                            continue;

                        Paint(pointer);
                    }
                    break;
                }
                case PaintMode.FloodFill:
                {
                    break;
                }
            }
        }

        private void Paint(InputPointer p)
        {
            var delta = p.ScreenDelta;
            // Pointers that have not moved are ignored, since AssignPointer already stamped the
            // press.
            if(Rapid.Unity.VectorExtensions.AbsComponents(delta) < 1) return;

            // A move longer than 6 pixels (squared length 36) is drawn as a line of stamps from
            // the previous position, so fast strokes leave no gaps; a 20-pixel move stamps at 0,
            // 6, 12 and 18. Outside the editor, a touch's first frame gets a single stamp instead.
            if (delta.SqrMagnitude() > 36)
            {
                if (p.Touch.phase != TouchPhase.Began || Application.isEditor)
                {
                    var a = Camera.main.ScreenToWorldPoint(p.ScreenPosition - delta);
                    var b = Camera.main.ScreenToWorldPoint(p.ScreenPosition);
                    var d = b - a;
                    float m = d.Magnitude();
                    // Passes a unit direction and the length. The line stops short of its end,
                    // which is where the next frame's segment starts.
                    PaintLine(a, d * (1.0f / m), m, 6);
                    UpdateChangedTextures();
                    return;
                }
            }

            Paint(Camera.main.ScreenToWorldPoint(p.ScreenPosition));
            UpdateChangedTextures();
        }
        
        /// <summary>
        /// Stamps at origin and then every step along dir while the travelled distance is below
        /// distance; a zero distance draws nothing.
        /// </summary>
        private void PaintLine(Vector2 origin, Vector2 dir, float distance, float step)
        {
            var pos = origin;
            var delta = dir * step;
            for (float d = 0; d < distance; d += step)
            {
                Paint(pos);
                pos += delta;
            }
        }

        private Rapid.Point2 GetCanvasPixel(Vector2 worldPos)
        {
            // World units map one-to-one onto canvas pixels, offset by _canvasAnchorPos.
            var pos = worldPos - _canvasAnchorPos;
            return pos.Point();
        }

        private Texture2D GetCanvas(Rapid.Point2 world)
        {
            return _canvas[_canvas.ToSector(world)];
        }

        /// <summary>
        /// Stamps the current brush centred on the point, reading the existing canvas from _grid.
        /// Brush rows and columns outside the canvas are skipped; the for-loop increments still run
        /// on continue, so nextDest stays aligned with i.
        /// </summary>
        private void Paint(Vector2 worldPosition)
        {
            var map = CurrentBrush;
            var color = _paintColor;

            var pixel = GetCanvasPixel(worldPosition);
            var dest = pixel - new Rapid.Point2(_brushSizeHalf, _brushSizeHalf);
            var nextDest = dest;
            for (Rapid.Point2 i = Rapid.Point2.Zero; i.y < map.Height; i.y++, nextDest.y++)
            {
                if(nextDest.y < 0 || nextDest.y >= CanvasHeight) continue;

                nextDest.x = dest.x;
                for (i.x = 0; i.x < map.Width; i.x++, nextDest.x++)
                {
                    if(nextDest.x < 0 || nextDest.x >= CanvasWidth) continue;

                    var canvasColor = _grid.Get(nextDest);
                    var brushAlpha = map.Elements[map.ToIndex(i)].a;


                    // Brush alpha picks the rule: 0 leaves the pixel alone, and 255 replaces it
                    // unless its RGB already matches within a tolerance of 10, in which case no
                    // sector is marked dirty. Any other alpha blends; e.g. alpha 128 mixes about
                    // half canvas and half paint color, stored fully opaque.
                    switch (brushAlpha)
                    {
                        case 0:
                            continue;
                        case 255:
                        {
                            if(canvasColor.EqualsRgb(color, 10)) continue;
                            
                            SetPixel(nextDest, color);
                            break;
                        }
                        default:
                        {
                            var paintColor = (brushAlpha / 255.0f).Lerp(canvasColor, color);
                            paintColor.a = 255;
                            SetPixel(nextDest, paintColor);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one pixel to the full grid and to its sector buffer, converted to sector-local
        /// coordinates by subtracting the sector's world origin, and flags the sector for upload.
        /// With 64-pixel sectors, pixel (130, 70) falls in sector (2, 1) at local (2, 6).
        /// </summary>
        private void SetPixel(int x, int y, Color32 color)
        {
            _grid.Set(x, y, color);
            var sector = _canvas.ToSector(x, y);
            _canvasGrids[sector].Set(new Rapid.Point2(x, y) - _canvas.ToWorld(sector), color);
            _canvasesChanged[sector] = true;
        }

        /// <summary>
        /// Same as the integer overload, taking a Point2.
        /// </summary>
        private void SetPixel(Rapid.Point2 world, Color32 color)
        {
            _grid.Set(world, color);
            var sector = _canvas.ToSector(world);
            _canvasGrids[sector].Set(world - _canvas.ToWorld(sector), color);
            _canvasesChanged[sector] = true;
        }

        /// <summary>
        /// Free mode floods outward from the touched pixel. With a set loaded, the touch instead
        /// picks a region of the reference map, which is painted at the reference image's canvas
        /// position.
        /// </summary>
        private void FloodFill(Vector2 worldPosition)
        {
            if (_currentSet < 0) //Free mode
            {
                var pixel = GetCanvasPixel(worldPosition);
                if (pixel.x < 0 || pixel.y < 0 || pixel.x >= CanvasWidth || pixel.y >= CanvasHeight) return;
                // Neighbours join the fill when their RGB is within ColorFill.Threshold of the
                // touched pixel's color.
                _colorEval.Ref = _grid.Get(pixel);
                // The fill area is cut to the screen height. For example, a 768-high screen gives
                // 1024 - 256 = 768 rows; screens of 1024 or more use the full height. The fill
                // area's maximum is inclusive.
                _floodfill.SetFillArea(Rapid.Point2.Zero, new Rapid.Point2(CanvasWidth, CanvasHeight - Rapid.Mathr.Max(CanvasHeight - Screen.height, 0)) - Rapid.Point2.One);
                if(!_floodfill.Initialize(pixel, false)) return;

                // Each Step yields one more filled pixel in Current; it is written at once, and
                // all of them are uploaded together afterwards.
                while (_floodfill.Step())
                {
                    var current = _floodfill.Current;
                    SetPixel(current, _paintColor);
                }
                UpdateChangedTextures();
            }
            else
            {
                // Touches at or to the right of x = palette position minus palette width are
                // ignored.
                if (worldPosition.x >= PaletteQuad.Position2.x - PaletteQuad.Width) return;

                var set = CurrentSet;
                var map = set.FloodFillReference;
                Vector2 topPos = TopQuad.Position2;
                topPos.y -= TopQuad.Height * 0.5f;

                Vector2 delta = worldPosition - topPos;

                // The touch's offset from the image position, moved down by half the image height,
                // is divided by the image size and scaled to the top layer's pixel size. For
                // example, a 400-wide image over a 200-wide layer turns an x offset of 100 into
                // 0.25 and then reference column 50.
                Vector2 xy = delta.Divide(TopQuad.Size2);
                Rapid.Point2 point = set.TopLayer.GetSize().Multiply(xy);

                // Touches outside the reference map fill the background: everything outside the
                // reference rectangle, plus every reference pixel at or below the AThresh alpha.
                if (point.x < 0 || point.y < 0 || point.x >= map.Width || point.y >= map.Height)
                {
                    FillColorThreshold(_paintColor);
                    UpdateChangedTextures();
                    return;
                }

                Color32 paintColor = map.Get(point);
                // A picked pixel under AlphaThresh is treated as the reference's transparent part.
                bool alpha = paintColor.a < AlphaThresh;
                for (int i = 0; i < map.Height; i++)
                {
                    for (int j = 0; j < map.Width; j++)
                    {
                        Color32 swatchColor = map.Get(j, i);
                        // With an opaque pick, a pixel is painted if its alpha is from MiniThresh
                        // up to 127, or if it is above 127 with a GetDiffSumRgb from the picked
                        // color of at most 51. With a transparent pick, every pixel under
                        // AlphaThresh is painted, and the rest go through the same test.
                        if (!alpha || swatchColor.a >= AlphaThresh)
                        {
                            if(swatchColor.a < MiniThresh) continue;
                            else if (swatchColor.a > 127 && swatchColor.GetDiffSumRgb(paintColor) > DiffThresh)
                                continue;

                        }

                        // Reference pixel (j, i) lands at canvas pixel (_xOffset + j, _yOffsetMin
                        // + i), the same mapping FillColorThreshold uses.
                        SetPixel(new Rapid.Point2(_xOffset + j, _yOffsetMin + i), _paintColor);
                    }
                }

                // A transparent pick also paints everything outside the reference rectangle and
                // tints the background quad.
                if(alpha)
                    FillEdges(_paintColor);

                UpdateChangedTextures();

            }

        }

        /// <summary>
        /// Paints the canvas outside the reference rectangle in three parts: full rows above
        /// _yOffsetMin, left and right strips between _yOffsetMin and _yOffsetMax, and full rows
        /// from _yOffsetMax to the canvas height. For example, x offset 200 and rows 100 to 500
        /// with a 300-wide map leave columns 200–499 of rows 100–499 untouched.
        /// </summary>
        private void FillEdges(Color32 color)
        {
            for (int y = 0; y < _yOffsetMin; y++)
            {
                for (int x = 0; x < CanvasWidth; x++)
                {
                    SetPixel(x, y, color);
                }
            }

            int right = _xOffset + CurrentRefWidth;
            for (int y = _yOffsetMin; y < _yOffsetMax; y++)
            {
                for (int x = 0; x < _xOffset; x++)
                {
                    SetPixel(x, y, color);
                }
                
                for (int x = right; x < CanvasWidth; x++)
                {
                    SetPixel(x, y, color);
                }
            }

            for (int y = _yOffsetMax; y < CanvasHeight; y++)
            {
                for (int x = 0; x < CanvasWidth; x++)
                {
                    SetPixel(x, y, color);
                }
            }

            // BgQuad takes the same color; ClearCanvas sets it back to white.
            BgQuad.Tint = color;
        }

        /// <summary>
        /// Background fill: the area around the reference, plus every reference pixel whose alpha
        /// is not above AThresh, so only clearly opaque reference pixels keep their color.
        /// </summary>
        private void FillColorThreshold(Color32 fillColor)
        {
            FillEdges(fillColor);

            var set = CurrentSet;
            var map = set.FloodFillReference;

            for (int i = 0; i < map.Height; i++)
            {
                for (int j = 0; j < map.Width; j++)
                {
                    Color32 swatchColor = map.Get(j, i);
                    if (swatchColor.a > AThresh) continue;

                    SetPixel(new Rapid.Point2(_xOffset + j, _yOffsetMin + i), fillColor);
                }
            }
        }

        #endregion
        
        #region Input

        public override bool AssignPointer(InputPointer pointer)
        {
            // While the app is loading, pointers are refused. Otherwise, in brush mode the press
            // stamps at once and is tagged Painting so Update continues the stroke; in fill mode
            // the press fills once and is never tagged, so Update ignores it.
            if(MovieApp.Instance.IsLoading)
                return false;

            switch (_paintMode)
            {
                case PaintMode.Brush:
                {
                    Paint(Camera.main.ScreenToWorldPoint((Vector3)pointer.ScreenPosition));
                    UpdateChangedTextures();
                    pointer.State = Painting;
                    return true;
                }
                case PaintMode.FloodFill:
                {
                    FloodFill(Camera.main.ScreenToWorldPoint((Vector3)pointer.ScreenPosition));
                    return true;
                }
            }

            return base.AssignPointer(pointer);
        }

        public void OnClick(Rapid.Unity.Gui.IGuiClickable sender, Rapid.Unity.Gui.WorldPointer pointer)
        {
            // Clicks are dispatched by the sender's Name; the sender is cast to MonoBehaviour to
            // reach its transform.
            string name = sender.Name;
            var senderTransform = ((MonoBehaviour) sender).transform;

            switch (name)
            {
                case "trash":
                {
                    MovieApp.Instance.AnimateButton(senderTransform);
                    ClearCanvas();
                    TrashSound.Play();
                    break;
                }
                case "brush":
                {
                    MovieApp.Instance.AnimateButton(senderTransform);
                    SetPaintMode(PaintMode.Brush);
                    ColorSelectSound.Play();
                        break;
                }
                case "brush16":
                {
                    MovieApp.Instance.AnimateButton(senderTransform);
                    SetBrushSize((int) PaintSize.s16);
                    ColorSelectSound.Play();
                        break;
                }
                case "brush32":
                {
                    MovieApp.Instance.AnimateButton(senderTransform);
                    SetBrushSize((int) PaintSize.s32);
                    ColorSelectSound.Play();
                        break;
                }
                case "bucket":
                {
                    MovieApp.Instance.AnimateButton(senderTransform);
                    SetPaintMode(PaintMode.FloodFill);
                    ColorSelectSound.Play();
                        break;
                }
                case "next":
                {
                    MovieApp.Instance.AnimateButton(senderTransform);
                    ColorSelectSound.Play();
                    NextLevel();
                        break;
                }
                case "prev":
                {
                    MovieApp.Instance.AnimateButton(senderTransform);
                    ColorSelectSound.Play();
                    PreviousLevel();
                    break;
                }
                default:
                {
                    // Any other name starting with "color" is a palette swatch whose
                    // ColorAttachement supplies the new paint color; other names are only logged.
                    if (name.StartsWith("color"))
                    {
                        SetPaintColor(((MonoBehaviour) sender).GetComponent<ColorAttachement>().Color);
                        ColorSelectSound.Play();
                    }
                    else
                    {
                        Debug.Log("unhandled gui event " + name);
                        return;
                    }
                    break;
                }
            }
        }

        public void OnSubmit(Rapid.Unity.Gui.TextInput sender)
        {

        }

        public new void OnSnap(Rapid.Unity.Gui.ScrollList sender)
        {

        }

        #endregion

        #region Types

        /// <summary>
        /// Flood-fill match test: a color matches when the summed absolute RGB difference from Ref
        /// is at most Threshold, with alpha ignored. With Ref white, (240,240,240) gives 45 and
        /// matches, while (230,230,230) gives 75 and does not.
        /// </summary>
        public class ColorFill : Rapid.IEvaluator<Color32>
        {
            public Color32 Ref = new Color32(255, 255, 255, 255);
            public int Threshold = 70;

            public bool Evaluate(Color32 value)
            {
                return
                    Rapid.Mathr.Abs(Ref.r - value.r) + Rapid.Mathr.Abs(Ref.g - value.g) + Rapid.Mathr.Abs(Ref.b - value.b) <=
                    Threshold;
            }

            /// <summary>
            /// The same test, taking the color by reference.
            /// </summary>
            public bool Evaluate(ref Color32 value)
            {
                return
                    Rapid.Mathr.Abs(Ref.r - value.r) + Rapid.Mathr.Abs(Ref.g - value.g) + Rapid.Mathr.Abs(Ref.b - value.b) <=
                    Threshold;
            }

        }
        #endregion

    }

    /// <summary>
    /// Pooled particle effect whose emission scales with FireTimer, which is set to FireTime on
    /// each spawn.
    /// </summary>
    public class Fire : Rapid.Unity.PooledObject
    {
        public const float FireTime = 1.0f;
        private ParticleEmitter _emitter;

        private float _min, _max;

        public float FireTimer { get; set; }


        public override void CacheComponents()
        {
            base.CacheComponents();

            _emitter = GetComponent<ParticleEmitter>();
            // The emitter's starting emission range is kept as the full-strength values that
            // Update scales.
            _min = _emitter.minEmission;
            _max = _emitter.maxEmission;
        }

        public override void Spawn()
        {
            base.Spawn();

            FireTimer = FireTime;
        }

        /// <summary>
        /// Burns down at twice delta and returns true once the timer is at or below zero; from 1.0,
        /// two calls with delta 0.25 leave 0 and return true.
        /// </summary>
        public bool PutOut(float delta)
        {
            FireTimer -= delta * 2.0f;
            return FireTimer <= 0;
        }

        private void Update()
        {
            // While under 1, the timer regrows by frame time, so a partly put-out fire recovers;
            // emission then follows the timer, e.g. 0.5 gives half the original range.
            if (FireTimer < 1f) FireTimer += Rapid.RTime.Delta;

            _emitter.minEmission = _min * FireTimer;
            _emitter.maxEmission = _max * FireTimer;
        }
    }
}
