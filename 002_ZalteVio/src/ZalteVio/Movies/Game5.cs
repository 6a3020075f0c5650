/*
 * Runs a side-scrolling car minigame in which tapping makes the car jump over obstacles while it
 * collects star pickups. Each frame, Update advances the shared scrolling base and then a state
 * machine: Intro counts down, Running spawns and scrolls obstacles and pickups, RunGoal scrolls
 * the goal in, NextLevel drives the car off to the stage screen, and Restart slows to a stop and
 * shows the end screen. ScrollObjects does all collision checks against the car's collider bounds
 * and changes points, hits and state. A super-power timer doubles speed, lets the pointer steer
 * the car vertically and keeps hits from costing lives until it has counted down to -1.
 */
using System.Collections;
using System.Collections.Generic;
using Rapid;
using Rapid.Sprites;
using Sprite = Rapid.Sprites.Sprite;
using Rapid.Unity;
using UnityEngine;
using Mathr = Rapid.Mathr;

namespace ZalteVio.Movies
{
    public class Game5 : MiniGame
    {
        /// <summary>
        /// Seconds between opacity toggles of the car while it is slowed by a hit.
        /// </summary>
        const float BlinkInterval = 0.1f;

        public GameScrollingBase SharedBase;
        public Vector3 ObstacleSpawnPosition;

        public PooledObject StarPrefab, TripleStarPrefab, SuperStarPrefab, ExtraLifePrefab;
        /// <summary>
        /// Built in InitializeGame from the prefab names; SpawnPickup chooses one of them by pickup
        /// count.
        /// </summary>
        PoolReference _starRef, _tripleStarRef, _superStarRef, _extraLifeRef;
        public Vector3 StarSpawnPosition;

        public Transform CarTransform, CarOffsetTransform;
        /// <summary>
        /// Local position of the animated offset child, captured in Awake; SuperPower restores it
        /// after moving the parent.
        /// </summary>
        Vector3 _offset;
        public BoxCollider CarCollider;
        public float PoliceCarRadius;
        public Animation CarAnim;
        /// <summary>
        /// _jumpState is the clip Jump last started; Jump and SuperPower read and set its time.
        /// </summary>
        AnimationState _jumpState, _jump1, _jump2;

        public List<Game5Wheel> Wheels;
        public ParticleType StarParticles;
        public Transform Goal;
        public Vector3 GoalStart;

        public PoolReference Plus1, Minus1;

        public float StartingSpeed = 360f, SpeedIncrease = 80f, StarSpawnFreq = 1.5f, SpawnRateIncrease = 0.1f;
        public int Life = 5, PointsPerLevel = 10;
        public List<GameObject> Lives;
        public TextMesh StarsText;

        public List<PooledObject> ObstacleTypes;
        readonly List<PoolReference> _obstacleRefs = new List<PoolReference>();
        /// <summary>
        /// Index of the last obstacle type used; SpawnObstacle cycles it round-robin over
        /// _obstacleRefs.
        /// </summary>
        int _obstacleIndex;

        readonly List<Game5Obstacle> _obstacles = new List<Game5Obstacle>();
        readonly List<Game5Pickup> _stars = new List<Game5Pickup>();

        Game5State _state = Game5State.Running;
        /// <summary>
        /// Scales how fast _spawnTimer fills; ResetGame sets it back to StarSpawnFreq.
        /// </summary>
        public float _spawnFreq = 1.5f;
        float _spawnTimer, _stateTimer;
        /// <summary>
        /// Hits taken this run; the number of visible life icons is Life minus this.
        /// </summary>
        int _hits;
        /// <summary>
        /// _hitTimer counts down the 1 s of half speed and blinking after a hit.
        /// </summary>
        float _hitTimer, _blinkTimer = BlinkInterval;
        bool _blinked;
        /// <summary>
        /// _points counts toward PointsPerLevel and NextLevel zeroes it; _totalPoints carries
        /// across levels and is what the text and end screen show.
        /// </summary>
        int _points, _totalPoints;
        Vector3 _carStart = Vector3.zero;
        List<Sprite> _carSprites;
        int _spawnObstacleCounter, _pickupCounter;

