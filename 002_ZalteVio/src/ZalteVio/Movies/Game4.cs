/*
 * Runs a mini-game where fires appear at random windows of the current level and the player drags
 * to aim the truck's hose at them. Putting out ScorePerLevel fires wins the level; reaching
 * MaxFires fires or outlasting DeathLimit loses. LoadGame loads assets, InitializeGame prepares
 * pools, window lists and the spawn point, ResetGame starts a run, NextLevel advances it and
 * QuitGame releases everything. Update runs a state machine: Intro drives the truck in, Running
 * handles aiming, spawning and extinguishing, and Outro drives it off and hands over to
 * StageSequence.
 */
using UnityEngine;
using System.Collections.Generic;
using Rapid;
using Rapid.Unity;
using Rapid.Input;
using Rapid.Sprites;

namespace ZalteVio.Movies
{
	[System.Serializable]
	public class Game4Level
	{
		public string BgPath;
		public Transform Root;

		public List<Transform> WindowPositions { get; private set; }

		public void Initialize()
		{
			WindowPositions = new List<Transform>();
			for (int i = 0; i < Root.childCount; i++)
			{
				WindowPositions.Add(Root.GetChild(i));
			}
			WindowPositions.RemoveAt(0); // Removes the spawnpoint
		}
	}

	public class Game4 : MiniGame
	{
		public enum State
		{
			Intro,
			Outro,
			Running,
			NoSpawn
		}

		private const float FireRadius = 40;
		private const int ScorePerLevel = 10;
		public const int MaxFires = 5;

		public Transform LevelsRoot;
		public List<Game4Level> Levels;

		public TextureResourced BgQuad;
		public TextureResourced RoadRes;
		public TextureResourced SkyRes;

		public RepeatingUVQuad SkyBackground;

		public Firetruck Firetruck;
		public PoolReference FirePool;

		public TextMesh ScoreText;

		private State _state;

		/// <summary>
		/// Index into LevelOrder; -1 means no background is loaded, so the next ResetGame loads
		/// one.
		/// </summary>
		private int _levelIndex = -1;

		private int CurrentLevelIndex { get {
				return LevelOrder[_levelIndex];
			}
		}

		private Game4Level CurrentLevel { get {
				return Levels[CurrentLevelIndex];
			}
		}

		/// <summary>
		/// Level number counted across the whole run; unlike _levelIndex it does not wrap.
		/// </summary>
		private int _realLevel;

		public float StartXTarget = 200f;
		public float StartSpawnIntervall = 1.8f;
		public float SpawnIntervallIncrease = 0.2f;

		private bool _dragging;
		private float _fireTimer;
		private float _deathTimer;
		private float _spawnIntervall;
		private int _score, _levelScore;

		private List<Fire> _fires = new List<Fire>(10);

		private Vector3 _spawnPos;

		public SpriteQuad FireMeter, GoalMeter;
		public float FireMeterSize = 100f;
		public Color MeterFireColor, MeterFireMiddleColor, MeterMiddleColor, MeterFullColor;
		private float _fireMeterScale, _meterScale;

		public AudioSource HoseSource, SirenSource;

		public AudioReference FirePutoutSound;
		public PoolReference FirePutoutEffect;

		public float DeathLimit = 5f;

		public List<int> LevelOrder;

		public override void InitializeGame()
		{
			FirePool.Initialize();
			FirePutoutEffect.Initialize();
			FirePutoutSound.Initialize();

			foreach (var level in Levels)
			{
				level.Initialize();
			}

			_spawnPos = Firetruck.transform.position;
		}

		public override void ResetGame()
		{
			// Only reloads the background when the run is not already on the first level entry.
			if (_levelIndex != 0)
			{
				_levelIndex = 0;
				LoadBackground();
			}
			_realLevel = 1;
			_spawnIntervall = StartSpawnIntervall;

			_score = _levelScore = 0;

			_state = State.Intro;
			_fireTimer = _deathTimer = 0;

			_fireMeterScale = _meterScale = 0;

			ClearObjects();
			ResetTruck();
			UpdateScore();

			SirenSource.Play();
		}

		public override void ClearGame()
		{
			ClearObjects();
		}

		public override void LoadGame()
		{
			base.LoadGame();

			if (!ResourceDatabase.Current.LoadSpriteAtlas("Game4"))
			{
				Debug.LogError("Couldn't find sheet Game4");
			}

			HoseSource.clip = Resources.Load("audio/vattenslang") as AudioClip;
			HoseSource.loop = true;
			SirenSource.clip = Resources.Load("audio/brandbil_siren") as AudioClip;
			SirenSource.loop = false;

			RoadRes.LoadResource();
			RoadRes.GetComponent<RepeatingUVQuad>().InitializeUVs();

			SkyBackground.SetActive(true);
			SkyRes.LoadResource();
			SkyBackground.Mesh.uv = SpriteBase.FullUVs;
			AppUtils.CoverScreenX(SkyBackground, Camera.main);

			_state = State.Intro;
		}

