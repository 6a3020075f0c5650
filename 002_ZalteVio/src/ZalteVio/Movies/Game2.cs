/*
 * Runs a catching mini-game. Creatures fly in from the left and the player drags a net across them
 * to score. Flying jars refill a power meter that every new drag drains, and the game is lost when
 * power has gone below zero and the net is inactive. AssignPointer hands each new drag to the net.
 * Update scrolls the sky, tests the net against every active pooled object, runs the spawn timers
 * and animates the meter. Reaching the score target calls Win, which shows the stage screen.
 * NextLevel sets the next target and background, and Continue resumes play. ResetGame fades the
 * screen out and returns to Running once the fade ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rapid;
using Rapid.Collections;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio.Movies
{
    public class Game2 : MiniGame
    {
        public List<PoolReference> Entitys;
        public PoolReference Powerup;
        public TextureResourced SkyRes;
        public RepeatingUVQuad SkyBackground;
        public SpriteQuad Background;
        public List<string> Backgrounds;
        public Game2BugCatcher BugCatcher;
        /// <summary>
        /// Index into Backgrounds; NextLevel cycles it back to 0 after MaxLevels.
        /// </summary>
        int _currentBackground = 0;
        int _currentLevel = 0;
        public int Level { get { return _currentLevel; } }

        /// <summary>
        /// Creatures per second; SpawnRateIncrease is not read anywhere in this class.
        /// </summary>
        public float StartSpawnRate = 1.0f;
        public float SpawnRateIncrease = 0.075f;

        public float PowerUpSpawnRate = 0.05f;

        /// <summary>
        /// Seconds until the next creature and the next power-up. ResetGame sets both to 0, so both
        /// spawn on the first running frame after a reset.
        /// </summary>
        float _spawnTimer = 1.0f, _spawnPowerupTimer = 5f;

        public PoolReference Plus1, Minus1;

        public ParticleType CatchEffect;
        public ParticleType StarEffect;
        public ParticleType PowerUpEffect;

        public SpriteQuad PowerMeter;
        public SpriteQuad PowerMeterTopQuad;
        public Transform PowerMeterTop;
        public float Meterheight = 400f;
        public Color FullColor;
        public Color EmptyColor;

        /// <summary>
        /// Meter fill between 0 and 1. Drags subtract PowerConsume without a floor, so it can go
        /// negative, while jars add PowerReward clamped to 1.
        /// </summary>
        float _power = 1.0f;
        public float PowerConsume = 0.03f;
        public float PowerReward = 0.8f;

        public int ScoreReward = 10;

        int Score = 0;
        /// <summary>
        /// Cumulative score that triggers Win. Score is not reset between levels, so with the
        /// defaults the targets are 300, then 600, which is 30 and then 30 more catches of 10
        /// points.
        /// </summary>
        int NextScore = 0;

        public int ScorePerLevel = 300;

        public int MaxLevels = 1;

        enum State
        {
            Running,
            WinTransition,
            WinOutTransition,
            LoseTransition,
            FadeOutTransition
        }

        State _state = State.Running;

        public TextMesh ScoreText;
        public Vector2 ScoreTextOffset;

        public AudioSource MusicPlayer;

        public AudioReference PowerupSpawnSound;
        public AudioReference CatchSound;
        public AudioReference CatchJarSound;

        /// <summary>
        /// Set in InitializeGame; entities reach the level and LosePoints through it.
        /// </summary>
        public static Game2 Instance = null;

        public override void InitializeGame()
        {
            Instance = this;

            CatchEffect.Initialize();
            StarEffect.Initialize();
            PowerUpEffect.Initialize();

            Plus1.Initialize();
            Minus1.Initialize();

            // The meter starts full so it matches the initial power of 1.
            PowerMeter.Height = Meterheight;

            UpdatePower();

            PowerupSpawnSound.Initialize();
            CatchSound.Initialize();
            CatchJarSound.Initialize();
        }

        public override void LoadGame()
        {
            base.LoadGame();

            _currentBackground = 0;
            _currentLevel = 0;

            LoadCurrentLevel();

            // A missing atlas is only logged and loading carries on.
            if (!ResourceDatabase.Current.LoadSpriteAtlas("Game2"))
                Debug.LogError("Couldn't find sheet Game2");

            MusicPlayer.clip = Resources.Load("music/track_butterflyhunt") as AudioClip;
            MusicPlayer.playOnAwake = true;
            // Playback starts only if the player object is active in the hierarchy;
            // SetActive(true) starts it later otherwise.
            if (MusicPlayer.gameObject.activeInHierarchy)
            {
                MusicPlayer.Play();
            }

            foreach(var entity in Entitys)
            {
                entity.Initialize();
            }

            Powerup.Initialize();
        }

        public override void QuitGame()
        {
            ClearEntitys();

            MusicPlayer.Stop();

            if (!Application.isEditor)
            {
                // Releases the music clip only outside the editor; the reference is cleared in
                // both cases.
                Resources.UnloadAsset(MusicPlayer.clip);
            }
            MusicPlayer.clip = null;

            ResourceDatabase.Current.UnloadSpriteAtlas("Game2");
        }

        public override void SetActive(bool active)
        {
            base.SetActive(active);

            if (active)
            {
                MusicPlayer.Play();
            }
        }

        private void UpdatePower()
        {
            var v3 = PowerMeterTop.localPosition;
            // Keeps the cap sprite on the top edge of the bar, 0.5 units below it.
            v3.y = PowerMeter.transform.localPosition.y + PowerMeter.Height - 0.5f;
            PowerMeterTop.localPosition = v3;

            // Color.Lerp clamps its factor, so negative power shows EmptyColor and full power
            // shows FullColor.
            PowerMeter.Tint = Color.Lerp(EmptyColor, FullColor, _power);
            PowerMeterTopQuad.Tint = PowerMeter.Tint;
        }

        void Update()
        {
            // Sky background move
            var uvo = SkyBackground.UVOffset;
            uvo.x -= RTime.SmoothDelta * 0.01f;
            SkyBackground.UVOffset = uvo;

            // Pressing Q ends the game at once through Lose, in any state.
            if (Input.GetKeyDown(KeyCode.Q))
            {
                Lose();
            }

            switch (_state)
            {
                case State.Running:
                    {
                        if (BugCatcher.Active)
                        {
                            var net_pos = (Vector2)BugCatcher.Net.position;
                            // Compares squared distances so no square root is needed; with the
                            // default radius of 80, anything within 6400 squared units is caught.
                            var net_rad2 = BugCatcher.NetRadius * BugCatcher.NetRadius;

                            foreach (var entry in Entitys)
                            {
                                foreach (var entity in entry.PoolHandle.GetAllObjects())
                                {
                                    if (!entity.Active)
                                        continue;

                                    var delta = net_pos - entity.Position2;
                                    if (delta.sqrMagnitude < net_rad2)
                                    {
                                        CatchEffect.Spawn(entity.Position2);
                                        StarEffect.Spawn(entity.Position2);
                                        Plus1.Spawn(entity.Position2);
                                        // Despawning marks the entity inactive, so the active
                                        // check skips it if the pool is walked again in the same
                                        // frame.
                                        entity.DeSpawn();

                                        Score += ScoreReward;
                                        UpdateScore();

                                        CatchSound.Play();

                                        // Win moves the state on, so further catches in the same
                                        // frame do not call it again.
                                        if (_state == State.Running && Score >= NextScore)
                                        {
                                            Win();
                                        }
                                    }
                                }
                            }

                            foreach (var powerup in Powerup.PoolHandle.GetAllObjects())
                            {
                                if (!powerup.Active)
                                    continue;

                                var delta = net_pos - powerup.Position2;
                                if (delta.sqrMagnitude < net_rad2)
                                {
                                    // PowerUp
                                    _power += PowerReward;
                                    _power = _power.Clamp01();
                                    PowerUpEffect.Spawn(powerup.Position3);
                                    CatchJarSound.Play(powerup.Position2);
                                    powerup.DeSpawn();
                                }
                            }
                        }

                        // Power only drops on new drags, so a run ends once the last allowed drag
                        // has finished its catch animation and left power below zero.
                        if (!BugCatcher.Active && _power < 0)
                        {
                            _power = 0;
                            // Lose disables this component, so Update, and with it this check,
                            // stops running.
                            Lose();
                        }

                        _spawnTimer -= RTime.Delta;
                        if (_spawnTimer <= 0)
                        {
                            // Adding the interval instead of assigning it keeps leftover
                            // overshoot. At 1 per second the next creature comes 0.5 to 1.25
                            // seconds later.
                            _spawnTimer += (1.0f / StartSpawnRate) * UnityEngine.Random.Range(0.5f, 1.25f);
                            SpawnEntity();
                        }

                        _spawnPowerupTimer -= RTime.Delta;
                        if(_spawnPowerupTimer <= 0)
                        {
                            // At the default rate of 0.05 this gives 20 seconds, scaled to between
                            // 15 and 30 seconds.
                            _spawnPowerupTimer += (1.0f / PowerUpSpawnRate) * UnityEngine.Random.Range(0.75f, 1.5f);
                            SpawnPowerup();
                        }

                        // Eases the bar height toward the current power instead of jumping, then
                        // repositions the cap and recolors it.
                        PowerMeter.Height = Mathr.TendTo(PowerMeter.Height, _power * Meterheight, 10f * RTime.SmoothDelta);
                        UpdatePower();
                    }
                    break;

                case State.LoseTransition:
                    {
                        
                    }
                    break;

                case State.FadeOutTransition:
                    // Waits for the fade started by ResetGame to finish before play resumes.
                    if (!MovieApp.Instance.IsFading)
                    {
                        LoseTransitionDone();
                    }
                    break;
            }
        }

        public void LosePoints()
        {
            // Missed creatures cost ScoreReward points. The floating minus marker appears only
            // when the score stayed at zero or above, so 20 becomes 10 with a marker, while 5 is
            // clamped to 0 without one.
            Score -= ScoreReward;
            if(Score < 0)
            {
                Score = 0;
            }
            else
            {
                Minus1.Spawn(ScoreText.transform.position);
            }

            UpdateScore();
        }

        private void UpdateScore()
        {
            ScoreText.text = Score.ToString();
        }

        void OnDrag()
        {
            // Called once per accepted pointer, so every new drag costs PowerConsume, whatever its
            // length.
            _power -= PowerConsume;
        }

        public override void ResetGame()
        {
            // Read before the reset because only a changed background needs reloading.
            bool loadAtLast = _currentBackground != 0;

            ClearGame();

            _spawnTimer = _spawnPowerupTimer = 0;
            _currentLevel = 0;
            Score = 0;
            // The first target equals one level's worth of points.
            NextScore = ScorePerLevel;

            _currentBackground = 0;
            UpdateScore();
            _power = 1f;
            PowerMeter.Height = Meterheight;
            UpdatePower();

            if (loadAtLast)
            {
                LoadCurrentLevel();
            }

            MovieApp.Instance.FadeOut();
            // Update waits in this state until the fade ends.
            _state = State.FadeOutTransition;
        }

        public override void ClearGame()
        {
            ClearEntitys();
        }

        public override void Continue()
        {
            _state = State.Running;
        }

        void Win()
        {
            _state = State.WinTransition;
            ++_currentLevel;
            // Shows the stage screen numbered one above the new zero-based level, so leaving level
            // 0 shows stage 2.
            StageSequence.Instance.Show(this, _currentLevel + 1);
        }
        
        void Lose()
        {
            var endScreen = EndScreen.Instance;
            endScreen.Show(Score, this);
            this.enabled = false;
        }

        void LoseTransitionDone()
        {
            _state = State.Running;
        }

        public override void NextLevel()
        {
            ClearEntitys();

            // Raises the cumulative target by another level's worth; for example, 300 becomes 600.
            NextScore += ScorePerLevel;

            // With the default MaxLevels of 1 the background always returns to index 0.
            if (++_currentBackground >= MaxLevels)
            {
                _currentBackground = 0;
            }

            LoadCurrentLevel();

            // Play stays halted in this state until Continue sets Running.
            _state = State.WinOutTransition;
        }

        void LoadCurrentLevel()
        {
            LoadBackground(Backgrounds[_currentBackground]);
        }

        Vector3 GetSpawnPos()
        {
            // Spawns at the left edge, x = -900, at a random height from 0 to 300.
            return new Vector3(-900, UnityEngine.Random.Range(0f, 300f), 0);
        }

        void SpawnEntity()
        {
            Entitys[UnityEngine.Random.Range(0, Entitys.Count)].Spawn(GetSpawnPos());
        }

        void SpawnPowerup()
        {
            var pos = GetSpawnPos();
            // Jars start lower, between 0 and 90, before their upward launch.
            pos.y *= 0.3f;
            Powerup.Spawn(pos);
            PowerupSpawnSound.Play();
        }

        void LoadBackground(string path)
        {
            AppUtils.LoadTexture(Background.renderer.material, path, true);
            AppUtils.CoverScreen(Background);
        }

        void ClearEntitys()
        {
            foreach(var powerup in Entitys)
            {
                powerup.ResetPool();
            }
            Powerup.ResetPool();
            Plus1.ResetPool();
            Minus1.ResetPool();
        }

        public override bool AssignPointer(InputPointer pointer)
        {
            // Returns true even when not running, so pointers are taken while no drag is started.
            if (_state != State.Running)
                return true;

            BugCatcher.Drag(pointer);
            // Marking the pointer handled keeps it from being assigned again.
            pointer.State = ActionState.Handled;

            OnDrag();

            return true;
        }
    }
}