        public float JumpSpeed = .4f, JumpSpeedScale = .01f;
        public float SuperPowerTime = 5f;
        /// <summary>
        /// Above 0 the super power is active; StopSuperPower sets it to 0, and Update then lowers
        /// it to -1 over one second, and damage applies only at -1 or below. It starts at 0, so the
        /// first second also takes no damage.
        /// </summary>
        float _superPowerTimer;
        public ParticleEmitter SuperEmitter;
        public float GlideOffsetY;

        public AudioSource EngineSource;
        public AudioReference JumpSound, FlyingSound, BounceObstacleSound, StarSound, SuperStarSound;

        public bool IsGameInitialized { get; set; }

        public enum Game5State
        {
            Intro,
            Running,
            RunGoal,
            NextLevel,
            Restart
        }

        protected override void Awake()
        {
            base.Awake();

            // In the editor, within the first second since startup, this component calls LoadGame
            // itself.
            if (Application.isEditor && RTime.RealTimeSinceStartup < 1d)
                LoadGame();

            // Read before any super power, so SuperPower has the rest offset to put the child back
            // to.
            _offset = CarOffsetTransform.localPosition;
        }

        void OnEnable()
        {}

        public override void InitializeGame()
        {
            // Guard so that a second call does not add duplicate entries to _obstacleRefs or set
            // the pools up again.
            if (IsGameInitialized)
                return;

            _starRef = new PoolReference(StarPrefab.Name);
            _starRef.Initialize();

            _tripleStarRef = new PoolReference(TripleStarPrefab.Name);
            _tripleStarRef.Initialize();

            _superStarRef = new PoolReference(SuperStarPrefab.Name);
            _superStarRef.Initialize();

            _extraLifeRef = new PoolReference(ExtraLifePrefab.Name);
            _extraLifeRef.Initialize();

            StarParticles.Initialize();

            foreach (var type in ObstacleTypes)
            {
                var reference = new PoolReference { Id = type.Name };
                reference.Initialize();
                _obstacleRefs.Add(reference);
            }

            Plus1.Initialize();
            Minus1.Initialize();

            _carStart = CarTransform.position;
            // Every sprite under the car is cached so the hit blink can set their opacity
            // together.
            _carSprites = new List<Sprite>(CarTransform.gameObject.GetComponentsRecursive<Sprite>());

            _jump1 = CarAnim["jump"];
            _jump2 = CarAnim["jump2"];
            // Jump reads _jumpState on the first tap, so it has to point at a clip before that.
            _jumpState = _jump1;

            JumpSound.Initialize();
            BounceObstacleSound.Initialize();
            StarSound.Initialize();
            SuperStarSound.Initialize();

            IsGameInitialized = true;
        }

        public override void LoadGame()
        {
            base.LoadGame();

            SharedBase.SkyInset = Point2.Zero;
            SharedBase.LoadGame();

            // Loaded here and released in QuitGame; looped so it plays as a continuous engine
            // sound.
            EngineSource.clip = Resources.Load("audio/motor_loop") as AudioClip;
            EngineSource.loop = true;

            if (!ResourceDatabase.Current.LoadSpriteAtlas("Game5_2"))
                Debug.LogError("Couldn't find sheet Game5_2");
        }

        public override void QuitGame()
        {
            base.QuitGame();

            // Pooled objects are despawned before the shared base shuts down.
            ClearGame();
            SharedBase.QuitGame();
            EngineSource.Stop();
            // The source is stopped first, and its clip is cleared after the asset is unloaded.
            Resources.UnloadAsset(EngineSource.clip);
            EngineSource.clip = null;

            ResourceDatabase.Current.UnloadSpriteAtlas("Game5_2");
        }

        public override void ResetGame()
        {
            SharedBase.ResetGame();
            ClearGame();

            _hits = _points = _totalPoints = 0;
            StarsText.text = "0";
            // One second of Intro before spawning starts.
            _stateTimer = 1f;
            _state = Game5State.Intro;
            // SetSpeed also sets the jump clip speed and the wheel spin to match StartingSpeed.
            SetSpeed(StartingSpeed);
            _spawnFreq = StarSpawnFreq;
            CarTransform.position = _carStart;
            Goal.localPosition = GoalStart;
            // With _hits at 0 this turns on Life icons, capped at the number of icons.
            UpdateHits();

            MovieApp.Instance.FadeOut();
        }

