/*
 * Runs a rail-building puzzle on a square grid that grows from 3x3 to 9x9 over the levels. The
 * player drags offered rail pieces onto free cells, or a digging piece onto an occupied one, then
 * presses go, and the train follows the rail from the start tile in column 0 towards the goal tile
 * in the last column. NewGrid lays out the background, start, goal and random obstacles, then uses
 * a flood fill to clear obstacles until the goal region reaches the start. Go runs a recursive
 * rail search, and Update moves the train through _movingPath, scoring each cell; after a full run
 * a timed sweep deducts points for unused tiles before the stage or end screen. A single _state
 * field decides what Update, AssignPointer and OnClick do, and the grids, item table and buffers
 * exist only after InitializeGame has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rapid;
using Rapid.Collections;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Behaviours;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using Rapid.Xml;
using ZalteVio.Movies;
using UnityEngine;
using Sprite = Rapid.Sprites.Sprite;
using InputPointer = Rapid.Input.InputPointer;

public class Game8 : MiniGame, IGuiEventReciever
{
    /// <summary>
    /// Update, AssignPointer and OnClick each branch on _state.
    /// </summary>
    public enum State
    {
        Building,
        RunningTrain,
        CrashingTrain,
        Goal,
        
        Removing,
        CountScore,
    }

    /// <summary>
    /// World position of the corner of cell (0,0); GetGridPos adds whole cell sizes to it.
    /// </summary>
    public Vector2 GridOrigin = Vector2.zero;
    /// <summary>
    /// Total world size shared by all cells; NewGrid divides it by the cell count, so a 700-wide
    /// area gives cells about 233.3 wide at 3x3 and about 77.8 wide at 9x9.
    /// </summary>
    public Vector2 GridArea = Vector2.one * 700f;
    /// <summary>
    /// Reference cell width of the art; _objectScale is the cell width divided by this, e.g. 233.3
    /// / 256 ≈ 0.91.
    /// </summary>
    public float OriginalTileSize = 256f;
    public float TrainScale = 1f;

    public List<string> BackgroundTileSprites;
    public List<RailTileType> TileTypes;
    public RailTileType ObstacleTileType;
    public PoolReference BackgroundTilePool;
    public PoolReference TilePool;
    /// <summary>
    /// Index into TileTypes used for both the start and the goal tile.
    /// </summary>
    public int StartGoalTileIndex;
    /// <summary>
    /// Indices into TileTypes that get extra entries in _itemTable, which raises their odds of
    /// being offered.
    /// </summary>
    public int RailHorizontalIndex;
    public int RailVerticalIndex;
    public RailTile StartTile, GoalTile;
    public Train Train;
    /// <summary>
    /// Sprites resized with _objectScale on every NewGrid.
    /// </summary>
    public List<Sprite> FreeObjects;
    /// <summary>
    /// The draggable offered pieces; _railItemTypes holds the type shown by each piece at the same
    /// index.
    /// </summary>
    public List<Sprite> RailItems;
    private List<RailTileType> _railItemTypes;
    /// <summary>
    /// Weighted draw table: each entry is an index into TileTypes, so a type listed twice is drawn
    /// about twice as often.
    /// </summary>
    private List<int> _itemTable;
    private RandomizerBalanced _itemRandomizer;
    /// <summary>
    /// Index into RailItems of the piece being dragged, or -1 when nothing is dragged.
    /// </summary>
    private int _draggingItem = -1;
    /// <summary>
    /// Position the dragged piece returns to on release, whether or not it was used.
    /// </summary>
    private Vector3 _dragItemOrigin = Vector3.zero;

    public ColorTweener TileMarker;
    public SpriteQuad TileMarkerQuad;
    /// <summary>
    /// Colour pairs for the tile marker: Open when the dragged piece can be used on the hovered
    /// cell, Closed otherwise; entries 0 and 1 are the start and end colours.
    /// </summary>
    public Color[] OpenColors;
    public Color[] ClosedColors;

    /// <summary>
    /// Cells per axis, kept square and between 3x3 and 9x9 by ResetGame and NextLevel.
    /// </summary>
    private Point2 _tileGridSize = new Point2(3,3);
    private InputPointer _dragPointer;
    private Vector2 _tileSize = Vector2.one;
    /// <summary>
    /// Reciprocal of _tileSize, so TileFromWorld can multiply instead of divide.
    /// </summary>
    private Vector2 _tileSizeOverOne = Vector2.one;
    private Vector2 _tileSizeHalf = Vector2.one;

    private Point2 _startPos = Point2.Zero;
    private Point2 _goalPos = Point2.Zero;

    /// <summary>
    /// One entry per direction leaving the start, in FindPath's order: up, down, right, left.
    /// </summary>
    private bool[] _pathSuccess;
    private List<Point2>[] _paths;
    /// <summary>
    /// Route the train follows, ordered away from the start; the start cell itself is never added
    /// to it.
    /// </summary>
    private List<Point2> _movingPath;
    /// <summary>
    /// Index in _movingPath of the cell the train is heading for.
    /// </summary>
    private int _pathStepIndex;
    
    /// <summary>
    /// Flood fill over _tileGrid that passes through cells accepted by RailTileOpenFill.
    /// </summary>
    private FloodFill2<RailTile> _floodFill;
    /// <summary>
    /// The 16x16 capacity exceeds the 9x9 maximum; only the first _tileGridSize cells per axis are
    /// used, and null means an empty cell.
    /// </summary>
    private GridSquared2<RailTile> _tileGrid;
    /// <summary>
    /// Points awarded per cell in the current run: 0 if not yet scored, else 1 or 5; Go clears it.
    /// </summary>
    private GridSquared2<int> _scoreGrid;
    private float _objectScale;
    /// <summary>
    /// Cursors for the cell-by-cell sweeps of Removing and CountScore; each is set to (-1,0) so the
    /// first step lands on (0,0).
    /// </summary>
    private Point2 _removerPoint = Point2.Zero;
    private Point2 _counterPoint = Point2.Zero;
    /// <summary>
    /// Time accumulator for those sweeps; each step subtracts its interval rather than zeroing it,
    /// so leftover time carries into the next step.
    /// </summary>
    private float _stateTimer;
    private State _state = State.Building;

    
    private int _level;
    private int _score;
    /// <summary>
    /// Sum of level scores, passed to the end screen.
    /// </summary>
    private int _totalScore;
    public TextMesh[] ScoreTextDigits;
    public AudioReference ScoreSound;
    public AudioReference SuperScoreSound;
    public ParticleType SuperScoreEffect;
    public PoolReference Plus5;
    public PoolReference Minus1;
    public AudioReference MinusSound;
    public AudioReference GoSound;
    public AudioReference GoalSound;
    public AudioReference BuildSound;
    public AudioReference BuildFailSound;
    public AudioSource TrainRunningSound;
    /// <summary>
    /// Cell offsets from Point2.PointsInCircle, built the first time EnsurePathExists needs them
    /// and reused afterwards.
    /// </summary>
    private List<Point2> _circleBuffer;

    /// <summary>
    /// Creates the pools, grids, flood fill, draw table and path buffers once; it has to run before
    /// ResetGame, because NewGrid and ResetItems use what it creates.
    /// </summary>
    public override void InitializeGame()
    {
        BackgroundTilePool.Initialize();
        TilePool.Initialize();
        
        _tileGrid = new GridSquared2<RailTile>(16, 16);
        _scoreGrid = new GridSquared2<int>(16,16){DefaultValue = 0};

        _floodFill = new FloodFill2<RailTile>(_tileGrid)
                         {
                             Evaluator = new RailTileOpenFill()
                         };
        
        _pathSuccess = new bool[4];
        
        // add items multiple times depending on chance
        _itemTable = new List<int>(TileTypes.Count + 4);
        // The table starts with one entry per TileTypes index; with N types it ends with N + 3
        // entries after two extra horizontal rails and one extra vertical rail, and the randomizer
        // is sized to match.
        for (int i = 0; i < TileTypes.Count; i++)
        {
            _itemTable.Add(i);
        }

        // two horziontal rails
        _itemTable.Add(RailHorizontalIndex);
        _itemTable.Add(RailHorizontalIndex);
        
        // an extra vertical rail
        _itemTable.Add(RailVerticalIndex);

        _railItemTypes = new List<RailTileType>(RailItems.Count);
        _itemRandomizer = new RandomizerBalanced(_itemTable.Count);

        _movingPath = new List<Point2>(32);
        // Four search buffers for FindPath, one per direction leaving the start tile.
        _paths = new[] {new List<Point2>(32), new List<Point2>(32), new List<Point2>(32), new List<Point2>(32),};

        ScoreSound.Initialize();
        SuperScoreSound.Initialize();
        SuperScoreEffect.Initialize();
        Plus5.Initialize();
        Minus1.Initialize();
        MinusSound.Initialize();
        GoSound.Initialize();
        GoalSound.Initialize();
        BuildSound.Initialize();
        BuildFailSound.Initialize();
    }

    /// <summary>
    /// Returns to level 0 on a 3x3 grid, rebuilds it and refills the offered pieces.
    /// </summary>
    public override void ResetGame()
    {
        _level = 0;
        _totalScore = 0;
        _state = State.Building;

        _tileGridSize = new Point2(3,3);

        NewGrid();

        if (!Active)
        {
            SetActive(true);
        }

        ResetItems();
    }

    public override void ClearGame()
    {
    }

    /// <summary>
    /// Turning off also hides the marker, which is otherwise hidden only on drag release or when
    /// the pointer leaves the grid.
    /// </summary>
    public override void SetActive(bool active)
    {
        base.SetActive(active);

        if (!active)
        {
            TileMarker.SetActive(false);
        }
    }

    /// <summary>
    /// Loads both sprite atlases before the tile types initialize; a missing atlas is only logged.
    /// </summary>
    public override void LoadGame()
    {
        base.LoadGame();
        
        if (!ResourceDatabase.Current.LoadSpriteAtlas("Game8"))
        {
            Debug.LogError("Couldn't find sheet Game8");
        }
        if(!ResourceDatabase.Current.LoadSpriteAtlas("Game8_2"))
        {
            Debug.LogError("Couldn't find sheet Game8_2");
        }

        foreach (RailTileType type in TileTypes)
        {
            type.Initialize();
        }
        ObstacleTileType.Initialize();
    }
    public override void QuitGame()
    {
        base.QuitGame();

        ResourceDatabase.Current.UnloadSpriteAtlas("Game8", false);
        ResourceDatabase.Current.UnloadSpriteAtlas("Game8_2", false);
    }

    public override void Continue()
    {
        base.Continue();
        SetActive(true);
        _state = State.Building;
    }

    private void ResetScore()
    {
        _score = 0;
        UpdateScore();
    }

    /// <summary>
    /// Puts the train on the start tile, facing the goal along the larger axis of the difference,
    /// with ties going to x. The start is always in column 0 and the goal in the last column, so
    /// the x span is size-1 and never smaller than the y span. On 5x5 with start (0,1) and goal
    /// (4,3), the difference (4,2) becomes (4,0) and the train faces right. The run score is
    /// cleared and the running sound stopped.
    /// </summary>
    private void ResetTrain()
    {
        Train.transform.position = StartTile.Position3;

        Point2 startDirection = (_goalPos - _startPos);
        if(Mathr.Abs(startDirection.x) >= Mathr.Abs(startDirection.y))
        {
            startDirection.y = 0;
        }
        else
        {
            startDirection.x = 0;
        }

        Train.LookDirection(startDirection);
        Train.CurrentSpeed = 0;

        ResetScore();

        if (TrainRunningSound.isPlaying)
        {
            TrainRunningSound.Stop();
        }
    }

    /// <summary>
    /// The randomizer reset releases all blocked entries, then a coroutine chain refills the
    /// offered pieces one every 0.05 s, so _railItemTypes grows to RailItems.Count over time.
    /// </summary>
    private void ResetItems()
    {
        _itemRandomizer.Reset();
        _railItemTypes.Clear();

        StartCoroutine(ResetItemRunner(0));
    }

    /// <summary>
    /// Each call waits, fills slot i, then starts the call for slot i+1 until the last slot; with 3
    /// pieces the last one appears after about 0.15 s.
    /// </summary>
    private IEnumerator ResetItemRunner(int i)
    {
        yield return new WaitForSeconds(0.05f);
        
        _railItemTypes.Add(RandomTileType());
        InitializeItem(i);

        if(i < RailItems.Count - 1)
        {
            StartCoroutine(ResetItemRunner(i + 1));
        }
    }

    /// <summary>
    /// Releases the table entry of the type being replaced so it can be drawn again, then draws a
    /// fresh type for the slot.
    /// </summary>
    private void NewItem(int index)
    {
        RailTileType oldType = _railItemTypes[index];
        if(oldType.ItemTableIndex >= 0)
        {
            _itemRandomizer.SetBlocked(oldType.ItemTableIndex, false);
            oldType.ItemTableIndex = -1;
        }

        _railItemTypes[index] = RandomTileType();

        InitializeItem(index);
    }

    private void InitializeItem(int index)
    {

        Sprite sprite = RailItems[index];

        // Picks a random sprite variant and applies the type's rotation to the offered piece.
        sprite.SetType(_railItemTypes[index].GetRandomSprite());
        sprite.transform.localRotation = _railItemTypes[index].GetRotation();
    }

    /// <summary>
    /// Shows the score clamped to 0..999 as three zero-padded digits, one per TextMesh; 42 shows as
    /// "0","4","2" and a negative score shows 000. At most three TextMeshes can be indexed here.
    /// </summary>
    private void UpdateScore()
    {
        int clampedScore = Mathr.Clamp(_score, 0, 999);
        string scoreString = clampedScore.ToString("000");

        for (int i = 0; i < ScoreTextDigits.Length; i++)
        {
            ScoreTextDigits[i].text = scoreString[i].ToString();
        }
    }

    /// <summary>
    /// Grows the grid by one cell per axis per level up to 9x9, rebuilds it and starts a new run
    /// score; the offered pieces are kept.
    /// </summary>
    public override void NextLevel()
    {
        if(_tileGridSize.x < 9)
        {
            _tileGridSize += Point2.One;
        }

        NewGrid();
        ResetScore();

        _level++;
        _state = State.Building;
    }

    /// <summary>
    /// World position of a cell's corner nearest GridOrigin; with origin (0,0) and 100-wide cells,
    /// cell (2,1) maps to (200,100).
    /// </summary>
    private Vector2 GetGridPos(Point2 tile)
    {
        return new Vector2(GridOrigin.x + tile.x * _tileSize.x, GridOrigin.y + tile.y * _tileSize.y);
    }

    private Vector2 GetGridPosCenter(Point2 tile)
    {
        return GetGridPos(tile) + _tileSizeHalf;
    }

    /// <summary>
    /// Inverse of GetGridPos using the reciprocal cell size; with 100-wide cells, world (250,130)
    /// gives local (2.5,1.3) before it becomes a Point2.
    /// </summary>
    private Point2 TileFromWorld(Vector2 world)
    {
        Vector2 localPos = world - GridOrigin;
        return new Point2(localPos.x * _tileSizeOverOne.x, localPos.y * _tileSizeOverOne.y);
    }

    /// <summary>
    /// Bounds check against the active size, not against the 16x16 capacity of the grids.
    /// </summary>
    private bool Contains(Point2 tile)
    {
        return tile.x < _tileGridSize.x && tile.y < _tileGridSize.y && tile.x >= 0 && tile.y >= 0;
    }

    private bool IsFree(Point2 tile)
    {
        return Contains(tile) && _tileGrid[tile] == null;
    }

    /// <summary>
    /// Rebuilds the board for the current _tileGridSize. It recomputes the cell size and scale,
    /// despawns pooled tiles, lays the background, places start and goal, and scatters obstacles.
    /// It then rescales the train and free objects and makes sure an open route to the start
    /// exists.
    /// </summary>
    private void NewGrid()
    {
        _tileSize = new Vector2(GridArea.x / _tileGridSize.x, GridArea.y / _tileGridSize.y);
        _tileSizeOverOne = new Vector2(1f / _tileSize.x, 1f / _tileSize.y);
        _tileSizeHalf = _tileSize * 0.5f;

        _objectScale = _tileSize.x / OriginalTileSize;

        // Pooled tiles go back to their pools and the grid is emptied first, so pieces from the
        // previous layout do not stay in _tileGrid.
        BackgroundTilePool.PoolHandle.DeSpawnAll();
        TilePool.PoolHandle.DeSpawnAll();
        _tileGrid.Fill(null);

        Point2 p = Point2.Zero;
        while(p.y < _tileGridSize.y)
        {
            p.x = 0;
            while(p.x < _tileGridSize.x)
            {
                NewBackgroundTile(p);
                p.x++;
            }

            p.y++;
        }

        // set starting/ending tiles
        SetType(StartTile, TileTypes[StartGoalTileIndex]);
        // Start and goal are the same two tile objects each time; they are retyped here and
        // repositioned below.
        SetType(GoalTile, TileTypes[StartGoalTileIndex]);

        _startPos.x = 0;
        // The start always sits in column 0 and the goal in the last column.
        _goalPos.x = _tileGridSize.x - 1;
        
        _startPos.y = UnityEngine.Random.Range(0, _tileGridSize.y);
        // On a 3x3 grid the goal row mirrors the start row: start row 0 gives goal row 2, and
        // start row 1 gives goal row 1. Larger grids pick the goal row independently.
        if (_tileGridSize.x > 3)
        {
            _goalPos.y = UnityEngine.Random.Range(0, _tileGridSize.y);
        }
        else
        {
            _goalPos.y = _tileGridSize.y - 1 - _startPos.y;
        }

        StartTile.transform.position = (Vector3)(GetGridPos(_startPos) + _tileSizeHalf);
        GoalTile.transform.position = (Vector3)(GetGridPos(_goalPos) + _tileSizeHalf);

        // Registered before the obstacles, so RandomTilePosition(true) treats these cells as
        // occupied.
        _tileGrid[_startPos] = StartTile;
        _tileGrid[_goalPos] = GoalTile;

        // size 3: 0 tiles
        // size 4-5: 2 tiles
        // size 6: 4 tiles
        // size 7: 8 tiles
        // size 8: 14 tiles
        // size 9: 22 tiles

        int totalObstacles = 0;
        // Obstacle count by grid width; 9x9 gets 22 obstacles among the 79 cells other than start
        // and goal.
        switch (_tileGridSize.x)
        {
            case 4:
            case 5:
                totalObstacles = 2;
                break;
            case 6:
                totalObstacles = 4;
                break;
            case 7:
                totalObstacles = 8;
                break;
            case 8:
                totalObstacles = 14;
                break;
            case 9:
                totalObstacles = 22;
                break;
            default:
                totalObstacles = 0;
                break;
        }
        // Each obstacle goes to a random empty cell, so none lands on the start, the goal or an
        // earlier obstacle.
        for (int i = 0; i < totalObstacles; i++)
        {
            NewTile(RandomTilePosition(true), ObstacleTileType);
        }

        // object scaling
        if (Train.Sprite == null)
        {
            // Without a train sprite, the scaling, train reset, flood fill area and path check
            // below are all skipped.
            return;
        }

        Train.Sprite.Scale = new Vector2(_objectScale, _objectScale) * TrainScale;
        ResetTrain();

        foreach (Sprite freeObject in FreeObjects)
        {
            freeObject.Size2 = freeObject.OriginalSize * _objectScale;
        }

        TileMarkerQuad.Size2 = _tileSize;

        // Limits the fill to the active cells; this has to happen before EnsurePathExists.
        _floodFill.SetFillArea(Point2.Zero, _tileGridSize - Point2.One);
        EnsurePathExists();
    }

    /// <summary>
    /// Flood fills from the goal; if the fill reaches the start, nothing changes. Otherwise it
    /// takes the filled cell nearest the start, using _circleBuffer, and walks one cell at a time
    /// towards the start, removing whatever tile is there, obstacles included. RemoveTile never
    /// removes the start or the goal. The walk stops at the start, when it leaves the grid, or when
    /// SingleStepTo returns true.
    /// </summary>
    private void EnsurePathExists()
    {
        _floodFill.Initialize(_goalPos, false);

        while (_floodFill.Step())
        {
            if(_floodFill.Current == _startPos)
            {
                return;
            }
        }

        if(_circleBuffer == null)
        {
            _circleBuffer = new List<Point2>(64);
            Point2.PointsInCircle(0, 10, _circleBuffer);
        }

        Point2 closestPoint = _floodFill.ClosestInFillArea(_startPos, _circleBuffer);
        // The first step is taken before the loop, so removal begins one cell away from
        // closestPoint.
        closestPoint.SingleStepTo(_startPos);

        while(closestPoint != _startPos && Contains(closestPoint))
        {
            RemoveTile(closestPoint, true);
            if(closestPoint.SingleStepTo(_startPos))
            {
                break;
            }
        }

    }

    /// <summary>
    /// Draws a box around a cell and a second box inset by 2 units, both for the given duration.
    /// </summary>
    private void DebugDraw(Point2 t, Color color, float duration)
    {
        Vector2 pos = GetGridPos(t);
        Vector2 scale = Vector2.one * 2;
        Drawing.DebugDrawBox2(pos, pos + _tileSize, color, 0, duration);
        Drawing.DebugDrawBox2(pos + scale, pos + _tileSize - scale, color, 0, duration);
    }

    /// <summary>
    /// Draws a table entry from the randomizer; when GetRandomIndex gives a negative result it
    /// falls back to GetBestIndex and DrawIndex, and if that also fails it returns null. The drawn
    /// entry is blocked and its index stored on the type, so NewItem can release it later.
    /// </summary>
    private RailTileType RandomTileType()
    {
        int random = _itemRandomizer.GetRandomIndex();
        if(random < 0)
        {
            random = _itemRandomizer.GetBestIndex();
            if(random < 0)
            {
                Debug.Log("WTF");
                return null;
            }

            _itemRandomizer.DrawIndex(random);
        }

        RailTileType type = TileTypes[_itemTable[random]];
        type.ItemTableIndex = random;

        _itemRandomizer.SetBlocked(random, true);

        return type;
    }

    /// <summary>
    /// Rotation is applied even when the tile has no sprite. Blocked types keep their art's
    /// proportions scaled by _objectScale, while other tiles stretch to fill the cell. For
    /// VerticalScale types width and height are swapped, so a 200x100 cell gives a 100x200 sprite.
    /// </summary>
    private void SetType(RailTile tile, RailTileType type)
    {
        tile.transform.rotation = type.GetRotation();

        if(tile.Sprite == null)
        {
            return;
        }

        tile.SetType(type);
        if(type.Blocked)
        {
            tile.Sprite.Size2 = tile.Sprite.OriginalSize * _objectScale;
        }
        else
        {
            tile.Sprite.Size2 = type.VerticalScale ? new Vector2(_tileSize.y, _tileSize.x) : _tileSize;
        }
    }

    /// <summary>
    /// Dig types are rejected here; a dropped dig piece goes through RemoveTile in Update instead.
    /// </summary>
    private void SetTile(Point2 tile, RailTileType type)
    {
        if (type.Dig)
        {
            Debug.LogWarning("Setting digging tiles are forbiden");
            return;
        }


        if(_tileGrid[tile] != null)
        {
            SetType(_tileGrid[tile], type);
        }
        else
        {
            _tileGrid[tile] = NewTile(tile, type);
        }
    }

    /// <summary>
    /// Returns whether a tile was removed. The start and goal are never removed, and blocked tiles
    /// only when blockedTiles is true, as for dig pieces and EnsurePathExists; the reset sweep
    /// therefore leaves obstacles.
    /// </summary>
    private bool RemoveTile(Point2 tile, bool blockedTiles = false)
    {
        RailTile a = _tileGrid[tile];
        if(a == null || IsStartGoal(tile))
        {
            return false;
        }
        else if(a.TileType.Blocked && !blockedTiles)
        {
            return false;
        }
        else
        {
            a.DeSpawn();
            _tileGrid[tile] = null;

            return true;
        }
    }

    private Point2 RandomTilePositionInternal()
    {
        return new Point2(UnityEngine.Random.Range(0, _tileGridSize.x), UnityEngine.Random.Range(0, _tileGridSize.y));
    }

    /// <summary>
    /// With checkOccupied the roll repeats until it finds an empty cell; otherwise it only avoids
    /// the start and goal. After 10,000,000 tries it logs and returns the last roll as it is.
    /// </summary>
    private Point2 RandomTilePosition(bool checkOccupied = false)
    {
        Point2 tile = RandomTilePositionInternal();

        if(checkOccupied)
        {
            int itterations = 0;
            while (_tileGrid[tile] != null)
            {
                tile = RandomTilePositionInternal();

                if (++itterations > 10000000)
                {
                    Debug.LogWarning("unable to randomize tile position inside grid (grid full?)");
                    break;
                }
            }

            return tile;
        }
        else
        {
            int itterations = 0;
            while (tile == _startPos || tile == _goalPos)
            {
                tile = RandomTilePositionInternal();

                if (++itterations > 10000000)
                {
                    Debug.LogWarning("unable to randomize tile position inside grid (grid full?)");
                    break;
                }
            }

            return tile;
        }
    }

    private IPooled NewBackgroundTile(Point2 pos)
    {
        Vector3 p = (Vector3)GetGridPos(pos);
        // One unit further along z than the rail tiles, which spawn at z 0 from GetGridPosCenter.
        p.z++;
        IPooled newBlock = BackgroundTilePool.SpawnGet(p);
        newBlock.transform.parent = transform;

        Sprite sb = newBlock.gameObject.GetComponent<Sprite>();
        sb.SetType(BackgroundTileSprites[UnityEngine.Random.Range(0, BackgroundTileSprites.Count)]);
        sb.Size2 = _tileSize;

        return newBlock;
    }

    /// <summary>
    /// Spawns at the cell centre, types the tile and registers it in _tileGrid.
    /// </summary>
    private RailTile NewTile(Point2 pos, RailTileType type)
    {
        RailTile tile = TilePool.SpawnGet<RailTile>((Vector3)GetGridPosCenter(pos));
        tile.transform.parent = transform;

        SetType(tile, type);
        _tileGrid.Set(pos, tile);

        return tile;
    }

    /// <summary>
    /// The search lists fill as the recursion unwinds, deepest cell first, so reversing them orders
    /// the cells away from the start.
    /// </summary>
    private void ConstructBackwards(List<Point2> path, List<Point2> target)
    {
        // construct the other way around
        for (int i = target.Count - 1; i >= 0; i--)
        {
            path.Add(target[i]);
        }
    }

    /// <summary>
    /// Tries leaving the start in each of four directions, each into its own buffer. When a
    /// direction succeeds, it copies the longest buffer of more than one cell. With no success it
    /// copies the longest partial buffer of at least two cells, or leaves path empty, and returns
    /// false so Go can run a crash.
    /// </summary>
    private bool FindPath(List<Point2> path)
    {
        for (int i = 0; i < _paths.Length; i++)
        {
            _paths[i].Clear();
        }

        Point2 startPos = _startPos;
        bool success = false;
        
        bool[] pathSuccess = _pathSuccess;
        // Since && binds tighter than ||, each line ORs in the previous result, so success ends
        // true when any direction reached the goal; a direction leading off the grid is not
        // searched.
        pathSuccess[0] = success = Contains(startPos + new Point2(0, 1)) && FindPathRecursive(startPos, StartTile, _goalPos, true, false, false, false, _paths[0]);
        pathSuccess[1] = success = Contains(startPos + new Point2(0, -1)) && FindPathRecursive(startPos, StartTile, _goalPos, false, true, false, false, _paths[1]) || success;
        pathSuccess[2] = success = Contains(startPos + new Point2(1, 0)) && FindPathRecursive(startPos, StartTile, _goalPos, false, false, true, false, _paths[2]) || success;
        pathSuccess[3] = success = Contains(startPos + new Point2(-1, 0)) && FindPathRecursive(startPos, StartTile, _goalPos, false, false, false, true, _paths[3]) || success;


        int bestIndex = -1;

        if (!success)
        {
            // take closest result
            int largestLength = 1;
            // Count must exceed largestLength, which starts at 1, so single-cell partial routes
            // are ignored.
            for (int i = 0; i < _paths.Length; i++)
            {
                if(_paths[i].Count < 1 || _paths[i].Count <= largestLength)
                {
                    continue;
                }

                largestLength = _paths[i].Count;
                bestIndex = i;
            }

            if (bestIndex >= 0)
            {
                ConstructBackwards(path, _paths[bestIndex]);
            }

            return false;
        }

        // find longest path
        int thinnestLength = 1;
        // The check uses <, so an equal length later in the order replaces the current pick.
        for (int i = 0; i < _paths.Length; i++)
        {
            if(!_pathSuccess[i] || _paths[i].Count <= 1 || _paths[i].Count < thinnestLength)
            {
                continue;
            }

            thinnestLength = _paths[i].Count;
            bestIndex = i;
        }

        ConstructBackwards(path, _paths[bestIndex]);

        return true;
    }

    /// <summary>
    /// Enters a cell having stepped by fromDirection. It fails if the cell is empty or its type has
    /// no entry from that direction, succeeds on the goal, and stops at blocked tiles and at the
    /// start, so the search never passes back through the start. A turn entered vertically tries
    /// east and west, and one entered horizontally tries north and south. Other tiles continue
    /// straight, e.g. entering with (1,0) tries only east.
    /// </summary>
    private bool FindPathRecursive(Point2 current, Point2 fromDirection, Point2 goal, List<Point2> path)
    {
        RailTile t = _tileGrid[current];
        if (t == null || !t.TileType.HasInConnection(fromDirection))
        {
            return false;
        }
        else if (current == goal)
        {
            return true;
        }


        if (t.TileType.Blocked || current == _startPos)
        {
            return false;
        }

        bool n = false, s = false, e = false, w = false;

        if(t.TileType.Turn)
        {
            if(fromDirection.x == 0)
            {
                w = e = true;
            }
            else if(fromDirection.y == 0)
            {
                s = n = true;
            }
        }
        else
        {
            if (fromDirection.x == 0)
            {
                s = fromDirection.y < 0;
                n = fromDirection.y > 0;
            }
            else if (fromDirection.y == 0)
            {
                w = fromDirection.x < 0;
                e = fromDirection.x > 0;
            }
        }

        if (FindPathRecursive(current, t, goal, n, s, e, w, path))
        {
            return true;
        }

        // A failed cell still records itself, which gives FindPath visited cells for its
        // partial-route fallback.
        path.Add(current);
        return false;
    }

    /// <summary>
    /// Tries up, down, right and left in that order, among the allowed directions the tile type
    /// connects, staying inside the grid. The first branch that reaches the goal adds its neighbour
    /// and ends the search, so cells are added from the goal backwards.
    /// </summary>
    private bool FindPathRecursive(Point2 current, RailTile t, Point2 goal, bool n, bool s, bool e, bool w, List<Point2> path)
    {
        if (n && t.TileType.ConnectTop)
        {
            Point2 fromDirection = new Point2(0, 1);
            Point2 newPos = current + fromDirection;
            if(Contains(newPos))
            {
                if (FindPathRecursive(newPos, fromDirection, goal, path))
                {
                    path.Add(newPos);
                    return true;
                }
            }
        }

        if (s && t.TileType.ConnectBottom)
        {
            Point2 fromDirection = new Point2(0, -1);
            Point2 newPos = current + fromDirection;
            if (Contains(newPos))
            {
                if (FindPathRecursive(newPos, fromDirection, goal, path))
                {
                    path.Add(newPos);
                    return true;
                }
            }
        }
        if (e && t.TileType.ConnectRight)
        {
            Point2 fromDirection = new Point2(1, 0);
            Point2 newPos = current + fromDirection;
            if (Contains(newPos))
            {
                if (FindPathRecursive(newPos, fromDirection, goal, path))
                {
                    path.Add(newPos);
                    return true;
                }
            }
        }
        if (w && t.TileType.ConnectLeft)
        {
            Point2 fromDirection = new Point2(-1, 0);
            Point2 newPos = current + fromDirection;
            if (Contains(newPos))
            {
                if (FindPathRecursive(newPos, fromDirection, goal, path))
                {
                    path.Add(newPos);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Speed factor passed to Train.RunTrain that grows with grid width: 0.75 at 3x3 and 2.25 at
    /// 9x9.
    /// </summary>
    private float GridSpeedScale
    {
        get
        {
            return _tileGridSize.x * 0.25f;
        }
    }

    /// <summary>
    /// In the editor, N, Space, E and R rebuild the grid, advance a level, rerun the path check and
    /// refill the offered pieces; then the current state runs.
    /// </summary>
    private void Update()
    {
        if (Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.N))
            {
                NewGrid();
            }
            if(Input.GetKeyDown(KeyCode.Space))
            {
                NextLevel();
            }
            if(Input.GetKeyDown(KeyCode.E))
            {
                EnsurePathExists();
            }
            if(Input.GetKeyDown(KeyCode.R))
            {
                ResetItems();
            }
        }
        
        switch (_state)
        {
            // drag & drop new tiles
            case State.Building:

                // On release, the cell under the dragged piece decides the result. A dig piece
                // clears an occupied cell other than start and goal, obstacles included, and any
                // other piece needs a free cell. Success replaces the offered piece and one of two
                // sounds plays, but only for drops inside the grid. The piece always returns to
                // its saved position.
                if (_dragPointer != null && _dragPointer.IsReleased)
                {
                    _dragPointer = null;

                    if (_draggingItem >= 0)
                    {
                        
                        Sprite item = RailItems[_draggingItem];
                        Point2 itemTile = TileFromWorld(item.Position2);

                        if (Contains(itemTile))
                        {
                            bool fail = true;

                            RailTileType type = _railItemTypes[_draggingItem];

                            bool itemTileIsFree = IsFree(itemTile);

                            if (type.Dig)
                            {
                                if(!itemTileIsFree && !IsStartGoal(itemTile))
                                {
                                    RemoveTile(itemTile, true);
                                    NewItem(_draggingItem);
                                    fail = false;
                                }
                            }
                            else if(itemTileIsFree)
                            {
                                SetTile(itemTile, type);
                                NewItem(_draggingItem);
                                fail = false;
                            }

                            if(fail)
                            {
                                BuildFailSound.Play();
                            }
                            else
                            {
                                BuildSound.Play();
                            }
                        }

                        item.Position3 = _dragItemOrigin;
                    }

                    TileMarker.SetActive(false);
                    _draggingItem = -1;
                }

                if (_dragPointer != null)
                {
                    // use tile marker
                    Vector3 s = Camera.main.ScreenToWorldPoint(_dragPointer.ScreenPosition);

                    // The piece follows the pointer while the marker highlights the cell under it.
                    if (_draggingItem >= 0)
                    {
                        RailItems[_draggingItem].Position2 = s;

                        Point2 tile = TileFromWorld(s);
                        if (Contains(tile))
                        {
                            TileMarker.transform.position = (Vector3)GetGridPosCenter(tile);

                            if (!TileMarker.Active)
                            {
                                TileMarker.SetActive(true);
                            }

                            RailTileType type = _railItemTypes[_draggingItem];
                            // Open when the piece fits the cell: a dig piece over an occupied cell
                            // (true != false) or a rail piece over a free one (false != true),
                            // never on the start or goal.
                            if(type.Dig != IsFree(tile) && !IsStartGoal(tile))
                            {
                                TileMarker.StartColor = OpenColors[0];
                                TileMarker.EndColor = OpenColors[1];
                            }
                            else
                            {
                                TileMarker.StartColor = ClosedColors[0];
                                TileMarker.EndColor = ClosedColors[1];
                            }
                        }
                        else
                        {
                            TileMarker.SetActive(false);
                        }
                    }
                }

                break;

            // move train
            case State.RunningTrain:
                // RunTrain reports arrival at the current target; the next cell then becomes the
                // target and the train turns by the step between cells. After the last cell the
                // deduction sweep starts at (-1,0), so its first step checks (0,0).
                if (RunTrain())
                {
                    // Cleared so the next target can be scored.
                    _reachedTileCenter = false;
                    if(++_pathStepIndex >= _movingPath.Count)
                    {
                        _state = State.CountScore;
                        _counterPoint = new Point2(-1, 0);
                    }
                    else
                    {
                        Point2 dir = _movingPath[_pathStepIndex] - _movingPath[_pathStepIndex - 1];
                        Train.UpdateDirection(dir);
                    }
                }

                break;

            // crash train
            case State.CrashingTrain:
                // A crash run follows a partial route the same way, but ends back in Building with
                // the train and run score reset.
                if (RunTrain())
                {
                    _reachedTileCenter = false;
                    if (++_pathStepIndex >= _movingPath.Count)
                    {
                        _state = State.Building;
                        ResetTrain();
                    }
                    else
                    {
                        Point2 dir = _movingPath[_pathStepIndex] - _movingPath[_pathStepIndex - 1];
                        Train.UpdateDirection(dir);
                    }
                }

                break;


            // reaching goal; labels flying & all
            case State.Goal:
                // Nothing to do here; ReachedGoal disables this component when it enters Goal.
                break;

            // removing blocks
            case State.Removing:
                // One tile is removed every 0.1 s until the sweep passes the last cell.
                _stateTimer += Rapid.RTime.Delta;
                if(_stateTimer >= 0.1f)
                {
                    _stateTimer -= 0.1f;
                    StepRemover();
                }

                break;

            case State.CountScore:
                // One deduction step every 0.3 s.
                _stateTimer += Rapid.RTime.Delta;
                if (_stateTimer >= 0.3f)
                {
                    _stateTimer -= 0.3f;
                    StepCounter();
                }
                
                break;

        }
    }

    private bool IsStartGoal(Point2 t)
    {
        return t == _startPos || t == _goalPos;
    }

    /// <summary>
    /// Adds the run score to the total. Once _level is 6 or more, the seventh level counting from
    /// 0, it shows the end screen; otherwise it shows the stage screen with level _level+1 and this
    /// run's score. Disabling the component stops Update.
    /// </summary>
    private void ReachedGoal()
    {
        _state = State.Goal;
        _totalScore += _score;

        if (_level >= 6)
        {
            EndScreen.Instance.Show(_totalScore, this);
        }
        else
        {
            StageSequence.Instance.Show(this, LanguageDatabase.GetText("Level") + " " + (_level+1) + "\n" + LanguageDatabase.GetText("Score") + " " + _score);
        }

        this.enabled = false;

        TrainRunningSound.Stop();
        GoalSound.Play();
    }

    /// <summary>
    /// Clears the route and searches again. A full route runs the train, a partial route of at
    /// least one cell runs a crash, and with no route the state stays Building. The go sound plays
    /// in every case, and the score grid is cleared for the new run.
    /// </summary>
    private void Go()
    {
        GoSound.Play();
        _movingPath.Clear();
        _pathStepIndex = 0;

        if (FindPath(_movingPath))
        {
            _state = State.RunningTrain;
        }
        else
        {
            if (_movingPath.Count >= 1)
            {
                _state = State.CrashingTrain;
            }
        }

        _scoreGrid.Fill(0);
    }

    /// <summary>
    /// Whether the cell under the train has already been scored for the current target.
    /// </summary>
    private bool _reachedTileCenter;

    /// <summary>
    /// Fades in the running sound, picks a target point and scores once per target, then moves the
    /// train. Update treats the returned result of Train.RunTrain as arrival at the target.
    /// </summary>
    private bool RunTrain()
    {
        if(!TrainRunningSound.isPlaying)
        {
            TrainRunningSound.Play();
        }
        TrainRunningSound.volume = Mathr.SeekLinear(TrainRunningSound.volume, 1, Rapid.RTime.Delta);

        Vector2 p = Vector2.zero;
        Point2 currentTile = TileFromWorld(Train.Position2);

        RailTile t = _tileGrid.GetSafe(currentTile);
        // While the train stands on a turn tile and a next cell exists, the target moves from the
        // cell centre to the edge shared with the next cell. With 100-wide cells, path cell (1,1)
        // is centred at (150,150), and with the next cell (1,2) above, the target becomes
        // (150,200).
        if(t != null && t.TileType != null && t.TileType.Turn && _pathStepIndex < _movingPath.Count - 1)
        {
            Point2 tile = _movingPath[_pathStepIndex];
            p = GetGridPosCenter(tile);

            // find next tile
            Point2 nextTile = _movingPath[_pathStepIndex + 1];
            Point2 diff = nextTile - tile;
            if(diff.x > 0)
            {
                p.x += _tileSizeHalf.x;
            }
            else if(diff.x < 0)
            {
                p.x -= _tileSizeHalf.x;
            }

            if (diff.y > 0)
            {
                p.y += _tileSizeHalf.y;
            }
            else if(diff.y < 0)
            {
                p.y -= _tileSizeHalf.y;
            }
            
        }
        else
        {
            p = GetGridPosCenter(_movingPath[_pathStepIndex]);
        }

        // count?
        if(!_reachedTileCenter)
        {
            // Compares a squared distance with the cell width, so with 100-wide cells scoring
            // happens within 10 units of the target.
            if((Train.Position2 - p).SqrMagnitude() < _tileSize.x)
            {
                _reachedTileCenter = true;

                int scoreValue = _scoreGrid[currentTile];
                // A cell already scored in this run, such as a crossing passed twice, earns 5 with
                // an effect and popup; otherwise it earns 1. The cell scored is the one under the
                // train, not necessarily the target.
                int score = scoreValue > 0 ? 5 : 1;
                _score += score;

                _scoreGrid[currentTile] = score;

                if(score > 1)
                {
                    SuperScoreSound.Play();
                    Vector3 pos = Train.Position3;
                    pos.z = -160;
                    SuperScoreEffect.Spawn(pos);

                    Plus5.Spawn(pos);
                }
                else
                {
                    ScoreSound.Play();
                }
                
                
                UpdateScore();
            }
        }
        

        // more like getting there
        return Train.RunTrain(p, RTime.SmoothDelta, _pathStepIndex >= _movingPath.Count - 1, GridSpeedScale);
    }

    /// <summary>
    /// Advances the cursor row by row and removes one non-blocked tile other than start and goal
    /// per call, recursing past cells it can't clear, so each tick removes one tile. After the last
    /// cell it returns to Building with new pieces and a new grid.
    /// </summary>
    private void StepRemover()
    {
        _removerPoint.x++;
        if (_removerPoint.x >= _tileGridSize.x)
        {
            _removerPoint.x = 0;
            _removerPoint.y++;

            if (_removerPoint.y >= _tileGridSize.y)
            {
                // reset everything & back to building
                _state = State.Building;
                ResetItems();
                NewGrid();
                return;
            }
        }

        if(!RemoveTile(_removerPoint))
        {
            // try next spot
            StepRemover();
        }
    }

    /// <summary>
    /// Walks the grid row by row in the same way, deducting for one unused tile per call and
    /// calling ReachedGoal after the last cell.
    /// </summary>
    private void StepCounter()
    {
        _counterPoint.x++;
        if (_counterPoint.x >= _tileGridSize.x)
        {
            _counterPoint.x = 0;
            _counterPoint.y++;

            if (_counterPoint.y >= _tileGridSize.y)
            {
                ReachedGoal();
                return;
            }
        }

        if (!CountMinus(_counterPoint))
        {
            // try next spot
            StepCounter();
        }
    }

    /// <summary>
    /// Deducts one point for a placed tile the route does not use; empty cells, start, goal,
    /// blocked tiles and route cells are skipped. The score can drop below zero: the display clamps
    /// it, but _totalScore receives the raw value.
    /// </summary>
    private bool CountMinus(Point2 t)
    {
        RailTile a = _tileGrid[t];
        if (a == null || IsStartGoal(t) || _tileGrid[t].TileType.Blocked || ContainsInList(_movingPath, t))
        {
            return false;
        }
        else
        {
            Minus1.Spawn((Vector3) GetGridPosCenter(t));
            _score--;
            

            MinusSound.Play();

            UpdateScore();

            return true;
        }
    }

    /// <summary>
    /// Linear scan, so each CountMinus call costs the length of the route.
    /// </summary>
    public bool ContainsInList(List<Point2> list, Point2 p)
    {
        foreach (Point2 point2 in list)
        {
            if(point2 == p)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true only in Building, with no drag under way, when the pointer lands inside an
    /// offered piece's 2D bounds. The piece's position is saved for the drop, and it moves one unit
    /// lower on z while dragged.
    /// </summary>
    public override bool AssignPointer(InputPointer pointer)
    {
        if(_state == State.RunningTrain || _dragPointer != null)
        {
            return false;
        }

        Vector3 screenPos = pointer.ScreenPosition;
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenPos);

        if (_state == State.Building)
        {
            // check all blocks
            for (int i = 0; i < RailItems.Count; i++)
            {
                Sprite s = RailItems[i];
                if (s.Bounds3.Bounds2().Contains((Vector2)worldPos))
                {
                    _dragPointer = pointer;
                    _draggingItem = i;

                    _dragItemOrigin = s.Position3;
                    Vector3 dragPos = _dragItemOrigin;
                    dragPos.z--;
                    s.Position3 = dragPos;   
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// "go" starts a run only from Building. "reset" in Building starts the removal sweep; in any
    /// other state it returns to Building and resets the train and run score without clearing
    /// tiles.
    /// </summary>
    public void OnClick(IGuiClickable sender, WorldPointer pointer)
    {
        switch (sender.Name)
        {
            case "go":

                if (_state == State.Building)
                {
                    Go();
                }

                break;
                
            case "reset":

                if(_state == State.Building)
                {
                    // remove all tiles
                    _removerPoint = new Point2(-1, 0);
                    _state = State.Removing;
                }
                else
                {
                    _state = State.Building;
                    ResetTrain();
                }

                break;
        }
    }

    public void OnSubmit(TextInput sender)
    {
    }

    public void OnSnap(ScrollList sender)
    {
    }

    /// <summary>
    /// Lets the flood fill cross empty cells and any tile whose type is not blocked.
    /// </summary>
    public class RailTileOpenFill : IEvaluator<RailTile>
    {
        public bool Evaluate(RailTile value)
        {
            return value == null || !value.TileType.Blocked;
        }
    }

}    