		public override void QuitGame()
		{
			base.QuitGame();
			_state = State.Intro;
			_levelIndex = -1;
			ClearObjects();

			SkyRes.UnloadResource();
			SkyBackground.SetActive(false);
			BgQuad.UnloadResource();
			RoadRes.UnloadResource();

			HoseSource.Stop();
			SirenSource.Stop();

			if (!Application.isEditor)
			{
				Resources.UnloadAsset(HoseSource.clip);
				Resources.UnloadAsset(SirenSource.clip);
			}
			HoseSource.clip = null;
			SirenSource.clip = null;

			ResourceDatabase.Current.UnloadSpriteAtlas("Game4");
		}

		/// <summary>
		/// Restarts the intro drive and re-enables Update, which Lose turned off, without touching
		/// the score.
		/// </summary>
		public override void Continue()
		{
			ResetTruck();
			_state = State.Intro;
			enabled = true;
			SirenSource.Play();
		}

		private void ResetTruck()
		{
			Firetruck.transform.position = _spawnPos;
			Firetruck.StopWater();
		}

		private void ResetMeters()
		{
			_fireMeterScale = 0;
			_meterScale = 0;

			GoalMeter.Width = 0;
			FireMeter.Width = 0;
		}

		private void ClearObjects()
		{
			foreach (var fire in _fires)
			{
				fire.DeSpawn();
			}
			_fires.Clear();
		}

		public override void SetActive(bool active)
		{
			base.SetActive(active);
			ScoreText.gameObject.SetActive(active);
			if (active)
			{
				HoseSource.Play();
				if (_state == State.Intro)
				{
					SirenSource.Play();
				}
			}
		}

		private void LoadBackground()
		{
			BgQuad.LoadResource(CurrentLevel.BgPath);

			float scale;
			AppUtils.CoverScreenX(BgQuad.GetComponent<SpriteQuad>(), Camera.main, out scale);

			// Applies the cover scale to LevelsRoot's x and y, keeping z, so its children scale
			// with the background.
			Vector3 sc = LevelsRoot.localScale;
			sc.x = scale;
			sc.y = scale;
			LevelsRoot.localScale = sc;
		}

		public override void NextLevel()
		{
			_fireTimer = _deathTimer = 0;

			_fireMeterScale = _meterScale = 0;

			_spawnIntervall -= SpawnIntervallIncrease;

			// Wraps after Levels.Count entries, while _realLevel keeps counting.
			if (++_levelIndex >= Levels.Count)
			{
				_levelIndex = 0;
			}

			_realLevel++;
			_levelScore = 0;

			LoadBackground();

			Firetruck.transform.position = _spawnPos;

			_state = State.Intro;

			ResetMeters();

			SirenSource.Play();
		}

		private void UpdateScore()
		{
			ScoreText.text = _score.ToString();
		}

		/// <summary>
		/// Resets _realLevel and disables Update until Continue; the end screen receives the total
		/// score.
		/// </summary>
		private void Lose()
		{
			_state = State.Intro;
			Firetruck.StopWater();
			EndScreen.Instance.Show(_score, this);
			_realLevel = 1;
			enabled = false;
		}

		private void WinLevel()
		{
			_state = State.Outro;
			SirenSource.Play();
			Firetruck.StopWater();
			ClearObjects();
		}

		/// <summary>
		/// True while fires on screen plus fires already put out this level fall short of
		/// ScorePerLevel. With 7 put out and 3 burning it is false, so no more fires spawn and the
		/// death timer runs instead.
		/// </summary>
		public bool Spawning { get {
				return (_levelScore + _fires.Count < ScorePerLevel);
			}
		}

