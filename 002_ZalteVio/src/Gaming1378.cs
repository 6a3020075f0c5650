/*
 * Runs a rail-building puzzle on a square grid: a start tile sits in the left column and a goal
 * tile in the right column, and the player drags randomly drawn rail items onto free cells, or dig
 * items onto occupied cells, before pressing go. Go searches depth-first from the start through
 * tiles whose connections line up, and the train follows the resulting cell list. Each cell
 * reached scores points, and afterwards every placed tile off the path costs one point. Update
 * drives everything from the State value, one branch per state. NextLevel and SetGridSize grow the
 * grid with the level, and NewGrid rebuilds it, scatters obstacles, then clears tiles until the
 * goal can be reached. InitializeGame must run first because it creates the grids, path buffers
 * and item randomizer that the other methods use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rapid;
using Rapid.Collections;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Behaviours;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using ZalteVio.Movies;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using Sprite = Rapid.Sprites.Sprite;

public class Gaming1378 : MiniGame, IGuiEventReciever
{
    /// <summary>
    /// Phases read by Update, AssignPointer and OnClick. Update has no branch for Rest, so it stays
    /// idle until ResetItemRunner finishes refilling the items and sets Building.
    /// </summary>
    public enum State
    {
        Building,
        RunningTrain,
        CrashingTrain,
        Goal,
        Removing,
        CountScore,
        Rest,
    }

    public List<string> BackgroundTileSprites;
    public List<RailTileType> TileTypes;
    public RailTileType ObstacleTileType;

    public Vector2 GridOrigin = Vector2.zero;
    public Vector2 GridArea = Vector2.one * 700;
    public float OriginalTileSize = 256;

    public PoolReference BackgroundTilePool;
    public PoolReference TilePool;
    /// <summary>
    /// Index into TileTypes; the start tile and the goal tile both use this type.
    /// </summary>
    public int StartGoalTileIndex;

    /// <summary>
    /// This index and RailVerticalIndex are appended to the item table as extra entries, which
    /// makes those rails more likely to be drawn.
    /// </summary>
    public int RailHorizontalIndex;
    public int RailVerticalIndex;

    public RailTile StartTile;
    public RailTile GoalTile;

    public float TrainScale = 1;
    public Train Train;

    public List<Sprite> FreeObjects;
    public List<Sprite> RailItems;

    /// <summary>
    /// Parallel to RailItems: the type currently offered in each item slot.
    /// </summary>
    List<RailTileType> _railItemTypes;
    /// <summary>
    /// Maps a randomizer index to a TileTypes index. It holds every type once, then the horizontal
    /// rail twice more and the vertical rail once more; with 6 types that gives 9 entries, 3 of
    /// them horizontal.
    /// </summary>
    List<int> _itemTable;
    /// <summary>
    /// Slot being dragged, or -1 when no drag is active.
    /// </summary>
    int _draggingItem = -1;
    /// <summary>
    /// Position the dragged sprite returns to on release, whether or not the drop succeeded.
    /// </summary>
    Vector3 _dragItemOrigin = Vector3.zero;
    RandomizerBalanced _itemRandomizer;

    public ColorTweener TileMarker;
    public SpriteQuad TileMarkerQuad;
    public Color[] OpenColors;
    public Color[] ClosedColors;

    /// <summary>
    /// Non-null while a drag is held; AssignPointer refuses new pointers until Update clears it on
    /// release.
    /// </summary>
    InputPointer _dragPointer;
    /// <summary>
    /// Current grid size in tiles. It must stay within the 16x16 storage of both grids; the largest
    /// size set here is 9x9.
    /// </summary>
    Point2 _tileGridSize = new Point2(3, 3);

    /// <summary>
    /// One success flag and one cell buffer per start exit, in the order north, south, east, west.
    /// </summary>
    bool[] _pathSuccess;
    List<Point2>[] _paths;
    /// <summary>
    /// Cells the train drives through, first cell after the start up to the last; _pathStepIndex is
    /// the entry currently targeted.
    /// </summary>
    List<Point2> _movingPath;
    int _pathStepIndex;

    /// <summary>
    /// World size of one cell, its reciprocal (used by TileFromWorld) and its half (used to find
    /// centers).
    /// </summary>
    Vector2 _tileSize = Vector2.one;
    Vector2 _tileSizeOverOne = Vector2.one;
    Vector2 _tileSizeHalf = Vector2.one;

    Point2 _startPos = Point2.Zero;
    Point2 _goalPos = Point2.Zero;
    /// <summary>
    /// Sweep cursors for StepRemover and StepCounter. Both start at x = -1 so the first
    /// pre-increment lands on (0,0).
    /// </summary>
    Point2 _removerPoint = Point2.Zero;
    Point2 _counterPoint = Point2.Zero;

    FloodFill2<RailTile> _floodFill;
    GridSquared2<RailTile> _tileGrid;
    /// <summary>
    /// Points given to each cell in the current run. Go refills it with 0, so a cell scores 1 on
    /// its first visit and 5 on later ones.
    /// </summary>
    GridSquared2<int> _scoreGrid;
    /// <summary>
    /// Ratio of the current tile size to OriginalTileSize, used to scale sprites authored at that
    /// size.
    /// </summary>
    float _objectScale = 1;

    float _stateTimer;

    public State _state = State.Building;
    public int _level = 0;
    int _score;
    int _totalScore;
    public TextMesh[] ScoreTextDigits;

    public AudioReference ScoreSound;
    public AudioReference SuperScoreSound;
    public ParticleType SuperScoreEffect;
    public PoolReference Plus5;
    public PoolReference Plus1;
    public PoolReference Minus1;
    public AudioReference MinusSound;
    public AudioReference GoSound;
    public AudioReference GoalSound;
    public AudioReference BuildSound;
    public AudioReference BuildFailSound;
    public AudioSource TrainRunningSound;
    public GameObject Trianobj;
    public GameObject TrianDrop;
    public GameObject BGM1;
    public GameObject BGP1;
    public GameObject BGP5;


    public GameObject GameTranform;
    public GameSelectionScript GameScript;

    /// <summary>
    /// Circle offsets filled on first use by EnsurePathExists and reused after that.
    /// </summary>
    List<Point2> _circleBuffer;
    /// <summary>
    /// Set once the current path step has been scored, and cleared when the step advances, so each
    /// step scores once.
    /// </summary>
    bool _reachedTileCenter;


    /// <summary>
    /// Creates the pools, grids, flood fill and path buffers, and registers audio and effect
    /// references. This must happen before ResetGame or NewGrid touch them.
    /// </summary>
    public override void InitializeGame()
    {
        BackgroundTilePool.Initialize();
        TilePool.Initialize();
        // Fixed 16x16 storage; only the _tileGridSize corner is used, as Contains limits every
        // access.
        _tileGrid = new GridSquared2<RailTile>(16, 16);
        _scoreGrid = new GridSquared2<int>(16, 16) { DefaultValue = 0 };
        _floodFill = new FloodFill2<RailTile>(_tileGrid) { Evaluator = new RailTileOpenFill() };

        _pathSuccess = new bool[4];

        _itemTable = new List<int>(TileTypes.Count + 4);

        for (int i = 0; i < TileTypes.Count; i++)
        {
            _itemTable.Add(i);
        }
        _itemTable.Add(RailHorizontalIndex);
        _itemTable.Add(RailHorizontalIndex);
        _itemTable.Add(RailVerticalIndex);


        _railItemTypes = new List<RailTileType>(RailItems.Count);
        // Sized to the item table so that randomizer indices are item-table indices.
        _itemRandomizer = new RandomizerBalanced(_itemTable.Count);
        _movingPath = new List<Point2>(32);
        _paths = new List<Point2>[]
                        {
                            new List<Point2>(32),
                            new List<Point2>(32),
                            new List<Point2>(32),
                            new List<Point2>(32),
                        };

        ScoreSound.Initialize();
        SuperScoreSound.Initialize();
        SuperScoreEffect.Initialize();
        Plus5.Initialize();
        Plus1.Initialize();
        Minus1.Initialize();
        MinusSound.Initialize();
        GoSound.Initialize();
        GoalSound.Initialize();
        BuildSound.Initialize();
        BuildFailSound.Initialize();
        // PlayerPrefs.GetInt returns 0 for a missing key, so writing the value back makes sure the
        // progress key exists.
        PlayerPrefs.SetInt("FireLevelCleared", PlayerPrefs.GetInt("FireLevelCleared"));
    }

    /// <summary>
    /// Only acts while the game area is shown. It restarts at level 0 on a 3x3 grid, rebuilds it,
    /// activates the game and refills the items.
    /// </summary>
    public override void ResetGame()
    {
        if (GameTranform.activeSelf)
        {
            _level = 0;
            _totalScore = 0;
            _state = State.Building;
            _tileGridSize = new Point2(3, 3);
            NewGrid();
            if (!Active)
            {
                SetActive(true);
            }
            ResetItems();
        }
    }

    /// <summary>
    /// Maps _level to the grid size: 0 gives 3x3, 1 gives 4x4, 2–3 give 5x5, 4–5 give 6x6, 6–7 give
    /// 7x7, 8–9 give 8x8 and 10–11 give 9x9. From level 12 the previous size is kept, and NewGrid
    /// is then called.
    /// </summary>
    public void SetGridSize()
    {
        if (_level < 1)
        {
            _tileGridSize = new Point2(3, 3);
        }
        else if (_level < 2)
        {
            _tileGridSize = new Point2(4, 4);
        }
        else if (_level < 4)
        {
            _tileGridSize = new Point2(5, 5);
        }
        else if (_level < 6)
        {
            _tileGridSize = new Point2(6, 6);
        }
        else if (_level < 8)
        {
            _tileGridSize = new Point2(7, 7);
        }
        else if (_level < 10)
        {
            _tileGridSize = new Point2(8, 8);
        }
        else if (_level < 12)
        {
            _tileGridSize = new Point2(9, 9);
        }
        NewGrid();
    }

    public override void ClearGame() { }

    /// <summary>
    /// The tile marker is hidden on deactivation. Activating while the game area is hidden, at any
    /// level other than 12, opens the level-selection panel under this object instead.
    /// </summary>
    public override void SetActive(bool active)
    {
        base.SetActive(active);

        if (!active)
        {
            TileMarker.SetActive(false);
        }
        if (active && !GameTranform.activeSelf && _level != 12)
        {
            GameScript.transform.parent = transform;
            GameScript.GameLevelText = "FireLevelCleared";
            GameScript.Init(1);
            GameScript.gameObject.SetActive(true);
        }
        GameScript.UpdateLock();
    }

    /// <summary>
    /// Loads both sprite sheets, logging an error for any that fails, then prepares every tile type
    /// and the obstacle type.
    /// </summary>
    public override void LoadGame()
    {
        base.LoadGame();

        if (!ResourceDatabase.Current.LoadSpriteAtlas("TempM2Map_xml"))
        {
            Debug.LogError("Couldn't find sheet Game8");
        }
        if (!ResourceDatabase.Current.LoadSpriteAtlas("Game8_2"))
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
        SpriteDatabase.Current.UnloadAtlas("Game8_bytes", true);
        SpriteDatabase.Current.UnloadAtlas("Game8_2_bytes", true);
    }

    /// <summary>
    /// Ignored unless active. It returns to Building without touching the grid or the score.
    /// </summary>
    public override void Continue()
    {
        if (Active)
        {
            base.Continue();
            SetActive(true);
            _state = State.Building;
        }
    }

    /// <summary>
    /// Zeroes the score and redraws the digits. It also resizes the first child sprite of the goal
    /// and start tiles to match their own sprite.
    /// </summary>
    void ResetScore()
    {
        _score = 0;
        UpdateScore();
        GoalTile.transform.GetChild(0).GetComponent<Sprite>().Size2 = GoalTile.Sprite.Size2;
        StartTile.transform.GetChild(0).GetComponent<Sprite>().Size2 = StartTile.Sprite.Size2;
    }

    /// <summary>
    /// Hides the train visuals and places the train on the start tile, facing along the dominant
    /// axis toward the goal. Because start x is 0 and goal x is width−1, |dx| is never smaller than
    /// |dy|, so it always faces along x. For example, start (0,0) and goal (2,2) give (2,2), which
    /// becomes (2,0).
    /// </summary>
    void ResetTrain()
    {
        Train.renderer.enabled = false;
        Trianobj.renderer.enabled = false;
        TrianDrop.renderer.enabled = false;
        TrianDrop.SetActive(false);
        Train.transform.position = StartTile.Position3;
        Point2 direction = _goalPos - _startPos;
        if (Mathr.Abs(direction.x) >= Mathr.Abs(direction.y))
        {
            direction.y = 0;
        }
        else
        {
            direction.x = 0;
        }
        Train.LookDirection(direction);
        Train.CurrentSpeed = 0;  //reset current Speed
        ResetScore();
        if (TrainRunningSound.isPlaying)
        {
            TrainRunningSound.Stop();
        }
        BGP1.SetActive(false);
        BGP5.SetActive(false);
        BGM1.SetActive(false);
        GoalTile.transform.GetChild(0).GetComponent<Sprite>().Size2 = GoalTile.Sprite.Size2;
        StartTile.transform.GetChild(0).GetComponent<Sprite>().Size2 = StartTile.Sprite.Size2;
    }

    /// <summary>
    /// Clears the current offers and refills the slots through the coroutine chain; Building is set
    /// only after the last slot is filled.
    /// </summary>
    void ResetItems()
    {
        _itemRandomizer.Reset();
        _railItemTypes.Clear();
        StartCoroutine(ResetItemRunner(0));
    }

    /// <summary>
    /// Fills slot i after 0.05 s, then starts itself for the next slot. With 3 slots the last one
    /// fills about 0.15 s after the call.
    /// </summary>
    IEnumerator ResetItemRunner(int i)
    {
        yield return new WaitForSeconds(0.05f);

        _railItemTypes.Add(RandomTileType());
        InitializeItem(i);

        if (i < RailItems.Count - 1)
        {
            StartCoroutine(ResetItemRunner(i + 1));
        }
        else
        {
            _state = State.Building;
        }
    }

    /// <summary>
    /// Releases the block on the item-table entry the old type holds (−1 means none), so the
    /// randomizer can offer it again, then draws a replacement for this slot.
    /// </summary>
    void NewItem(int index)
    {
        RailTileType type = _railItemTypes[index];

        if (type.ItemTableIndex >= 0)
        {
            _itemRandomizer.SetBlocked(type.ItemTableIndex, false);
            type.ItemTableIndex = -1;
        }

        _railItemTypes[index] = RandomTileType();
        InitializeItem(index);
    }

    /// <summary>
    /// Shows a random sprite of the slot's type and applies the type's rotation.
    /// </summary>
    void InitializeItem(int index)
    {
        Sprite sprite = RailItems[index];
        sprite.SetType(_railItemTypes[index].GetRandomSprite());
        sprite.transform.localRotation = _railItemTypes[index].GetRotation();
    }

    /// <summary>
    /// Clamps the score to 0..999 and pads it to three digits. A score of 7 becomes "007" and −3
    /// becomes "000". Each digit field i shows character i, so at most three fields can be filled.
    /// </summary>
    void UpdateScore()
    {
        int score = Mathr.Clamp(_score, 0, 999);
        string scoreString = score.ToString("000");

        for (int i = 0; i < ScoreTextDigits.Length; i++)
        {
            ScoreTextDigits[i].text = scoreString[i].ToString();
        }
    }

    /// <summary>
    /// Picks the next size from the level being left, before the increment: levels 0–1 give 4x4,
    /// 2–3 give 5x5, and so on up to 10–11, which give 9x9. It then stores the best score for this
    /// level under the name of its LevelList entry.
    /// </summary>
    public override void NextLevel()
    {
        GoalTile.transform.GetChild(0).GetChild(0).particleEmitter.emit = true;
        if (_tileGridSize.x < 10)
        {
            if (_level < 2)
            {
                _tileGridSize = new Point2(4, 4);
            }
            else if (_level < 4)
            {
                _tileGridSize = new Point2(5, 5);
            }
            else if (_level < 6)
            {
                _tileGridSize = new Point2(6, 6);
            }
            else if (_level < 8)
            {
                _tileGridSize = new Point2(7, 7);
            }
            else if (_level < 10)
            {
                _tileGridSize = new Point2(8, 8);
            }
            else if (_level < 12)
            {
                _tileGridSize = new Point2(9, 9);
            }
        }

        if (PlayerPrefs.GetInt(GameScript.LevelList[_level].name) < _score)
        {
            PlayerPrefs.SetInt(GameScript.LevelList[_level].name, _score);
        }

        // At level 11 no new grid is built, since ReachedGoal hides the game area once _level is
        // 11 or more.
        if (_level != 11)
        {
            NewGrid();
        }
        ResetScore();
        _level++;
        _state = State.Building;
        // Raises the stored progress record to the new level if it is lower, then refreshes the
        // level locks.
        if (PlayerPrefs.GetInt("FireLevelCleared") < _level)
        {
            PlayerPrefs.SetInt("FireLevelCleared", _level);
        }
        GameScript.UpdateLock();
    }

    /// <summary>
    /// Lower-left corner of a cell. With a 700-unit area and a 4x4 grid the cell is 175 units, so
    /// cell (2,1) starts at GridOrigin + (350,175) and its center is 87.5 units further on each
    /// axis.
    /// </summary>
    Vector2 GetGridPos(Point2 tile)
    {
        return new Vector2(GridOrigin.x + tile.x * _tileSize.x, GridOrigin.y + tile.y * _tileSize.y);
    }

    Vector2 GetGridPosCenter(Point2 tile)
    {
        return GetGridPos(tile) + _tileSizeHalf;
    }

    /// <summary>
    /// Divides the offset from GridOrigin by the tile size, through the stored reciprocal, to get a
    /// cell index.
    /// </summary>
    Point2 TileFromWorld(Vector2 world)
    {
        Vector2 p = world - GridOrigin;
        return new Point2(p.x * _tileSizeOverOne.x, p.y * _tileSizeOverOne.y);
    }

    /// <summary>
    /// Checks against the current grid size, not the 16x16 storage.
    /// </summary>
    bool Contains(Point2 tile)
    {
        return tile.x < _tileGridSize.x && tile.y < _tileGridSize.y && tile.x >= 0 && tile.y >= 0;
    }

    bool IsFree(Point2 tile)
    {
        return Contains(tile) && _tileGrid[tile] == null;
    }

    /// <summary>
    /// Rebuilds the board. It recomputes sizes from GridArea, returns all pooled tiles, lays
    /// background cells, places start and goal, adds obstacles and rescales the moving objects.
    /// Finally it makes sure the goal is reachable.
    /// </summary>
    void NewGrid()
    {
        _tileSize = new Vector2(GridArea.x / _tileGridSize.x, GridArea.y / _tileGridSize.y);
        _tileSizeOverOne = new Vector2(1 / _tileSize.x, 1 / _tileSize.y);
        _tileSizeHalf = _tileSize * 0.5f;
        _objectScale = _tileSize.x / OriginalTileSize;

        BackgroundTilePool.PoolHandle.DeSpawnAll();
        TilePool.PoolHandle.DeSpawnAll();
        _tileGrid.Fill(null);

        Point2 tilePos = Point2.Zero;

        // populate grid with background
        for (; tilePos.y < _tileGridSize.y; tilePos.y++)
        {
            for (tilePos.x = 0; tilePos.x < _tileGridSize.x; tilePos.x++)
            {
                NewBackgroundTile(tilePos);
            }
        }

        // Start and goal share one type; SetType also rotates them by it.
        SetType(StartTile, TileTypes[StartGoalTileIndex]);
        SetType(GoalTile, TileTypes[StartGoalTileIndex]);
        _startPos.x = 0;
        _goalPos.x = _tileGridSize.x - 1;
        _startPos.y = Random.Range(0, _tileGridSize.y);

        // On a 3-wide grid the goal row mirrors the start row. Start y 0 gives goal y 2, and start
        // y 1 gives goal y 1.
        if (_tileGridSize.x <= 3) //keep level 1 start and end pos opposite 
        {
            _goalPos.y = _tileGridSize.y - 1 - _startPos.y;
        }
        else
        {
            _goalPos.y = Random.Range(0, _tileGridSize.y); //randomize goal position
        }


        StartTile.transform.position = GetGridPos(_startPos) + _tileSizeHalf;
        GoalTile.transform.position = GetGridPos(_goalPos) + _tileSizeHalf;

        // Start and goal go into the grid before the obstacles, so RandomTilePosition(true) treats
        // their cells as occupied.
        _tileGrid[_startPos] = StartTile;
        _tileGrid[_goalPos] = GoalTile;

        int tileCount = 0;

        // Obstacle count by width: 3 gives 0, 4 and 5 give 2, 6 gives 4, 7 gives 8, 8 gives 14 and
        // 9 gives 22. On 9x9 that leaves 81 − 2 − 22 = 57 open cells.
        switch (_tileGridSize.x)  //randomize obstacle tiles depending on grid level
        {
            case 4:
            case 5:
                tileCount = 2;
                break;
            case 6:
                tileCount = 4;
                break;
            case 7:
                tileCount = 8;
                break;
            case 8:
                tileCount = 14;
                break;
            case 9:
                tileCount = 22;
                break;
            default:
                tileCount = 0;
                break;
        }
        for (int i = 0; i < tileCount; i++)
        {
            // NewTile writes the tile into _tileGrid itself.
            NewTile(RandomTilePosition(true), ObstacleTileType);
        }

        // Without a train sprite the rest is skipped, including the reachability pass.
        if (Train.Sprite == null)
        {
            return;
        }

        // initialize dynamic objects

        Train.Sprite.Scale = new Vector2(_objectScale, _objectScale) * TrainScale;

        ResetTrain();


        foreach (Sprite sprite in FreeObjects)
        {
            sprite.Size2 = sprite.OriginalSize * _objectScale;
        }

        TileMarkerQuad.Size2 = _tileSize;

        // Limits the flood fill to the cells in use.
        _floodFill.SetFillArea(Point2.Zero, _tileGridSize - Point2.One);
        EnsurePathExists();

        GoalTile.transform.GetChild(0).GetComponent<Sprite>().Size2 = GoalTile.Sprite.Size2;
        StartTile.transform.GetChild(0).GetComponent<Sprite>().Size2 = StartTile.Sprite.Size2;
    }

    /// <summary>
    /// Flood-fills backwards from the goal across open cells. If the start is reached, nothing
    /// changes. Otherwise it takes the reached cell nearest the start and walks toward the start
    /// one step at a time, removing whatever tile lies on each step, obstacles included. RemoveTile
    /// never removes start or goal.
    /// </summary>
    void EnsurePathExists()
    {
        // we use floodfill backwards
        _floodFill.Initialize(_goalPos, false);

        // iterate until a path is found or floodfill area is exhausted
        while (_floodFill.Step())
        {
            // The flood fill has reached the start, so a route exists and no tiles need removing.
            if (_floodFill.Current == _startPos)
            {
                // success!
                return;
            }
        }

        // if we are here, there is no path from the start tile to the end tile, so the
        // floodfill cannot cover the whole area. we can now find out which tiles the flood fill 
        // was able to reach, find the one closest to the start and remove tiles recursively until 
        // we can make a path to it

        if (_circleBuffer == null)
        {
            _circleBuffer = new List<Point2>(64);
            Point2.PointsInCircle(0, 10, _circleBuffer);
        }

        // start search sphere at end point
        Point2 current = _floodFill.ClosestInFillArea(_startPos, _circleBuffer);

        // The first step happens before the loop because the nearest reached cell is already open;
        // only the cells after it need clearing.
        current.SingleStepTo(_startPos);

        // remove tiles until floodfill is over or we're at end tile
        while (current != _startPos && Contains(current))
        {
            // Removes obstacles too, because blockedTiles is true.
            RemoveTile(current, true);

            if (current.SingleStepTo(_startPos))
            {
                // we reached the start
                break;
            }
        }
    }

    void DebugDraw(Point2 t, Color color, float duration)
    {
        Vector2 pos = GetGridPos(t);
        Vector2 inlay = Vector2.one * 2;

        Drawing.DebugDrawBox2(pos, pos + _tileSize, color, 0, duration);
        Drawing.DebugDrawBox2(pos + inlay, pos + _tileSize - inlay, color, 0, duration);
    }

    /// <summary>
    /// Draws a random free table entry. If none is free it falls back to GetBestIndex and draws
    /// that entry explicitly. It records the entry on the type and blocks it until NewItem or
    /// ResetItems releases it, and returns null when even the fallback yields no index.
    /// </summary>
    RailTileType RandomTileType()
    {
        int index = _itemRandomizer.GetRandomIndex();

        if (index < 0)
        {
            index = _itemRandomizer.GetBestIndex();

            if (index < 0)
            {
                Debug.Log("WTF");
                return null;
            }

            _itemRandomizer.DrawIndex(index);
        }

        RailTileType type = TileTypes[_itemTable[index]];
        type.ItemTableIndex = index;

        _itemRandomizer.SetBlocked(index, true);

        return type;
    }

    /// <summary>
    /// Rotation is applied even to a tile without a sprite. Blocked types keep their own
    /// proportions scaled by _objectScale, while open rails stretch to the cell, with width and
    /// height swapped for VerticalScale types.
    /// </summary>
    void SetType(RailTile tile, RailTileType type)
    {
        tile.transform.rotation = type.GetRotation();

        if (tile.Sprite == null)
        {
            return;
        }

        tile.SetType(type);
        if (type.Blocked)
        {
            tile.Sprite.Size2 = tile.Sprite.OriginalSize * _objectScale;
        }
        else
        {
            tile.Sprite.Size2 = type.VerticalScale ? new Vector2(_tileSize.y, _tileSize.x) : _tileSize;
        }
    }

    /// <summary>
    /// Dig types are never placed. An occupied cell is retyped in place, and an empty cell gets a
    /// new pooled tile.
    /// </summary>
    void SetTile(Point2 tile, RailTileType type)
    {
        if (type.Dig)
        {
            Debug.LogWarning("Setting digging tiles are forbiden");
            return;
        }

        if (_tileGrid[tile] != null)
        {
            SetType(_tileGrid[tile], type);
            return;
        }

        _tileGrid[tile] = NewTile(tile, type);
    }

    /// <summary>
    /// Returns false and leaves the cell untouched when it is empty, is start or goal, or holds a
    /// blocked tile while blockedTiles is false. Otherwise it despawns the tile and clears the
    /// cell.
    /// </summary>
    bool RemoveTile(Point2 tile, bool blockedTiles = false)
    {
        RailTile track = _tileGrid[tile];

        if (track == null || IsStartGoal(tile))
        {
            return false;
        }

        if (track.TileType.Blocked && !blockedTiles)
        {
            return false;
        }

        track.DeSpawn();

        _tileGrid[tile] = null;

        return true;
    }

    Point2 RandomTilePositionInternal()
    {
        return new Point2(Random.Range(0, _tileGridSize.x), Random.Range(0, _tileGridSize.y));
    }

    /// <summary>
    /// With checkOccupied it retries until it hits an empty cell, which also excludes start and
    /// goal because they are stored in the grid. Without it, it only avoids start and goal. After
    /// 10,000,000 tries it logs a warning and returns the last position.
    /// </summary>
    Point2 RandomTilePosition(bool checkOccupied = false)
    {
        Point2 pos = RandomTilePositionInternal();
        int blockingLoop = 0;
        if (checkOccupied)
        {
            while (_tileGrid[pos] != null)
            {
                pos = RandomTilePositionInternal();
                if (++blockingLoop > 10000000)
                {
                    Debug.LogWarning("unable to randomize tile position inside grid (grid full?)");
                    break;
                }
            }
            return pos;
        }
        while (pos == _startPos || pos == _goalPos)
        {
            pos = RandomTilePositionInternal();
            if (++blockingLoop > 10000000)
            {
                Debug.LogWarning("unable to randomize tile position inside grid (grid full?)");
                break;
            }
        }
        return pos;
    }

    IPooled NewBackgroundTile(Point2 pos)
    {
        // Background cells sit at the corner position, one unit further along z than the rail
        // tiles, which are centered at z 0.
        Vector3 position = GetGridPos(pos);
        position.z += 1;
        IPooled go = BackgroundTilePool.SpawnGet(position); //set position
        go.transform.parent = transform;
        Sprite sprite = go.gameObject.GetComponent<Sprite>();
        // Each background cell takes a random sprite from BackgroundTileSprites and is stretched
        // to the cell.
        sprite.SetType(BackgroundTileSprites[Random.Range(0, BackgroundTileSprites.Count)]);
        sprite.Size2 = _tileSize;
        return go;
    }

    RailTile NewTile(Point2 pos, RailTileType type)
    {
        // Spawns at the cell center, parents to this object, applies the type and registers the
        // tile in the grid.
        RailTile tile = TilePool.SpawnGet<RailTile>(GetGridPosCenter(pos));
        tile.transform.parent = transform;
        SetType(tile, type);
        _tileGrid.Set(pos, tile);
        return tile;
    }

    /// <summary>
    /// Appends target in reverse. The searches fill their buffers goal-first as the recursion
    /// returns, so reversing gives start-to-goal order.
    /// </summary>
    void ConstructBackwards(List<Point2> path, List<Point2> target)
    {
        for (int i = target.Count - 1; i >= 0; i--)
        {
            path.Add(target[i]);
        }
    }

    /// <summary>
    /// Searches from the start through each of the four exits that lie inside the grid, each into
    /// its own buffer. On success it uses the longest successful buffer with more than one cell,
    /// and later directions win ties.
    /// </summary>
    bool FindPath(List<Point2> path)
    {
        for (int i = 0; i < _paths.Length; i++)
        {
            _paths[i].Clear();
        }

        // Becomes true once any exit reaches the goal.
        bool success = false;

        _pathSuccess[0] = success = Contains(_startPos + new Point2(0, 1)) && FindPathRecursive(_startPos, StartTile, _goalPos, true, false, false, false, _paths[0]) || success;
        _pathSuccess[1] = success = Contains(_startPos + new Point2(0, -1)) && FindPathRecursive(_startPos, StartTile, _goalPos, false, true, false, false, _paths[1]) || success;
        _pathSuccess[2] = success = Contains(_startPos + new Point2(1, 0)) && FindPathRecursive(_startPos, StartTile, _goalPos, false, false, true, false, _paths[2]) || success;
        _pathSuccess[3] = success = Contains(_startPos + new Point2(-1, 0)) && FindPathRecursive(_startPos, StartTile, _goalPos, false, false, false, true, _paths[3]) || success;

        int longestIndex = -1;

        // No route was found. The longest buffer with more than one cell becomes a crash path, and
        // a single-cell dead end leaves path empty.
        if (!success)
        {
            int longestPath = 1;

            for (int i = 0; i < _paths.Length; i++)
            {
                if (_paths[i].Count >= 1 && _paths[i].Count > longestPath)
                {
                    longestPath = _paths[i].Count;
                    longestIndex = i;
                }
            }

            if (longestIndex >= 0)
            {
                ConstructBackwards(path, _paths[longestIndex]);
            }

            return false;
        }

        int shortestPath = 1;

        for (int i = 0; i < _paths.Length; i++)
        {
            if (_pathSuccess[i] && _paths[i].Count > 1 && _paths[i].Count >= shortestPath)
            {
                shortestPath = _paths[i].Count;
                longestIndex = i;
            }
        }

        ConstructBackwards(path, _paths[longestIndex]);

        return true;
    }

    /// <summary>
    /// Steps into current, moving by fromDirection. It fails on an empty cell or a tile that cannot
    /// be entered from that side, and succeeds at the goal. The start cell and blocked tiles end
    /// the branch.
    /// </summary>
    bool FindPathRecursive(Point2 current, Point2 fromDirection, Point2 goal, List<Point2> path)
    {
        RailTile t = _tileGrid[current];

        if (t == null || !t.TileType.HasInConnection(fromDirection))
        {
            return false;
        }
        
        if (current == goal)
        {
            return true;
        }

        // Checked after the goal test, so the goal counts even if its type is blocked. Refusing
        // the start keeps a search from running back through it.
        if (t.TileType.Blocked || current == _startPos)
        {
            return false;
        }

        // determine allowed directions
        bool n = false, s = false, e = false, w = false;

        // A turn tile entered vertically (x == 0) may leave east or west, and one entered
        // horizontally may leave north or south.
        if (t.TileType.Turn)
        {
            // incoming is x
            if (fromDirection.x == 0)
            {
                e = w = true;
            }
            else if (fromDirection.y == 0)
            {
                n = s = true;
            }
        }
        else
        {
            // A straight tile keeps the entry direction. For example, entering with (1,0) allows
            // only east.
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

        // On failure the cell is still recorded, so failed buffers hold the dead-end cells that
        // could be entered. This is what gives a crash path its length.
        path.Add(current);
        return false;
    }

    /// <summary>
    /// Tries north, south, east, then west, and only where the tile connects that way and the
    /// neighbor is inside the grid. The first success appends that neighbor, building the buffer
    /// from the goal back toward the start.
    /// </summary>
    bool FindPathRecursive(Point2 current, RailTile t, Point2 goal, bool n, bool s, bool e, bool w, List<Point2> path)
    {
        if (n && t.TileType.ConnectTop)
        {
            Point2 nextPosition = new Point2(0, 1);
            Point2 newP = current + nextPosition;

            if (Contains(newP) && FindPathRecursive(newP, nextPosition, goal, path))
            {
                //found goal
                path.Add(newP);
                return true;
            }
        }
        if (s && t.TileType.ConnectBottom)
        {
            Point2 nextPosition = new Point2(0, -1);
            Point2 newP = current + nextPosition;

            if (Contains(newP) && FindPathRecursive(newP, nextPosition, goal, path))
            {
                path.Add(newP);
                return true;
            }
        }
        if (e && t.TileType.ConnectRight)
        {
            Point2 nextPosition = new Point2(1, 0);
            Point2 newP = current + nextPosition;

            if (Contains(newP) && FindPathRecursive(newP, nextPosition, goal, path))
            {
                path.Add(newP);
                return true;
            }
        }
        if (w && t.TileType.ConnectLeft)
        {
            Point2 nextPosition = new Point2(-1, 0);
            Point2 newP = current + nextPosition;

            if (Contains(newP) && FindPathRecursive(newP, nextPosition, goal, path))
            {
                path.Add(newP);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Grows with the width: 3 gives 0.75 and 9 gives 2.25. Larger grids have smaller cells.
    /// </summary>
    float GridSpeedScale
    {
        get
        {
            return _tileGridSize.x * 0.25f;
        }
    }

    /// <summary>
    /// In the editor, N rebuilds the grid, Space advances a level, E runs the reachability pass and
    /// R refills the items.
    /// </summary>
    void Update()
    {
        // debug keys that should not be built in the release version

        if (Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.N))
            {
                NewGrid();
            }

            if (Input.GetKeyDown(KeyCode.Space))
            {
                NextLevel();
            }

            if (Input.GetKeyDown(KeyCode.E))
            {
                EnsurePathExists();
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                ResetItems();
            }
        }

        switch (_state)
        {
            case State.Building:
                // On release the drop is resolved at the sprite's position. The break skips the
                // follow code below for this frame.
                if (_dragPointer != null && _dragPointer.IsReleased)
                {
                    _dragPointer = null;

                    if (_draggingItem >= 0)
                    {
                        Sprite s = RailItems[_draggingItem];
                        Point2 pos = TileFromWorld(s.Position2);

                        if (Contains(pos))
                        {
                            bool failed = true;
                            RailTileType type = _railItemTypes[_draggingItem];
                            bool isEmpty = IsFree(pos);

                            // A dig item needs an occupied cell that is not start or goal, and
                            // removes obstacles too. Any other item needs an empty cell. Either
                            // success replaces the slot with a new draw.
                            if (type.Dig)
                            {
                                if (!isEmpty && !IsStartGoal(pos))
                                {
                                    RemoveTile(pos, true);
                                    NewItem(_draggingItem);
                                    failed = false;
                                }
                            }
                            else if (isEmpty)
                            {
                                SetTile(pos, type);
                                NewItem(_draggingItem);
                                failed = false;
                            }

                            if (failed)
                            {
                                BuildFailSound.Play();
                            }
                            else
                            {
                                BuildSound.Play();
                            }
                        }

                        // reset position
                        s.Position3 = _dragItemOrigin;
                    }

                    // Hides the marker and ends the drag whether or not a drop happened.
                    TileMarker.SetActive(false);
                    _draggingItem = -1;
                    break;
                }

                if (_dragPointer != null)
                {
                    // While dragging, the item follows the pointer, and the marker moves to the
                    // cell beneath it.
                    Vector3 pos = Camera.main.ScreenToWorldPoint(_dragPointer.ScreenPosition);

                    if (_draggingItem >= 0)
                    {
                        RailItems[_draggingItem].Position2 = pos;

                        Point2 p = TileFromWorld(pos);
                        if (Contains(p))
                        {
                            TileMarker.transform.position = GetGridPosCenter(p);
                            if (!TileMarker.Active) TileMarker.SetActive(true);

                            RailTileType type = _railItemTypes[_draggingItem];
                            // The marker shows the open colors when a dig item is over an occupied
                            // cell or any other item is over an empty one, and never on start or
                            // goal. OpenColors and ClosedColors each need at least two entries.
                            if (type.Dig != IsFree(p) && !IsStartGoal(p))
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
            case State.RunningTrain:

                // Each time RunTrain reports true, the next path entry becomes the target. Its
                // direction is the difference between the consecutive cells, for example (3,1) −
                // (2,1) = (1,0).
                if (RunTrain())
                {
                    _reachedTileCenter = false;

                    if (++_pathStepIndex >= _movingPath.Count)
                    {
                        _state = State.CountScore;
                        // After the last cell, scoring starts a sweep that begins at (0,0) on its
                        // first step.
                        _counterPoint = new Point2(-1, 0);
                    }
                    else
                    {
                        Point2 newDirection = _movingPath[_pathStepIndex] - _movingPath[_pathStepIndex - 1];
                        Train.UpdateDirection(newDirection);
                    }
                }

                break;
            case State.CrashingTrain:
                // A crash run follows the dead-end path the same way, then returns to Building
                // with the train reset.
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
                        Point2 newDirection = _movingPath[_pathStepIndex] - _movingPath[_pathStepIndex - 1];
                        Train.UpdateDirection(newDirection);
                    }
                }



                break;
            case State.Goal:
                break;
            case State.Removing:
                _stateTimer += RTime.Delta;

                // One removal step every 0.1 s. Subtracting the interval, rather than zeroing the
                // timer, carries leftover time into the next step.
                if (_stateTimer >= 0.1f)
                {
                    _stateTimer -= 0.1f;
                    StepRemover();
                }
                break;
            case State.CountScore:
                _stateTimer += RTime.Delta;
                // One penalty step every 0.3 s.
                if (_stateTimer >= 0.3f)
                {
                    _stateTimer -= 0.3f;
                    StepCounter();
                }
                break;
        }
    }

    bool IsStartGoal(Point2 t)
    {
        return t == _startPos || t == _goalPos;
    }

    /// <summary>
    /// Enters Goal and waits 1.5 s. If the level panel is hidden, it adds the run to the total and
    /// shows a result. From level 11 on it gives gold, opens the panel and clears the board; at
    /// levels 3 and 7 it shows a trophy only when the stored record equals the level; otherwise it
    /// shows the level number (_level + 1) and the score.
    /// </summary>
    IEnumerator ReachedGoal()
    {
        Trianobj.renderer.enabled = true;
        TrianDrop.SetActive(false);
        _state = State.Goal;

        yield return new WaitForSeconds(1.5f);
        if (!GameScript.gameObject.activeSelf)
        {
            _totalScore += _score;

            if (_level >= 11)
            {

                if (PlayerPrefs.GetInt("FireLevelCleared") == 11)
                {
                    StageTrophy.Instance.Show(this, 2);
                }
                PrizeScreen.RewardGold();
                GameScript.gameObject.SetActive(true); //open level pannel
                GameTranform.SetActive(false);
                BackgroundTilePool.PoolHandle.DeSpawnAll();
                TilePool.PoolHandle.DeSpawnAll();
                _tileGrid.Fill(null);
                _state = State.Building;
            }
            else if (_level == 3 && PlayerPrefs.GetInt("FireLevelCleared") == 3)
            {
                StageTrophy.Instance.Show(this, 0);
                PrizeScreen.RewardBronze();
            }
            else if (_level == 7 && PlayerPrefs.GetInt("FireLevelCleared") == 7)
            {
                StageTrophy.Instance.Show(this, 1);
                PrizeScreen.RewardSilver();
            }
            else
            {
                StageSequence.Instance.Show(this, LanguageDatabase.GetText("Level") + " " + (_level + 1) + "\n" +
                    LanguageDatabase.GetText("Score") + " " + _score);
            }
            // Disabling the component stops Update until something re-enables it.
            enabled = false;
            TrainRunningSound.Stop();
            GoalSound.Play();
        }
        else
        {
            // The panel is already open, so only the goal particles are turned back on.
            GoalTile.transform.GetChild(0).GetChild(0).particleEmitter.emit = true;
        }
    }

    /// <summary>
    /// Builds the run path and starts the matching run. If no route is found and the dead-end path
    /// is empty, the state is left unchanged. Every cell's score is reset to 0 so visit counting
    /// starts fresh.
    /// </summary>
    void Go()
    {
        TrianDrop.renderer.enabled = true;
        TrianDrop.SetActive(true);
        GoSound.Play();
        _movingPath.Clear();
        _pathStepIndex = 0;

        if (FindPath(_movingPath))
        {
            _state = State.RunningTrain;
        }
        else
        {
            TrianDrop.renderer.enabled = false;
            TrianDrop.SetActive(false);
            // crash
            if (_movingPath.Count >= 1)
            {
                TrianDrop.renderer.enabled = true;
                TrianDrop.SetActive(true);
                _state = State.CrashingTrain;
            }
        }

        _scoreGrid.Fill(0);
    }

    /// <summary>
    /// Keeps the running sound playing, ramps its volume toward 1, and scores the current step once
    /// the train is close to its target. It then moves the train by the frame's smoothed time.
    /// </summary>
    bool RunTrain()
    {
        if (!TrainRunningSound.isPlaying)
        {
            TrainRunningSound.Play();
        }
        TrainRunningSound.volume = Mathr.SeekLinear(TrainRunningSound.volume, 1, RTime.Delta);

        Vector2 target = Vector2.zero;

        Point2 train = TileFromWorld(Train.Position2);
        RailTile railTile = _tileGrid.GetSafe(train);

        // On a turn tile with more steps left, the target is the edge of the current step's cell
        // that faces the next cell. With cells of 175, going from (2,1) to (3,1) aims 87.5 units
        // right of the center of (2,1).
        if (railTile != null && railTile.TileType != null && railTile.TileType.Turn && _pathStepIndex < _movingPath.Count - 1)
        {
            Point2 prev = _movingPath[_pathStepIndex];
            target = GetGridPosCenter(prev);
            Point2 next = _movingPath[_pathStepIndex + 1];
            Point2 direction = next - prev;

            if (direction.x > 0)
            {
                target.x += _tileSizeHalf.x;
            }
            else if (direction.x < 0)
            {
                target.x -= _tileSizeHalf.x;
            }

            if (direction.y > 0)
            {
                target.y += _tileSizeHalf.y;
            }
            else if (direction.y < 0)
            {
                target.y -= _tileSizeHalf.y;
            }
        }
        else
        {
            target = GetGridPosCenter(_movingPath[_pathStepIndex]);
        }

        if (!_reachedTileCenter)
        {
            // Compares the squared distance with the unsquared tile width. With cells of 175 the
            // step scores once the train is within about 13.2 units of the target.
            if ((Train.Position2 - target).SqrMagnitude() < _tileSize.x)
            {
                BGP5.SetActive(false);
                BGP1.SetActive(false);
                _reachedTileCenter = true;

                // Keyed by the cell the train is in, not the path entry. A cell already scored in
                // this run, such as a crossing passed twice, gives 5; otherwise it gives 1.
                int reachedCount = _scoreGrid[train];

                int pointGain = reachedCount > 0 ? 5 : 1;

                _score += pointGain;
                _scoreGrid[train] = pointGain;

                if (pointGain > 1)
                {
                    SuperScoreSound.Play();

                    Vector3 p = Train.Position3; p.z = -160;
                    SuperScoreEffect.Spawn(p);
                    Plus5.Spawn(p);

                    BGP5.SetActive(true);
                    BGP5.transform.position = new Vector3(GetGridPos(_movingPath[_pathStepIndex]).x + _tileSizeHalf.x, GetGridPos(_movingPath[_pathStepIndex]).y + _tileSizeHalf.y, -40);
                    // Integer division: on a 4x4 grid this gives 64 by 65.
                    BGP5.transform.localScale = new Vector3(256 / _tileGridSize.x, 260 / _tileGridSize.y, 1);
                    BGP5.SetActive(true);
                }
                else
                {
                    Vector3 p = Train.Position3; p.z = -160;
                    Plus1.Spawn(p);
                    ScoreSound.Play();

                    BGP1.SetActive(true);
                    BGP1.transform.position = new Vector3(GetGridPos(_movingPath[_pathStepIndex]).x + _tileSizeHalf.x, GetGridPos(_movingPath[_pathStepIndex]).y + _tileSizeHalf.y, -40);
                    BGP1.transform.localScale = new Vector3(256 / _tileGridSize.x, 260 / _tileGridSize.y, 1);
                }

                UpdateScore();
            }
        }

        // The last-step flag is true once _pathStepIndex reaches the final entry.
        return Train.RunTrain(target, RTime.SmoothDelta, _pathStepIndex >= _movingPath.Count - 1, GridSpeedScale);
    }

    /// <summary>
    /// Advances row by row and removes the first removable tile, recursing past cells that hold
    /// nothing removable, so one tick clears at most one tile. After the last cell it rests,
    /// refills the items and rebuilds the grid.
    /// </summary>
    void StepRemover()
    {
        if (++_removerPoint.x >= _tileGridSize.x)
        {
            _removerPoint.x = 0;

            if (++_removerPoint.y >= _tileGridSize.y)
            {
                _state = State.Rest;
                ResetItems();
                NewGrid();
                return;
            }
        }

        if (!RemoveTile(_removerPoint))
        {
            StepRemover();
        }
    }

    /// <summary>
    /// Same sweep as StepRemover, applying CountMinus instead. After the last cell it stops the
    /// goal particles and starts ReachedGoal.
    /// </summary>
    void StepCounter()
    {
        if (++_counterPoint.x >= _tileGridSize.x)
        {
            _counterPoint.x = 0;

            if (++_counterPoint.y >= _tileGridSize.y)
            {
                GoalTile.transform.GetChild(0).GetChild(0).particleEmitter.emit = false;
                StartCoroutine("ReachedGoal");
                return;
            }
        }

        if (!CountMinus(_counterPoint))
        {
            StepCounter();
        }
    }

    /// <summary>
    /// Costs one point for each placed rail that is not on the train's path and is not start, goal
    /// or an obstacle. A score of 12 with three unused rails ends at 9. The markers from the
    /// previous step are hidden on every call.
    /// </summary>
    bool CountMinus(Point2 t)
    {
        TrianDrop.SetActive(false);
        BGP1.SetActive(false);
        BGP5.SetActive(false);
        RailTile railTile = _tileGrid[t];

        if (railTile == null || IsStartGoal(t) || _tileGrid[t].TileType.Blocked || ContainsInList(_movingPath, t))
        {
            return false;
        }

        Minus1.Spawn(GetGridPosCenter(t));
        BGM1.transform.position = new Vector3(GetGridPosCenter(t).x, GetGridPosCenter(t).y, -40);
        BGM1.transform.localScale = new Vector3(256 / _tileGridSize.x, 260 / _tileGridSize.y, 1);
        BGM1.SetActive(true);
        _score -= 1;

        MinusSound.Play();

        UpdateScore();
        return true;
    }

    public bool ContainsInList(List<Point2> list, Point2 p)
    {
        foreach (Point2 cp in list)
        {
            if (cp == p)
            {
                return true;
            }
        }
        return false;
    }

    //================ INPUT ================

    public override bool AssignPointer(InputPointer pointer)
    {
        // Pointers are refused while the train runs or another drag is held. Only Building lets a
        // pointer pick an item.
        if (_state == State.RunningTrain || _dragPointer != null)
        {
            return false;
        }

        Vector3 pick = Camera.main.ScreenToWorldPoint(pointer.ScreenPosition);

        switch (_state)
        {
            case State.Building:
                for (int i = 0; i < RailItems.Count; i++)
                {
                    Sprite sprite = RailItems[i];

                    // The first item whose 2D bounds contain the pick starts the drag. Its
                    // original position is saved, and the sprite is moved one unit lower in z
                    // while dragged.
                    if (sprite.Bounds3.Bounds2().Contains((Vector2)pick))
                    {
                        _dragPointer = pointer;
                        _draggingItem = i;
                        _dragItemOrigin = sprite.Position3;
                        Vector3 p = _dragItemOrigin;
                        p.z -= 1;
                        sprite.Position3 = p;
                        return true;
                    }
                }
                break;
        }

        return false;
    }

    public void OnClick(IGuiClickable sender, WorldPointer pointer)
    {
        switch (sender.Name)
        {
            case "go":
                // Go is ignored while the train moves or the score is being counted.
                if (_state != State.RunningTrain && _state != State.CrashingTrain && _state != State.CountScore)
                {
                    Go();
                }
                break;
            case "reset":
                {
                    // In Building, reset starts the tile-removal sweep. In any other state it
                    // returns to Building and resets the train, which also cuts short a run or a
                    // crash run.
                    if (_state == State.Building)
                    {
                        _removerPoint = new Point2(-1, 0);
                        _state = State.Removing;
                    }
                    else
                    {
                        _state = State.Building;
                        ResetTrain();
                    }
                }
                break;
        }
    }

    public void OnSubmit(TextInput sender) { }

    public void OnSnap(ScrollList sender) { }

    /// <summary>
    /// Treats empty cells and non-blocked tiles as open, so the flood fill in EnsurePathExists
    /// passes through rails whatever their connections.
    /// </summary>
    public class RailTileOpenFill : IEvaluator<RailTile>
    {
        public bool Evaluate(RailTile value)
        {
            return value == null || !value.TileType.Blocked;
        }
    }
}