        /// <summary>
        /// Despawns and forgets every tracked obstacle and pickup; the counters and the state are
        /// left as they are.
        /// </summary>
        public override void ClearGame()
        {
            SharedBase.ClearObjects();

            foreach (var obstacle in _obstacles)
                obstacle.DeSpawn();

            _obstacles.Clear();

            foreach (var star in _stars)
                star.DeSpawn();

            _stars.Clear();

            SuperEmitter.ClearParticles();
        }

        #region Game Manager Callbacks

        public override void Continue()
        {
            enabled = true;
        }

        public override void OnFadeIn()
        {
            base.OnFadeIn();
            enabled = true;
        }

        public override void SetActive(bool active)
        {
            base.SetActive(active);
            SharedBase.SetActive(active);

            if (active)
                EngineSource.Play();
        }

        #endregion

        void Update()
        {
            if (Application.isEditor)
            {
                // cheats
                if (UnityEngine.Input.GetKeyDown(KeyCode.W))
                    RunToGoal();

                if (UnityEngine.Input.GetKeyDown(KeyCode.Q))
                    Die();

                if (UnityEngine.Input.GetKeyDown(KeyCode.S))
                    SuperPower();

                if (UnityEngine.Input.GetKeyDown(KeyCode.N))
                {
                    EndScreen.Instance.Show(_totalPoints, this);
                    SharedBase.ResetLevels();
                    enabled = false;
                    return;
                }
            }

            // rd drives the timers and spawning; sd drives scrolling and smooth movement.
            var rd = RTime.Delta;
            var sd = RTime.SmoothDelta;

            var hit = _hitTimer > 0f;

            if (hit)
            {
                _hitTimer -= rd;

                // When the hit time runs out, the blink state resets and every car sprite goes
                // back to full opacity.
                if (_hitTimer <= 0f)
                {
                    hit = false;
                    _hitTimer = 0f;
                    _blinkTimer = BlinkInterval;
                    _blinked = false;

                    // reset the cars to full opacity
                    foreach (var sprite in _carSprites)
                        sprite.Opacity = 255;
                }

                else
                {
                    _blinkTimer += rd;

                    // Both branches use the same interval, so over a 1 s hit the car switches
                    // between opacity 255 and 100 about ten times.
                    if (_blinkTimer > (_blinked ? BlinkInterval : BlinkInterval))
                    {
                        // Subtracting the interval, rather than zeroing the timer, carries the
                        // leftover time into the next toggle.
                        _blinkTimer -= BlinkInterval;
                        _blinked = !_blinked;

                        // toggle the alpha of the cars
                        foreach (var sprite in _carSprites)
                            sprite.Opacity = (byte)(_blinked ? 255 : 100);
                    }
                }
            }

            // Half speed while hit; for example, 440 scrolls as 220.
            var m_speed = (hit ? SharedBase.CurrentSpeed * 0.5f : SharedBase.CurrentSpeed);

            // super power is enabled
            if (_superPowerTimer > 0f)
            {
                // While super power is active the spawn timer gets 3.5 × delta extra, on top of
                // what AdvanceSpawners adds, so objects spawn much faster.
                _spawnTimer += RTime.Delta * 3.5f;
                _superPowerTimer -= RTime.Delta;

                // falling back down
                if (_superPowerTimer <= 1f)
                {
                    m_speed *= 1f + _superPowerTimer;

                    // fall back down manually
                    var pos = CarTransform.position;
                    pos.y = Mathr.SeekLinear(pos.y, _carStart.y, RTime.SmoothDelta * 1400f * (1f - _superPowerTimer));
                    CarTransform.position = pos;
                }

                // else, ok
                else
                {
                    // Full super power doubles the scroll speed.
                    m_speed *= 2f;

                    // Only the first pointer that is not released steers the car; the loop stops
                    // at it.
                    if (Rapid.Input.InputManager.Current.PointersActiveCount > 0)
                    {
                        for (int i = 0; i < Rapid.Input.InputManager.Current.Pointers.Count; i++)
                        {
                            var pointer = Rapid.Input.InputManager.Current.Pointers[i];

                            if (pointer.IsReleased)
                                continue;

                            // get the point on screen
                            var p = Camera.main.ScreenToWorldPoint(pointer.ScreenPosition);

                            // move the car up and down to meet the pointer
                            var pos = CarTransform.position;
                            pos.y = Mathr.TendTo(pos.y, p.y + GlideOffsetY, RTime.SmoothDelta * 10f);
                            CarTransform.position = pos;

                            break;
                        }
                    }
                }

                // Setting the timer to exactly 0 starts the one-second count down to -1 in the
                // branch below.
                if (_superPowerTimer <= 0f)
                    StopSuperPower();
            }

            else if (_superPowerTimer > -1f)
                _superPowerTimer -= RTime.Delta;

            // Pitch follows speed: 360 gives 0.36 and 720 gives 0.72.
            EngineSource.pitch = m_speed * 0.001f;

            // The world scrolls only in these three states; in NextLevel and Restart the car
            // itself moves instead.
            if (_state == Game5State.Intro || _state == Game5State.Running || _state == Game5State.RunGoal)
            {
                // rotate the wheels
                if (SharedBase.AdvanceX(m_speed, sd))
                {
                    foreach (var wheel in Wheels)
                        wheel.Speed = m_speed;
                }
            }

            switch (_state)
            {
                case Game5State.Intro:
                    // Counts down the intro delay (1 s after ResetGame) before spawning starts.
                    _stateTimer -= sd;

                    if (_stateTimer <= 0f)
                        _state = Game5State.Running;

                    break;

                case Game5State.Running:
                    // Fades the engine up to full volume at 0.8 per second while racing.
                    EngineSource.volume = Mathr.SeekLinear(EngineSource.volume, 1f, RTime.SmoothDelta * .8f);
                    AdvanceSpawners(rd);
                    ScrollObjects(SharedBase.ScrollAmount);
                    break;

                case Game5State.RunGoal:
                    // The goal moves left with the world; nothing new spawns, but objects already
                    // on screen still scroll and collide.
                    var goalPos = Goal.position;
                    goalPos.x -= SharedBase.ScrollAmount;
                    Goal.position = goalPos;

                    ScrollObjects(SharedBase.ScrollAmount);

                    if (goalPos.x < 0f)
                        Win();

                    break;

                case Game5State.NextLevel:
                    // The car drives right by the scroll amount until it passes the spawn x, then
                    // hands over to the stage screen for the next level index and disables this
                    // component.
                    var pos1 = CarTransform.position;
                    pos1.x += SharedBase.ScrollAmount;
                    CarTransform.position = pos1;

                    EngineSource.volume = Mathr.SeekLinear(EngineSource.volume, 0f, RTime.SmoothDelta * .5f);
                    
                    if (pos1.x > SharedBase.SpawnPosition.x)
                    {
                        StageSequence.Instance.Show(this, SharedBase.LevelIndex + 1);
                        enabled = false;
                    }
                    
                    break;

                case Game5State.Restart:
                    // The car rolls off at the current speed while SeekSpeed slows the base by 500
                    // units per second²; when SeekSpeed returns true, the end screen shows the
                    // total.
                    var pos = CarTransform.position;
                    pos.x += SharedBase.CurrentSpeed * sd;

                    // set the wheel speeds
                    foreach (var wheel in Wheels)
                        wheel.Speed = SharedBase.CurrentSpeed;

                    // run the car off
                    CarTransform.position = pos;

                    if (SharedBase.SeekSpeed(0f, 500f * sd))
                    {
                        EndScreen.Instance.Show(_totalPoints, this);
                        enabled = false;
                        // Sets the state back to Running, so the same Restart branch does not run
                        // again once the component is enabled.
                        _state = Game5State.Running;
                    }
                    
                    break;
            }
        }