		private void Update() {
			if (Application.isEditor) {
				if (Input.GetKeyDown(KeyCode.N)) {
					NextLevel();
				}
			}

			Vector2 offset = SkyBackground.UVOffset;
			offset.x -= RTime.SmoothDelta * 0.01f;
			SkyBackground.UVOffset = offset;

			// While fires are spawning, the fire meter shows fires against MaxFires; after that it
			// shows the death timer against DeathLimit. Both meters move toward their targets at
			// 0.25 per second.
			float fireTarget = Mathr.Clamp01(Spawning ? _fires.Count / (float)MaxFires : _deathTimer / DeathLimit);
			_fireMeterScale = Mathr.SeekLinear(_fireMeterScale, fireTarget, 0.25f * RTime.SmoothDelta);

			// Net progress: 6 put out with 2 still burning gives 0.4.
			float newScale = (_levelScore - _fires.Count) / (float)ScorePerLevel;
			_meterScale = Mathr.Clamp01(Mathr.SeekLinear(_meterScale, newScale, 0.25f * RTime.SmoothDelta));

			FireMeter.Width = _fireMeterScale * FireMeterSize;
			FireMeter.Tint = ColorExtensions.Lerp(_fireMeterScale, MeterFireMiddleColor, MeterFireColor);

			GoalMeter.Width = _meterScale * FireMeterSize;
			GoalMeter.Tint = ColorExtensions.Lerp(_meterScale, MeterMiddleColor, MeterFullColor);

			switch (_state)
			{
				case State.Intro:
					if (DriveTo(StartXTarget)) {
						_state = State.Running;
						_fireTimer = 0;
					}
					break;
				case State.Outro:
					if (DriveTo(-1000f)) {
						_state = State.Intro;
						StageSequence.Instance.Show(this, _realLevel + 1);
						enabled = false;
					}
					break;
				case State.Running:
					
					if (InputManager.Current.PointersActiveCount == 0) {
						_dragging = false;
					}

					if (Application.isEditor) {
						if (Input.GetKeyDown(KeyCode.W)) {
							WinLevel();
						}
					}

					if (_dragging) {
						Vector3 pointerWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
						pointerWorldPos.z = 0;
						Firetruck.Aim(pointerWorldPos);
						Firetruck.SprayWater();
					} else {
						Firetruck.StopWater();
					}

					if (Spawning) {
						_fireTimer += RTime.Delta;
						if (_fireTimer > _spawnIntervall) {
							// Subtracts the current interval, so later levels, with a shorter
							// interval, spawn sooner.
							_fireTimer -= _spawnIntervall;
							// When there are as many fires as windows, no fire spawns, and break
							// leaves the switch for this frame.
							if (_fires.Count >= CurrentLevel.WindowPositions.Count) {
								break;
							}

							Fire fire = FirePool.SpawnGet<Fire>(GetRandomFireSpot());
							_fires.Add(fire);
							// Spawning the fifth fire loses immediately.
							if (_fires.Count >= MaxFires) {
								Lose();
							}
						}
					} else {
						_deathTimer += RTime.Delta;
						if (_deathTimer > DeathLimit) {
							Lose();
						}
					}

					if (Firetruck.Hosing) {
						// Hose sound fades in at 4 per second and fades out at 10.
						HoseSource.volume = Mathr.SeekLinear(HoseSource.volume, 1, RTime.Delta * 4);
						Vector3 waterCenter = Firetruck.WaterSplashCenter;
						float waterRadius = Firetruck.WaterSplashRadius;
						for (int i = 0; i < _fires.Count; i++) {
							Fire fire = _fires[i];
							Vector3 toWater = waterCenter - fire.Position3;
							float mag = toWater.Magnitude();
							// A fire is in reach when the splash and fire circles overlap, that
							// is, when the distance is at most the splash radius plus FireRadius
							// (60 + 40 = 100 with the default radius).
							if (mag > waterRadius + FireRadius) {
								continue;
							}

							// PutOut receives this frame's time. When it returns true, the fire is
							// removed and i is stepped back so the next fire, now at index i, is
							// not skipped.
							if (fire.PutOut(RTime.Delta)) {

								fire.DeSpawn();
								_fires.RemoveAt(i);
								i--;

								FirePutoutEffect.Spawn(fire.Position3);
								FirePutoutSound.Play();

								// Give the level 0.75 seconds added safe time.
								_deathTimer = Mathr.Max(0, _deathTimer - 0.75f);
								_score++;
								_levelScore++;
								UpdateScore();

								if (_levelScore >= ScorePerLevel) {
									WinLevel();
								}
							}
						}
					} else {
						HoseSource.volume = Mathr.SeekLinear(HoseSource.volume, 0, RTime.Delta * 10);
					}

					break;
			}
		}

		private Vector3 GetRandomFireSpot()
		{
			var lvl = CurrentLevel;
			int count = lvl.WindowPositions.Count;
			return lvl.WindowPositions[Random.Range(0, count)].position;
		}

		/// <summary>
		/// Drives toward xTarget at 400 units per second, slowing linearly inside 120 units down to
		/// a 5% floor: 60 units away gives 200, 3 units gives 20. Returns true and stops the drive
		/// animation once the truck is within 10 units of the target on the side it came from, or
		/// past it.
		/// </summary>
		private bool DriveTo(float xTarget)
		{
			float posX = Firetruck.Position3.x;

			float vel = xTarget - posX;
			bool dir = vel > 0;
			float mag = Mathr.Abs(vel);

			if (mag < 120) {
				vel = Mathr.Max(mag / (120), 0.05f) * Mathr.Sign(vel) * 400;
			} else {
				vel = Mathr.Sign(vel) * 400;
			}

			Firetruck.MoveX(vel);

			if ((dir ? Firetruck.Position3.x > xTarget - 10 : Firetruck.Position3.x < xTarget + 10)) {
				Firetruck.Stop();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Claims pointers only while Running, which starts dragging; in other states the base
		/// class decides.
		/// </summary>
		public override bool AssignPointer(InputPointer pointer)
		{
			if (_state == State.Running) {
				_dragging = true;
				return true;
			}
			return base.AssignPointer(pointer);
		}

		public override void ReleasePointer(InputPointer pointer)
		{
			// Stops dragging when no touch remains or the left mouse button is up.
			if (Input.touchCount <= 0 || !Input.GetMouseButton(0))
			{
				_dragging = false;
			}
			base.ReleasePointer(pointer);
		}
	}
}
