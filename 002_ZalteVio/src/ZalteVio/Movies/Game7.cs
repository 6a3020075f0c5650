/*
 * A cannon-launch minigame. In Aiming the player drags the cannon's puller back: drag distance
 * sets launch power and drag position sets the aim. Releasing with enough power enters Shooting,
 * where the rod springs back and FireCanon gives the crow its velocity. Step then integrates
 * gravity and floor bounces on the crow's y, while horizontal speed scrolls the cannon,
 * trampolines, obstacles and SharedBase. When horizontal speed falls to 20 or below, Stop records
 * the distance and shows either the next stage or, once lives run out, an end screen with the
 * average distance. Each launch costs one life.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Rapid;
using Rapid.Sprites;
using Rapid.Input;
using Rapid.Unity;

namespace ZalteVio.Movies
{
    public class Game7 : MiniGame
    {
        /// <summary>
        /// Update advances Aiming to Shooting to Flying to Landed. Reload and Continue set Aiming
        /// again.
        /// </summary>
        public enum Game7State
        {
            Aiming,     // = 0
            Shooting,
            Flying,
            Landed
        }

        #region Constants

        /// <summary>
        /// World y of the ground. The crow is clamped here on contact, and flaps are only allowed
        /// within 700 units above it.
        /// </summary>
        const float FloorY = -260.0f;
        const float RotationSpeed = 14.0f;
        /// <summary>
        /// 2500 is 50 units squared. It is used both for grabbing the puller and for touching a
        /// trampoline's bounds.
        /// </summary>
        const float PullerRadiusSqr = 2500;

        #endregion

        #region Fields

        public GameScrollingBase    SharedBase;

        public GameObject           Objs;

        public GameObject[]         LifeObjects;

        public Transform        CanonRoot;
        public Animation        CanonAnimator;
        public Transform        CanonAim;
        public Transform        CanonRod;
        public Transform        CanonPuller;
        public Transform        CanonShake;
        public Transform        CanonExit;
        /// <summary>
        /// The rod's resting local x, read once in InitializeGame. It is also the maximum pull
        /// distance, so dividing by it turns a pull into a power from 0 to 1.
        /// </summary>
        float               _canonRodOffset;
        public SpriteAnimatedEdit   CrowHead;
        public Transform            CanonCrowAnchor;

        public Transform        CrowRoot;
        public Animation        CrowAnimator;
        /// <summary>
        /// After a hard landing, holds the face at full panic for 0.4 seconds before speed-driven
        /// panic resumes.
        /// </summary>
        float               _hitTimer;
        /// <summary>
        /// Cooldown between flaps, set to 2 seconds by AssignPointer.
        /// </summary>
        float               _flyTimer;

        public Transform        CameraMan;

        public ParticleType     SmokeEffect;
        public ParticleEmitter  SmokeTrail;

        public PoolReference    TrampolinePool;
        /// <summary>
        /// Trampolines in play. Step scrolls them and returns them when they pass the left edge.
        /// </summary>
        List<Trampoline>        _trampolines = new List<Trampoline>(4);
        /// <summary>
        /// Horizontal distance left before the next trampoline. Step adds 2900 to 4200 after each
        /// spawn.
        /// </summary>
        float                   _trampolineSpawnDist;

        public List<PooledObject> ObstacleTypes;
        /// <summary>
        /// One pool reference per ObstacleTypes entry. SpawnObstacle cycles through them in order.
        /// </summary>
        readonly List<PoolReference> _obstacleRefs = new List<PoolReference>();
        readonly List<Game5Obstacle> _obstacles = new List<Game5Obstacle>();
        int                     _obstacleIndex;
        float                   _obstacleSpawnDist;

        public List<SpriteEdit>     UiSprites;
        public TextMesh             DistanceText;
        float                       _distanceTraveled;
        int                         _lastDistInt = -1;
        /// <summary>
        /// Distance of each finished launch, averaged when the last life is used.
        /// </summary>
        List<int>                   _distances = new List<int>(8);

        Game7State                  _state;
        InputPointer                _dragPointer;
        float                       _canonShootTimer;
        float                       _shootPower;
        /// <summary>
        /// Unit vector from the cannon aim toward the drag point. FireCanon negates its y.
        /// </summary>
        Vector3                     _shootDirection;

        SpriteType                  _staticFrame;
        SpriteType                  _bounceFrame;
        /// <summary>
        /// 0 to 1. UpdatePanic maps it to a frame of the crow head animation.
        /// </summary>
        float                       _panicPercent;

        public Transform            Arrow;
        /// <summary>
        /// Time in Aiming without a drag. At over 4 seconds the hint arrow appears.
        /// </summary>
        float                       _arrowTimer;

        /// <summary>
        /// Where obstacles appear. Obstacles whose x drops below the negated spawn x are despawned.
        /// </summary>
        public Vector3              ObstacleSpawnPosition;

        public AudioSource          DragSource;
        public AudioReference       BounceObstacleSound;
        public AudioReference       BounceSound;
        public AudioReference       BounceTrampolineSound;
        public AudioReference       FlaxSound;
        public AudioReference       KraxSound;
        public AudioReference       CannonFireSound;

        /// <summary>
        /// ResetGame overwrites this with LifeObjects.Length, so one life icon matches each launch.
        /// </summary>
        int                     _life = 5;
        /// <summary>
        /// Seconds of smoke trail left. Emission is 300 times this, so a launch starts at 600 and
        /// fades to zero over 2 seconds.
        /// </summary>
        float                   _trailTimer;
        /// <summary>
        /// Last rotation from a drag inside the allowed cone. The cannon keeps easing toward it
        /// when the drag leaves the cone.
        /// </summary>
        Quaternion              _lastPullRotation = Quaternion.identity;
        /// <summary>
        /// Step scrolls the cannon with the world, so Reload moves it back to this position.
        /// </summary>
        Vector3                 _canonStart = Vector3.zero;

        /// <summary>
        /// World-space crow velocity in units per second. Launches, flaps and trampolines make x
        /// more negative; obstacles and floor bounces bring it toward zero.
        /// </summary>
        Vector3                 _crowVelocity = Vector3.right;

        #endregion

        #region Properties

        public float Gravity = -1000.0f;
        public float MaxLaunchPower = 2000.0f;
        public float BounceRestitution = 0.6f;
        /// <summary>
        /// Added to the negative x speed on an obstacle hit, clamped at zero.
        /// </summary>
        public float ObstacleReduction = 400.0f;
        /// <summary>
        /// Only x is read, for the horizontal push of a flap.
        /// </summary>
        public Vector3 FlyPower = new Vector2(-300.0f, 700.0f);

        #endregion

        #region Methods

        public IPooled SpawnObstacle(Vector3 pos)
        {
            // The index increments before use and wraps at the count, so with three types the
            // order is 1, 2, 0, 1 and so on.
            if (++_obstacleIndex >= _obstacleRefs.Count) _obstacleIndex = 0;
            return _obstacleRefs[_obstacleIndex].SpawnGet(pos);
        }

        // MiniGame
        public override void InitializeGame()
        {
            TrampolinePool.Initialize();
            
            // Read before any SetRodPos call, because every later rod position and power is
            // relative to this value.
            _canonRodOffset = CanonRod.localPosition.x;
            _canonStart = CanonRoot.position;

            Rapid.Unity.PooledObject pObj;
            PoolReference poolRef;
            for (int i=0; i<ObstacleTypes.Count; ++i)
            {
                pObj = ObstacleTypes[i];
                // Each pool is found by the prefab's Name.
                poolRef = new PoolReference {
                    Id = pObj.Name
                };
                poolRef.Initialize();
                _obstacleRefs.Add(poolRef);
            }

            SmokeEffect.Initialize();
            // The trail stays off until FireCanon sets _trailTimer.
            SmokeTrail.emit = false;

            BounceObstacleSound.Initialize();
            BounceSound.Initialize();
            BounceTrampolineSound.Initialize();
            FlaxSound.Initialize();
            KraxSound.Initialize();
            CannonFireSound.Initialize();

        }

        public override void LoadGame()
        {
            base.LoadGame();

            SharedBase.SkyInset = Point2.Zero;
            SharedBase.LoadGame();

            Objs.SetActive(true);
            
            // The atlas must be loaded before the trampoline frames below can be looked up.
            if (!ResourceDatabase.Current.LoadSpriteAtlas("Game7"))
                Debug.LogError("Couldn't find sheet Game7");

            _staticFrame = SpriteDatabase.Current.FindSprite("studsmatta_01");
            _bounceFrame = SpriteDatabase.Current.FindSprite("studsmatta_02");

            for (int i=0; i<UiSprites.Count; ++i)
            {
                SpriteEdit obj = UiSprites[i];
                obj.Initialize();
            }

            // The pull sound loops at zero volume. Update raises its loudness only while the pull
            // changes.
            DragSource.clip = Resources.Load("audio/ladda") as AudioClip;
            DragSource.volume = 0.0f;
            DragSource.loop = true;
        }

        public override void QuitGame()
        {
            base.QuitGame();

            ClearObjects();

            Resources.UnloadAsset(DragSource.clip);
            DragSource.clip = null;

            ResourceDatabase.Current.UnloadSpriteAtlas("Game7");

            SharedBase.QuitGame();
            
            Objs.SetActive(false);
            // Resets only the camera's x and y; z is kept.
            Vector3 pos = CameraMan.localPosition;
            pos.x = 0.0f;
            pos.y = 0.0f;
            CameraMan.localPosition = pos;
        }

        /// <summary>
        /// Full restart: lives and the distance history are restored, then Reload puts the crow
        /// back in the cannon.
        /// </summary>
        public override void ResetGame()
        {
            _state = Game7State.Aiming;
            _dragPointer = null;

            ClearObjects();
            SharedBase.ResetGame();

            DistanceText.text = "0";
            _distanceTraveled = 0.0f;
            _distances.Clear();

            // Lifes
            for (int i=0; i<LifeObjects.Length; ++i)
                LifeObjects[i].SetActive(true);
            _life = LifeObjects.Length;

            Reload();
        }

        /// <summary>
        /// Shared by QuitGame, ResetGame, ClearGame and Reload. It hides the trampolines, despawns
        /// the obstacles and empties both lists.
        /// </summary>
        void ClearObjects()
        {
            SharedBase.ClearObjects();

            // Trampolines
            foreach (Trampoline obj in _trampolines)
                obj.SetActive(false);
            _trampolines.Clear();

            // Obstacles
            foreach (Game5Obstacle obstacle in _obstacles)
                obstacle.DeSpawn();
            _obstacles.Clear();
        }

        public override void ClearGame()
        {
            ClearObjects();
        }

        public override void Continue()
        {
            base.Continue();
            _state = Game7State.Aiming;
        }

        void Reset(float delay)
        {
            // A positive delay waits that many seconds; otherwise ResetGame runs on the
            // coroutine's first step.
            StartCoroutine(ResetRoutine(delay));
        }

        IEnumerator ResetRoutine(float delay)
        {
            if (delay > 0.0f)
                yield return new WaitForSeconds(delay);
            ResetGame();
        }

        public override void SetActive(bool active)
        {
            base.SetActive(active);
            SharedBase.SetActive(active);

            if (active)
            {
                // Makes sure the looping pull sound is silent whenever the game becomes active.
                DragSource.Stop();
                DragSource.volume = 0.0f;
            }
        }

        void Start()
        {
        }

        void Update()
        {
            // In the editor, Space ends the current flight at once.
            if (Application.isEditor && Input.GetKeyDown(KeyCode.Space))
                Stop();

            switch (_state)
            {
                case Game7State.Aiming:
                    // _dragPointer is set by AssignPointer. It stays until the pointer is no
                    // longer Down.
                    if (_dragPointer != null)
                    {
                        if (_dragPointer.State == ActionState.Down)
                        {
                            if (_arrowTimer > 0.0f)
                            {
                                _arrowTimer = 0.0f;
                                Arrow.gameObject.SetActive(false);
                            }

                            Vector2 worldPos = Camera.main.ScreenToWorldPoint(_dragPointer.ScreenPosition);
                            Vector2 canonPos = CanonAim.position;
                            Vector2 dir = canonPos - worldPos;
                            float dist = dir.magnitude;
                            Vector2 normDir = dir / dist;

                            _shootDirection = -normDir;

                            // Counts only drags where the cannon lies within 60 degrees of +x from
                            // the drag point, i.e. drags behind it. Outside that cone, power and
                            // rotation keep their last values.
                            float dot = VMath.Dot(normDir, Vector2.right);
                            if (dot >= 0.5f)   // cos(60°) = 0.5
                            {
                                float angle = VMath.Angle(normDir, Vector2.up);
                                _lastPullRotation = Quaternion.Euler(0.0f, 0.0f, -angle);

                                // pull back
                                if (worldPos.x < CanonPuller.position.x)
                                {
                                    Vector2 offset = CanonPuller.position - (Vector3)worldPos;

                                    // Pull distance is capped at the rest offset. For example,
                                    // with an offset of 40 and a 30-unit pull, power is 0.75, the
                                    // rod sits at 10, and SetRodPos sets panic to 0.75.
                                    float rodPos = Mathr.Clamp(offset.magnitude, 0.0f, _canonRodOffset);
                                    float oldShootPower = _shootPower;
                                    _shootPower = rodPos / _canonRodOffset;
                                    SetRodPos(_canonRodOffset - rodPos, true);

                                    if (!Mathr.Approximately(oldShootPower, _shootPower) && !DragSource.isPlaying)
                                        DragSource.Play();

                                    float delta = oldShootPower - _shootPower;
                                    float absDelta = Mathr.Abs(delta);
                                    // Loudness eases toward 50 times the power change this frame,
                                    // at a rate that grows with the change. A 0.02 change aims for
                                    // 1.0; holding still fades the sound out.
                                    float loudness = Mathr.SeekLinear(
                                        AudioMath.Loudness(DragSource),
                                        absDelta * 50.0f,
                                        Mathr.Max(absDelta, 0.01f) * 100.0f * RTime.SmoothDelta
                                    );
                                    AudioMath.SetLoudness(DragSource, loudness);
                                    
                                    // Pitch runs from 0.5 with no pull to 2.5 at full power.
                                    DragSource.pitch = 0.5f + _shootPower * 2.0f;
                                }
                                else
                                {
                                    _shootPower = 0.0f;
                                    SetRodPos(_canonRodOffset, true);

                                    DragSource.Stop();
                                    DragSource.volume = 0.0f;
                                    DragSource.pitch = 1.0f;
                                }
                            }
                            
                            // Runs every held frame, even outside the cone, so the cannon keeps
                            // turning smoothly.
                            CanonAim.localRotation = Quaternion.Slerp(CanonAim.localRotation, _lastPullRotation, RotationSpeed * RTime.SmoothDelta);
                        }
                        else
                        {
                            // Release: a power above 0.1 starts the shot. Smaller pulls are
                            // discarded.
                            _dragPointer = null;
                            if (_shootPower > 0.1f)
                                AnimateCanon();
                            else
                                _shootPower = 0.0f;
                            
                            DragSource.Stop();
                        }
                    }
                    else
                    {
                        // no pointer
                        if (!Arrow.gameObject.activeSelf)
                        {
                            _arrowTimer += RTime.Delta;

                            if (_arrowTimer > 4.0f)
                            {
                                // The arrow is placed on the puller but keeps its own z.
                                Vector3 arrowPos = CanonPuller.position;
                                arrowPos.z = Arrow.position.z;
                                Arrow.position = arrowPos;

                                Arrow.gameObject.SetActive(true);
                            }
                        }
                    }
                    break;

                case Game7State.Shooting:
                    Arrow.gameObject.SetActive(false);
                    // The timer is zero until FireCanon, so the else branch runs first.
                    if (_canonShootTimer > 0.0f)
                    {
                        _canonShootTimer -= RTime.Delta;
                        // The crow stays frozen for 0.1 seconds, then the scale is 1.6 minus the
                        // timer. That is 0.7 at 0.9 and reaches 1.0 at 0.6, so the flight eases
                        // in.
                        Step(_canonShootTimer > 0.9f ? 0.0f : Mathr.Clamp01(1.6f - _canonShootTimer));

                        if (_canonShootTimer < 0.9f)
                            CrowRoot.parent = this.transform; // to fly around freely

                        if (_canonShootTimer <= 0.0f)
                        {
                            _state = Game7State.Flying;
                            _canonShootTimer = 0.0f;
                        }

                        // shake
                        CanonShake.localPosition = new Vector3(
                            EaseMath.Animate(EaseType.ElasticEaseInOut, 1.0f - _canonShootTimer, 60.0f * _shootPower, 0.0f), 0.0f, 0.0f
                        );
                    }
                    else
                    {
                        // The rod springs back toward rest without touching the face. When it is
                        // within 0.1 of rest, the crow is fired.
                        SetRodPos(Mathr.TendTo(RodPos, _canonRodOffset, 40.0f * RTime.SmoothDelta), false);
                        if (Mathr.Approximately(RodPos, _canonRodOffset, 0.1f))
                            FireCanon();
                    }
                    break;

                case Game7State.Flying:
                    if (_flyTimer > 0.0f)
                        _flyTimer -= RTime.Delta;

                    // Full-speed physics. Only Stop, inside Step, leaves this state.
                    Step(1.0f);
                    break;

                case Game7State.Landed:
                    // wait
                    break;
            }
        }

        public override void NextLevel()
        {
            SharedBase.NextLevel();
            // Keeps lives and the distance history, unlike ResetGame.
            Reload();
        }

        /// <summary>
        /// Scale multiplies both time steps. Zero freezes the crow and the world, but the stop
        /// check still runs.
        /// </summary>
        void Step(float scale)
        {
            float delta = RTime.Delta * scale;
            float smoothDelta = RTime.SmoothDelta * scale;

            // Trail
            if (_trailTimer > 0.0f)
            {
            SmokeTrail.emit = true;
            float rate = _trailTimer * 300.0f;
            SmokeTrail.minEmission = rate;
            SmokeTrail.maxEmission = rate;
            // Particles get the crow's velocity with y negated.
            SmokeTrail.worldVelocity = new Vector3(_crowVelocity.x, -_crowVelocity.y, 0.0f);

                _trailTimer -= delta;
                if (_trailTimer <= 0.0f)
                {
                    SmokeTrail.emit = false;
                }
            }

            // Crow
            if (CrowRoot.localPosition.x > -350.0f)
            {
                Vector3 localPos = CrowRoot.localPosition;
                localPos.x -= 200.0f * smoothDelta;
                CrowRoot.localPosition = localPos;
            }
           
            // Gravity uses the raw delta; movement uses the smoothed delta.
            _crowVelocity.y += Gravity * delta;

            Vector3 oldCrowPos = CrowRoot.position;
            Vector3 deltaPos = _crowVelocity * smoothDelta;
            Vector3 newCrowPos = oldCrowPos + deltaPos;
            // Floor contact. Vertical speed is reflected at 0.6 restitution only while horizontal
            // speed is over 1, otherwise zeroed. Horizontal speed is damped by 0.6 on each
            // contact. For example, a hit at -1000 leaves 600 upward, plays the crash clip (over
            // 800), and sets full panic and smoke (over 400).
            if (newCrowPos.y <= FloorY)
            {
                float yVel = Mathr.Abs(_crowVelocity.y);
                if (Mathr.Abs(_crowVelocity.x) > 1.0f)
                    _crowVelocity.y = -_crowVelocity.y * BounceRestitution;
                else
                    _crowVelocity.y = 0.0f;
                _crowVelocity.x *= BounceRestitution;
                newCrowPos.y = FloorY;

                if (yVel > 800.0f)
                    Crash();
                if (yVel > 400.0f)
                {
                    _hitTimer = 0.4f;
                    SetPanic(1.0f);
                    SmokeEffect.Spawn(CrowRoot.transform.position);
                }

                // Volume rises with the cube of impact speed. At 1000, 0.75 cubed is about 0.42
                // before ToLoudness.
                float sound = yVel * 0.00075f;
                float volume = AudioMath.ToLoudness(sound * sound * sound);
                BounceSound.Play(volume);
            }
            // The crow's world x is not moved here. Horizontal travel is shown by scrolling
            // everything else below.
            newCrowPos.x = oldCrowPos.x; // move later
            CrowRoot.position = newCrowPos;

            Vector3 rotVel = _crowVelocity;
            rotVel.y = -rotVel.y;
            // Turning speed scales with horizontal speed and is full at 1000 or more. The target
            // direction is (-x, y) of the velocity.
            float rotAlpha = Mathr.Clamp01(Mathr.Abs(_crowVelocity.x) * 0.001f);
            CrowRoot.rotation = Quaternion.Slerp(
                CrowRoot.rotation, 
                Quaternion.FromToRotation(Vector3.right, -rotVel),
                rotAlpha * 6.0f * RTime.SmoothDelta
            );
                
            if (_hitTimer > 0.0f)
            {
                _hitTimer -= RTime.Delta;
            }
            else
            {
                // Panic follows vertical speed: 1000 gives 0.5, and 2000 or more gives 1.
                float panicPercent = Mathr.Clamp01(Mathr.Abs(_crowVelocity.y) * 0.0005f);
                SetPanic(panicPercent);
            }

            // Movement and standing
            if (Mathr.Abs(_crowVelocity.x) <= 20.0f)
            {
                Stop();
                return;
            }
            // 100 world units count as 1. For example, 800 units per second for 0.5 seconds adds
            // 4. The display rounds up.
            _distanceTraveled += Mathr.Abs(_crowVelocity.x * delta) * 0.01f;
            int distInt = Mathr.CeilInt(_distanceTraveled);
            if (distInt != _lastDistInt)
                DistanceText.text = distInt.ToString();

            // Camera
            Vector3 camPos = CameraMan.localPosition;
            // The camera rises only when the crow is above y 200, at 80% of the excess. A crow at
            // 700 puts the camera at 400.
            camPos.y = Mathr.Max((CrowRoot.position.y - 200.0f) * 0.8f, 0.0f);
            CameraMan.localPosition = camPos;

            Vector3 canonPos = CanonRoot.position;
            canonPos.x += _crowVelocity.x * smoothDelta;
            CanonRoot.position = canonPos;

            SharedBase.AdvanceSpawners(delta);
            SharedBase.ScrollObjects(-_crowVelocity.x * smoothDelta);
            SharedBase.AdvanceX(-_crowVelocity.x, smoothDelta);

            // Spawn trampolines
            _trampolineSpawnDist -= Mathr.Abs(_crowVelocity.x * smoothDelta);
            if (_trampolineSpawnDist < 0.0f)
            {
                // Spawned at the shared spawn point. Frames are set on every spawn because the
                // pooled object keeps them.
                Trampoline trampoline = TrampolinePool.SpawnGet<Trampoline>(SharedBase.SpawnPosition);
                trampoline.transform.SetLocalPositionZ(-8.0f);
                trampoline.SetFrames(_staticFrame, _bounceFrame);
                _trampolines.Add(trampoline);
                _trampolineSpawnDist += Random.Range(2900.0f, 4200.0f);
            }

            // Scroll trampolines and handle bounce
            for (int i=0; i<_trampolines.Count; ++i)
            {
                Trampoline trampoline = _trampolines[i];
                Vector3 trampPos = trampoline.transform.position;
                trampPos.x += _crowVelocity.x * smoothDelta;
                trampoline.transform.position = trampPos;

                if (trampoline.transform.position.x < -SharedBase.SpawnPosition.x)
                {
                    trampoline.SetActive(false);
                    // Steps back after removal so the element moved into slot i is not skipped.
                    _trampolines.RemoveAt(i--);
                }
                else
                {
                    // Each spawned trampoline boosts once, when the crow is within 50 units of its
                    // bounds.
                    if (!trampoline.Bounced)
                    {
                        var trampBounds = trampoline.Bounds3;
                        float sqrDist = trampBounds.SqrDistance(CrowRoot.position);
                        if (sqrDist <= PullerRadiusSqr)
                        {
                            trampoline.Bounce();
                            // Guarantees at least 400 of forward speed and 1000 upward.
                            _crowVelocity.x = Mathr.Min(-400.0f, _crowVelocity.x);
                            _crowVelocity.y = Mathr.Max(1000.0f, _crowVelocity.y);

                            BounceTrampolineSound.Play();
                        }
                    }
                }
            }

            // Spawn and scroll obstacles
            float deltaX = -_crowVelocity.x * smoothDelta;

            _obstacleSpawnDist -= Mathr.Abs(_crowVelocity.x * smoothDelta);
            // Obstacles wait until the next trampoline is over 600 units away. The counter keeps
            // falling meanwhile, so one appears as soon as the gap allows.
            if (_obstacleSpawnDist < 0.0f && _trampolineSpawnDist > 600.0f)
            {
                _obstacleSpawnDist += Random.Range(1500.0f, 3000.0f);

                _obstacles.Add(SpawnObstacle(ObstacleSpawnPosition) as Game5Obstacle);
            }

            // Scroll obstacles and handle collision
            for (int i = 0; i < _obstacles.Count; ++i)
            {
                Game5Obstacle obstacle = _obstacles[i];
                Vector3 oPos = obstacle.transform.position;
                oPos.x -= deltaX;

                if (oPos.x < -ObstacleSpawnPosition.x)
                {
                    obstacle.DeSpawn();
                    _obstacles.RemoveAt(i--);
                }
                else
                {
                    // check collision

                    Vector3 cPos = CrowRoot.position;
                    Vector3 diff = cPos - oPos;
                    // A hit happens when the squared distance is below ten times the squared
                    // radius, i.e. within about 3.16 radii.
                    if (diff.sqrMagnitude < obstacle.RadiusSquared * 10.0f)
                    {
                        cPos.y += 100.0f;
                        cPos.z -= 10.0f;
                        // The obstacle is knocked away with a random impulse and dropped from the
                        // list. From then on it is not scrolled or checked here.
                        obstacle.Hit(new Vector2(
                            Random.Range(500.0f, 700.0f),
                            Random.Range(500.0f, 1000.0f)
                        ));
                        _obstacles.RemoveAt(i--);
                        // For example, -1000 becomes -600. A speed of -300 becomes 0, and the next
                        // step ends the flight.
                        _crowVelocity.x = Mathr.Min(_crowVelocity.x + ObstacleReduction, 0.0f);

                        BounceObstacleSound.Play();
                    }
                    else
                    {
                        // Only obstacles that were not hit have their scrolled position written
                        // back.
                        obstacle.transform.position = oPos;
                    }
                }
            }
        }

        #region Rod Methods

        float RodPos { get { return CanonRod.localPosition.x; } }

        void SetRodPos(float val, bool updateFace)
        {
            // The position is clamped to the range 0 to the rest offset, with y and z zeroed.
            CanonRod.transform.localPosition = new Vector3(Mathr.Clamp(val, 0.0f, _canonRodOffset), 0.0f, 0.0f);
            if (!updateFace) return;
            // Panic comes from the unclamped value: rod at rest gives 0, rod fully pulled gives 1.
            SetPanic(1.0f - (val / _canonRodOffset));
        }

        void SetPanic(float percent)
        {
            _panicPercent = percent;
            UpdatePanic();
        }

        void UpdatePanic()
        {
            if (CrowHead.CurrentAnimation == null)
                return;

            // Frame index is round(percent × count), clamped to the last frame. With 5 frames,
            // 0.75 gives frame 4, and 1.0 gives 5, clamped to 4.
            int frameIndex = Mathr.RoundInt(_panicPercent * CrowHead.CurrentAnimation.FrameCount);
            CrowHead.SetFrame(Mathr.Clamp(frameIndex, 0, CrowHead.CurrentAnimation.FrameCount - 1));
        }

        #endregion

        #region Read Methods

        void AnimateCanon()
        {
            CanonAnimator.Play("Take 001");
            // Shooting first lets the rod return in Update, then FireCanon launches.
            _state = Game7State.Shooting;
        }

        void FireCanon()
        {
            _canonShootTimer = 1.0f;
            // For example, power 0.75 and direction (-0.8, -0.6) give (-1200, -900). After the y
            // flip this is (-1200, 900), so a drag below the cannon launches upward.
            _crowVelocity = _shootDirection * _shootPower * MaxLaunchPower;

            _crowVelocity.y = -_crowVelocity.y;

            CrowAnimator.Play("crow_fly");

            _trailTimer = 2.0f;
            // Spends a life and hides the icon at the new index.
            _life--;
            LifeObjects[_life].SetActive(false);

            KraxSound.Play();
            CannonFireSound.Play();
        }

        void Crash()
        {
            CrowAnimator.Play("crow_crash");
            // The fly clip cross-fades back in after the crash clip.
            CrowAnimator.CrossFadeQueued("crow_fly");
        }

        void Stop()
        {
            // Landed, plus the disabled component below, stops Update until another screen takes
            // over.
            _state = Game7State.Landed;
            if (_distanceTraveled > 0.0f)
                _distances.Add(Mathr.CeilInt(_distanceTraveled));

            if (_life <= 0)
            {
                SharedBase.ResetLevels();

                int dist = 0;
                foreach (int d in _distances)
                    dist += d;
                // Average distance, rounded up. For example, 12, 30 and 17 give 59/3, about 19.67,
                // so 20.
                dist = Mathr.CeilInt((float)dist / _distances.Count);
                _distances.Clear();

                EndScreen.Instance.Show(dist, this);
                this.enabled = false;
            }
            else
            {
                StageSequence.Instance.Show(this, SharedBase.LevelIndex + 1, Mathr.CeilInt(_distanceTraveled));
                this.enabled = false;
            }
        }

        void Reload()
        {
            // Puts the crow back on the cannon's anchor with a neutral face, and restores the
            // cannon position, camera, distance text, hint arrow and trail. Lives are untouched.
            ClearObjects();

            SetPanic(0.0f);

            CrowAnimator.Play("crow_fly");
            CrowAnimator.Stop();
            _state = Game7State.Aiming;
            CrowRoot.parent = CanonCrowAnchor;
            CrowRoot.localPosition = Vector3.zero;
            CrowRoot.localRotation = Quaternion.identity;
            _canonShootTimer = 0.0f;

            CanonRoot.position = _canonStart;

            // reset camera
            CameraMan.transform.localPosition = Vector3.zero;

            DistanceText.text = "0";
            _distanceTraveled = 0.0f;

            Arrow.gameObject.SetActive(false);
            _arrowTimer = 0.0f;

            SmokeTrail.emit = false;
        }
        #endregion

        #region Collision Methods

        bool HitPuller(Vector2 worldPos)
        {
            Vector2 pullerPos = CanonPuller.position;
            Vector2 diff = pullerPos - worldPos;
            float dist = diff.sqrMagnitude;
            // Compares in 2D, so z is ignored. The radius is 50 units.
            return dist <= PullerRadiusSqr;
        }

        #endregion

        // MiniGame
        public override bool AssignPointer(InputPointer pointer)
        {
            // In Aiming, a touch near the puller is claimed and marked Down so Update treats it as
            // held. In Flying, a touch is a flap: only after the cooldown and within 700 units
            // above the floor. A flap gives at least 300 upward speed and a push of FlyPower.x
            // scaled by speed times 0.05, which is full at speed 20 or more. The pointer is not
            // kept.
            switch (_state)
            {
                case Game7State.Aiming:
                    if (HitPuller(Camera.main.ScreenToWorldPoint(pointer.ScreenPosition)))
                    {
                        _dragPointer = pointer;
                        _dragPointer.State = ActionState.Down; // take control
                        return true;
                    }
                    return false;

                case Game7State.Flying:
                    if (_flyTimer <= 0.0f)
                    {
                        if (CrowRoot.transform.position.y - FloorY <= 700.0f)
                        {
                            _flyTimer = 2.0f;
                            float scale = Mathr.Clamp01(_crowVelocity.Magnitude() * 0.05f);
                            _crowVelocity.y = Mathr.Max(_crowVelocity.y, 300.0f);
                            _crowVelocity.x += FlyPower.x * scale;
                            CrowAnimator.Play("crow_flax");
                            CrowAnimator.PlayQueued("crow_fly");

                            FlaxSound.Play();
                        }
                    }
                    return false;
            }

            return false;
        }

        #endregion
    }
}