        /// <summary>
        /// The timer fills by freq × rd × speed × 0.0015. At 360 speed and freq 1.5 that is 0.81
        /// per second, so the first spawn comes after about 1.2 s.
        /// </summary>
        public void AdvanceSpawners(float rd)
        {
            SharedBase.AdvanceSpawners(rd);

            _spawnTimer += _spawnFreq * rd * (SharedBase.CurrentSpeed * 0.0015f);

            if (_spawnTimer >= 1f)
            {
                // Pulls the timer back by a random 2 to 3.7, so at the same speed the next spawn
                // comes about 2.5 to 4.6 s later.
                _spawnTimer -= UnityEngine.Random.Range(2f, 3.7f);

                // An obstacle is guaranteed once the counter passes 2; resetting it to a random
                // 0..2 leaves 0 to 2 pickup-only spawns before the next obstacle.
                if (++_spawnObstacleCounter > 2)
                {
                    _obstacles.Add(SpawnObstacle(ObstacleSpawnPosition) as Game5Obstacle);
                    _spawnObstacleCounter = UnityEngine.Random.Range(0, 3);

                    // Range(0, 5) returns 0 to 4, so this extra spawn has a one-in-five chance.
                    if (UnityEngine.Random.Range(0, 5) == 2)
                        SpawnPickup();
                }
                else
                {
                    SpawnPickup();

                    if (UnityEngine.Random.Range(0, 5) == 2)
                        _obstacles.Add(SpawnObstacle(ObstacleSpawnPosition) as Game5Obstacle);
                }
            }
        }

        void SpawnPickup()
        {
            var pos = StarSpawnPosition;

            // adjust star height level when we have the super power (so the car can get it)
            if (_superPowerTimer > 0f)
                pos.y -= UnityEngine.Random.Range(0f, 400f);

            _pickupCounter++;

            // The checks run in order, so count 37 gives a life, 14 or 28 a super star, 5 a
            // triple, and 70 a super star rather than a triple.
            if (_pickupCounter % 37 == 0)
                _stars.Add(_extraLifeRef.SpawnGet<Game5Pickup>(pos));

            else if (_pickupCounter % 14 == 0)
                _stars.Add(_superStarRef.SpawnGet<Game5Pickup>(pos));

            else if (_pickupCounter % 5 == 0)
                _stars.Add(_tripleStarRef.SpawnGet<Game5Pickup>(pos));

            else
                _stars.Add(_starRef.SpawnGet<Game5Pickup>(pos));
        }

        /// <summary>
        /// Moves every obstacle and pickup left by xamount, despawns those past -SpawnPosition.x,
        /// and applies the effects of collisions.
        /// </summary>
        void ScrollObjects(float xamount, bool collide = true)
        {
            SharedBase.ScrollObjects(xamount);
            var sqrdist = PoliceCarRadius * PoliceCarRadius;

            // obstacles
            for (int i = 0; i < _obstacles.Count; i++)
            {
                var star = _obstacles[i];
                var pos = star.transform.localPosition;

                pos.x -= xamount;
                star.transform.localPosition = pos;

                if (pos.x < -SharedBase.SpawnPosition.x)
                {
                    star.DeSpawn();
                    // RemoveAt(i--) keeps the loop on the element that moves into slot i.
                    _obstacles.RemoveAt(i--);
                }

                else if (collide && pos.x > CarTransform.position.x)
                {
                    // The distance from the obstacle centre to the nearest point of the car's
                    // bounds is tested against that obstacle's own squared radius.
                    var cp = CarCollider.ClosestPointOnBounds(pos);
                    var cv = cp - pos;

                    if (cv.sqrMagnitude < star.RadiusSquared)
                    {
                        // The knocked-away obstacle animates and despawns itself, so it is only
                        // dropped from the list and not despawned here.
                        star.Hit(new Vector2(UnityEngine.Random.Range(500f, 700f), 
                            UnityEngine.Random.Range(500f, 1000f)));

                        _obstacles.RemoveAt(i--);

                        // don't hit the car to death when we have the super power
                        if (_superPowerTimer <= -1f && _state != Game5State.RunGoal)
                        {
                            // The -1 marker and the sound are placed 100 units above and 10 units
                            // along -z from the contact point.
                            cp.y += 100f;
                            cp.z -= 10f;
                            Minus1.Spawn(cp);
                            BounceObstacleSound.Play(cp);

                            _hitTimer = 1f;
                            _hits++;
                            UpdateHits();

                            // With Life 5 the sixth hit ends the run, because Die is called once
                            // hits exceed Life.
                            if (_hits > Life)
                                Die();

                            // Level points never go below zero, and the total drops only when a
                            // level point is taken.
                            if (_points > 0)
                            {
                                _points--;
                                _totalPoints--;
                                UpdatePoints();
                            }
                        }
                    }
                }
            }


            for (int i = 0; i < _stars.Count; i++)
            {
                var star = _stars[i];
                var pos = star.transform.localPosition;

                // The new position is written back only for pickups that stay on screen.
                pos.x -= xamount;

                if (pos.x < -SharedBase.SpawnPosition.x)
                {
                    star.DeSpawn();
                    _stars.RemoveAt(i--);
                }

                else
                {
                    star.transform.localPosition = pos;

                    // collide with the police car
                    if (collide)
                    {
                        // Pickups all share PoliceCarRadius squared as their hit distance, instead
                        // of a radius per pickup.
                        var cv = CarCollider.ClosestPointOnBounds(pos) - pos;

                        if (cv.sqrMagnitude < sqrdist)
                        {
                            star.DeSpawn();
                            _stars.RemoveAt(i--);
                            pos.z -= 10;
                            StarParticles.Spawn(pos);

                            // normal star
                            if (star.Pickup == Game5Pickup.PickupType.Normal)
                            {
                                Plus1.Spawn(pos);
                                _points++;
                                _totalPoints++;
                                UpdatePoints();

                                StarSound.Play();
                            }

                            // triple
                            else if (star.Pickup == Game5Pickup.PickupType.Triple)
                            {
                                Plus1.Spawn(pos + new Vector3(0f, 50f, 0f));
                                Plus1.Spawn(pos + new Vector3(50f, 0f, 0f));
                                Plus1.Spawn(pos + new Vector3(-40f, 0f, 0f));
                                _points += 3;
                                _totalPoints += 3;
                                UpdatePoints();
                                SuperStarSound.Play();
                            }

                            // superpower
                            else if (star.Pickup == Game5Pickup.PickupType.Super)
                            {
                                SuperPower();
                                SuperStarSound.Play();
                            }

                            // life
                            else if (star.Pickup == Game5Pickup.PickupType.Life)
                            {
                                // A life pickup takes back one hit, so the icons can never go
                                // above Life.
                                if (_hits > 0)
                                    _hits--;

                                UpdateHits();
                                SuperStarSound.Play();
                            }

                            // A triple can overshoot the target, for example 9 + 3 = 12 against
                            // 10, and the goal run still starts.
                            if (_state == Game5State.Running && _points >= PointsPerLevel)
                                RunToGoal();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts the super power timer and cuts short any jump, so the car can be steered from
        /// where it is now.
        /// </summary>
        void SuperPower()
        {
            _superPowerTimer = SuperPowerTime;

            // move the wrapper car versions manually - they cover this movement in anim
            var oldPosition = CarTransform.position;
            // The parent moves to the animated child's current height and the child goes back to
            // its rest offset, so the car stays put on screen while the jump clip is skipped.
            var pos = CarOffsetTransform.position - _offset;
            pos.x = oldPosition.x;
            pos.z = oldPosition.z;
            CarTransform.position = pos;
            CarOffsetTransform.localPosition = _offset;

            // Moving the jump clip to its end lets the queued drive clip take over at once.
            _jumpState.normalizedTime = 0.99f;

            CarAnim.PlayQueued("drive");
            SuperEmitter.emit = true;
            FlyingSound.Play();
        }

        void StopSuperPower()
        {
            _superPowerTimer = 0f;
            SuperEmitter.emit = false;
        }

        /// <summary>
        /// Cycles through obstacle types; the index is incremented before use, so with 3 types the
        /// order is 1, 2, 0, 1, and so on.
        /// </summary>
        public IPooled SpawnObstacle(Vector3 pos)
        {
            if (++_obstacleIndex >= _obstacleRefs.Count)
                _obstacleIndex = 0;

            return _obstacleRefs[_obstacleIndex].SpawnGet(pos);
        }

        void UpdatePoints()
        {
            StarsText.text = _totalPoints.ToString();
        }

        void UpdateHits()
        {
            // Life is capped at the number of icons; if hits exceed Life, activeLives is negative
            // and no icon shows.
            Life = Rapid.Mathr.Min(Life, Lives.Count);
            int activeLives = Life - _hits;

            for (int i = 0; i < Lives.Count; i++)
                Lives[i].SetActive(i < activeLives);
        }

        void SetSpeed(float speed)
        {
            SharedBase.CurrentSpeed = speed;

            // The clips are fetched here if InitializeGame has not set them yet.
            if (_jump1 == null)
                _jump1 = CarAnim["jump"];

            if (_jump2 == null)
                _jump2 = CarAnim["jump2"];

            // tweak jump speed based on difficulty
            var js = Mathr.Min(JumpSpeed + (SharedBase.CurrentSpeed * JumpSpeedScale), 1.25f);
            _jump1.speed = js;
            _jump2.speed = js;

            foreach (var wheel in Wheels)
                wheel.Speed = speed;
        }

        void Reset(float delay)
        {
            StartCoroutine(ResetRoutine(delay));
        }

        /// <summary>
        /// Waits only when delay is positive, then runs a full ResetGame.
        /// </summary>
        IEnumerator ResetRoutine(float delay)
        {
            if (delay > 0f)
                yield return new WaitForSeconds(delay);

            ResetGame();
        }

        public override void NextLevel()
        {
            // Pushing the spawn timer back 2 delays the first spawn of the new level.
            _spawnTimer -= 2f;

            // destroy obstacles
            foreach (var obstacle in _obstacles)
                obstacle.DeSpawn();

            _obstacles.Clear();

            _state = Game5State.Intro;
            _points = 0;
            // Each level adds SpeedIncrease, for example 360 to 440 with the defaults.
            SetSpeed(SharedBase.CurrentSpeed + SpeedIncrease);

            // A positive timer of 0.1 s runs the super power fall-back branch, blocks jumps and,
            // through the later count down to -1, keeps hits from costing lives for about 1.1 s.
            _superPowerTimer = BlinkInterval;

            SharedBase.NextLevel();

            CarTransform.position = _carStart;

            ClearGame();

            Goal.position = GoalStart;
            // The goal stays hidden until RunToGoal shows it again.
            Goal.gameObject.SetActive(false);
        }

        void Die()
        {
            _state = Game5State.Restart;
        }

        void Win()
        {
            _state = Game5State.NextLevel;
        }

        void RunToGoal()
        {
            _state = Game5State.RunGoal;
            Goal.position = GoalStart;
            Goal.gameObject.SetActive(true);
        }

        void Jump()
        {
            // A new jump can start when no jump is playing or when the current one is at least 40%
            // through.
            if (!_jumpState.enabled || _jumpState.normalizedTime >= 0.4f)
            {
                JumpSound.Play();

                // Alternates between the two jump clips, so a second jump can crossfade from the
                // one still playing; drive is queued after each.
                if (!_jump1.enabled)
                {
                    _jumpState = _jump1;
                    CarAnim.CrossFade("jump");
                    CarAnim.CrossFadeQueued("drive");
                }

                else
                {
                    _jumpState = _jump2;
                    CarAnim.CrossFade("jump2");
                    CarAnim.CrossFadeQueued("drive");
                }
            }
        }

        public override bool AssignPointer(Rapid.Input.InputPointer pointer)
        {
            // A tap jumps only while the level is running and super power is inactive; the pointer
            // goes to the base class in every case.
            if (enabled && Active && _state == Game5State.Running && _superPowerTimer <= 0f)
                Jump();
            
            return base.AssignPointer(pointer);
        }
    }
}
