/*
 * Runs a driving mini-game on a scrolling road. SetActive loads the level prefab chosen by
 * QueuedLevel and resets the run, then holds the road nearly still for three seconds before
 * setting cruising speed. Each Update turns road speed into distance that drives the spawn timers
 * for props, puddles or collidables, stars and birds; it also ticks the race clock, wipes mud off
 * the view and applies steering to the camera and background. LateUpdate removes objects that pass
 * behind the camera, turns props toward it, collects stars in reach and starts mud splashes.
 * Collecting ScorePerLevel stars calls Win, and the ending sequence later calls Quit, which clears
 * the tracked lists, unloads the level and returns to the garage screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalteVio.Movies;
using Rapid;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Behaviours;
using Rapid.Unity.Gui;
using UnityEngine;

namespace ZalteVio.ToddlerGarage
{
	public class DrivingGame : MonoExtended, IPointerHandler
	{
		/// <summary>
		/// Assigned in Awake, so it holds the instance that woke most recently.
		/// </summary>
		public static DrivingGame Instance = null;
		/// <summary>
		/// Stars needed to win, and also the divisor for the progress bar, so 10 stars puts the
		/// marker halfway.
		/// </summary>
		const int ScorePerLevel = 20;

		/// <summary>
		/// Each UpdateGyroRotation call moves the smoothed attitude 20% of the way toward the new
		/// gyro reading.
		/// </summary>
		const float lowPassFilterFactor = 0.2f;
		static readonly Quaternion landscapeRight = Quaternion.Euler(0, 0, 90);
		static readonly Quaternion landscapeLeft = Quaternion.Euler(0, 0, -90);
		static readonly Quaternion upsideDown = Quaternion.Euler(0, 0, 180);

		/// <summary>
		/// Steering drives its local X position and Y rotation, and droppings and splashes are
		/// parented to it so they move with the view.
		/// </summary>
		public Transform CameraTransform;

		/// <summary>
		/// Road target speed used by SetSpeed(1); FastSpeed below is used by SetSpeed(2).
		/// </summary>
		public float NormalSpeed = 1.8f;

		public float FastSpeed = 2.4f;

		public ColorTweener Fadeout;
		/// <summary>
		/// Counts real seconds after the car stops at the goal; the celebration starts in the frame
		/// it passes 2.
		/// </summary>
		float _winTimer = 0;

		DriverLevel _currentLevel;
		GameObject _loadedRoot;

		public string[] LevelPaths;

		Transform _startRoot;
		Transform _goalRoot;

		public SpriteRenderer GarageSprite;

		/// <summary>
		/// -1 before activation, 0 during the three-second start hold, and 2 once racing; steering
		/// only updates while this is above 1.
		/// </summary>
		int _openingState = -1;

		/// <summary>
		/// Road distance still to drive after winning: it is 100 while racing, Win sets it to 7.8,
		/// and Update subtracts each frame's travel. Steering stops once it falls to 1 or less.
		/// </summary>
		float _goalDistance = 100;

		float _runTimer;
		/// <summary>
		/// Last whole second written to TimerTextCounter, so the text is rebuilt only when the
		/// second changes.
		/// </summary>
		int _runTimerSeconds;

		public TextMesh TimerTextCounter;

		float _startTimer = 0f;

		bool _won = false;

		/// <summary>
		/// Index into LevelPaths that SetActive(true) loads.
		/// </summary>
		public int QueuedLevel = 0;

		public PoolReference PropPool;

		public PoolReference PropPoolBuoyancy;
		public PoolReference PropPoolCollidable;

		/// <summary>
		/// Measured in road distance, scaled by the level's SpawnRateScale, not in seconds.
		/// </summary>
		public float SpawnInterval = 0.6f;
		float _spawnTimer = 0;
		List<IPooled> _spawnedObjects = new List<IPooled>(128);
		public PoolReference PuddlePool;

		List<IPooled> _spawnedPuddles = new List<IPooled>(128);
		float _puddleSpawnTimer;

		List<MudSplash> _splashes = new List<MudSplash>(8);
		/// <summary>
		/// -1 means idle. A splash sets it to 0, Update counts it up and puts it back to -1 after
		/// 0.85 s, and while it is positive no puddle can trigger another splash.
		/// </summary>
		float _splashTimer = -1f;

		public PoolReference StarPool;

		/// <summary>
		/// Road distance between star spawns.
		/// </summary>
		public float StarSpawnInterval = 2f;
		float _starSpawnTimer = 0;
		List<IPooled> _stars = new List<IPooled>(64);

		/// <summary>
		/// Pickup radius around a point 0.8 units in front of the camera; it is compared squared.
		/// </summary>
		public float PickupDist = 1.3f;
		public ParticleType StarParticles;

		public AudioReference ItemSound;

		public PoolReference BirdPool;

		/// <summary>
		/// Real seconds between birds. After each bird the timer restarts at a random value from 0
		/// to 8, so later birds arrive every 21 to 29 seconds.
		/// </summary>
		float _birdSpawnInterval = 29f;
		float _birdSpawnTimer;
		/// <summary>
		/// Each bird flies toward EndX = -x, so with the default it crosses from -16 to 16.
		/// </summary>
		public Vector3 BirdSpawnPos = new Vector3(-16f, 28.5f, 0f);

		public PoolReference BirdShitPool;

		public AudioReference MudSfx;
		List<BirdShit> _shits = new List<BirdShit>(8);

		public DrivingUi Ui;

		/// <summary>
		/// Eased toward a target of -1, 0 or 1 from the arrow keys; multiplied by TurnSpeed it
		/// gives the steering speed.
		/// </summary>
		float _turnMomentum;
		/// <summary>
		/// Steering position, kept within ±SteerMax by UpdateSteering and Steer.
		/// </summary>
		float _steerPos = 0;
		/// <summary>
		/// Follows the steering speed and sets the camera's yaw.
		/// </summary>
		float _smoothSteer = 0;

		public bool HasSteerControl = true;
		/// <summary>
		/// Converts _steerPos into steering-wheel Z degrees; with -10 and SteerMax 20 the wheel
		/// spans ±200 degrees.
		/// </summary>
		public float SteerToAngle = -10;
		/// <summary>
		/// Converts _steerPos into camera X; with 0.1, full steer of 20 shifts the camera 2 units
		/// sideways.
		/// </summary>
		public float SteerToX = 0.1f;
		public float SteerMax = 20;

		public float TurnSpeed = 50;
		public float TurnAccelleration = 10;
		/// <summary>
		/// Strength of the braking term UpdateSteering subtracts as _steerPos nears ±SteerMax; the
		/// term grows with the inverse of the remaining range.
		/// </summary>
		public float LimitSlowdown = 50;

		public float TurnToRotY = 0.15f; //Camera Steer angle local Y

		//---- background -----//
		public Transform Background;

		public float BackgroundDist = 70;

		public float BackgroundRotationFollow = 0.5f;

		public Vector2 BackgroundOffset = new Vector2();
		/// <summary>
		/// Only x is applied here: the background's X is the camera's steering offset times this
		/// factor.
		/// </summary>
		public Vector2 BackgroundFollow = Vector2.one;

		int _score = 0;

		public List<SpriteEdit> UiSprites;

		public Transform ProgressStartAnchor;
		public Transform ProgressEndAnchor;
		public Transform ProgressMarker;

		public EaseAnimator2 ProgressBarInAnimator;

		//---- trophy and winning ----//
		public GameObject TrophyRoot;

		public EaseAnimator2 TrophyAnimator;

		public float FireworkInterval = 0.4f;

		public TextMesh TimerText;

		float _quitTimer = 0;
		float _fireworkTimer = 0;
		int _fireWorkCounter = 0;

		public AudioSource FireworksSound;
		public List<PoolReference> Fireworks;
		public float FireWorksZ = -50;

		public Vector2 FireworkOffset = new Vector2();

		/// <summary>
		/// Fraction from 0 to 1 shown by the progress marker, eased toward _score / ScorePerLevel.
		/// </summary>
		float _scoreProgress = 0;

		/// <summary>
		/// Pools, particles and sounds are initialized once here, before any level spawns from
		/// them.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			Instance = this;
			PropPool.Initialize();
			PropPoolBuoyancy.Initialize();
			PropPoolCollidable.Initialize();

			PuddlePool.Initialize();
			StarPool.Initialize();
			StarParticles.Initialize();

			BirdPool.Initialize();
			BirdShitPool.Initialize();

			ItemSound.Initialize();
			MudSfx.Initialize();
		}

		void Start()
		{
		}

		public void InitializeGame()
		{
		}

		void OnDisable()
		{
		}

		public override void SetActive(bool active)
		{
			// The progress bar is rewound and disabled whether activating or not; the opening
			// phase replays it when the start hold ends.
			ProgressBarInAnimator.Play(0);
			ProgressBarInAnimator.SetPercent(0);
			ProgressBarInAnimator.enabled = false;
			Background.gameObject.SetActive(active);
			if (active)
			{
				// Frees leftovers from the previous session before the shared atlas and the level
				// load.
				Resources.UnloadUnusedAssets();
				if (!ResourceDatabase.Current.LoadSpriteAtlas("DriverShared"))
				{
					Debug.LogWarning("WTF");
				}
				Reset();

				Ui.DriveMode();

				// Must run before the next line, because the garage sprite path comes from
				// _currentLevel.
				LoadLevel(QueuedLevel);
				Ui.SetActive(true);
				GarageSprite.sprite = Resources.Load<UnityEngine.Sprite>(_currentLevel.GarageHousePath);
				// The road starts stopped; the opening state in Update keeps the target near zero
				// for three seconds.
				_currentLevel.Road.CurrentSpeed = 0f;
				SetSpeed(0);
				_openingState = 0;

				// The start marker is placed at a fixed point and parented to the road, so it
				// scrolls away once driving starts.
				_startRoot.position = new Vector3(0, 21.5f, 0);
				_startRoot.parent = _currentLevel.Road.transform;
				_startRoot.gameObject.SetActive(true);

				for (int i = 0; i < UiSprites.Count; i++)
				{
					UiSprites[i].TryInitialize();
				}
			}
			base.SetActive(active);
		}

		void UpdateScore()
		{
			// Eases the displayed progress toward the score fraction, with a step scaled by 0.075
			// of the smoothed frame time; 5 of 20 stars gives a target of 0.25.
			Mathr.SeekLinear(ref _scoreProgress, _score / (float) ScorePerLevel, RTime.SmoothDelta * 0.075f);

			ProgressMarker.localPosition = VMath.Lerp3(_scoreProgress, ProgressStartAnchor.localPosition, ProgressEndAnchor.localPosition);
		}

		/// <summary>
		/// Returns the per-run values, clock text, camera X and steering to their start values;
		/// spawned objects are cleared separately by ClearObjects.
		/// </summary>
		void Reset()
		{
			_won = false;
			_goalDistance = 100;
			_score = 0;

			_scoreProgress = 0;
			ProgressMarker.localPosition = ProgressStartAnchor.localPosition;

			_winTimer = 0;
			_startTimer = 0f;

			_runTimer = 0;
			_runTimerSeconds = 0;
			TimerTextCounter.text = "00";

			Vector3 pos = CameraTransform.localPosition;
			pos.x = 0;
			CameraTransform.localPosition = pos;

			_steerPos = 0;
			// Applies the zeroed steering to the camera, wheel and background at once instead of
			// waiting for the next frame.
			UpdateSteering();
		}

		/// <summary>
		/// ClearObjects runs first, so tracked instances are despawned before their pools are
		/// reset. After that the shared atlas, the garage sprite and the level are released.
		/// </summary>
		void Unload()
		{
			ClearObjects();
			PropPool.ResetPool();
			PropPoolBuoyancy.ResetPool();
			PropPoolCollidable.ResetPool();

			if (SpriteDatabase.Current.UnloadAtlas("DriverShared_bytes"))
			{
				Debug.Log("Unloaded DriverShared_bytes");
			}

			GarageSprite.transform.parent = null;
			if (GarageSprite.sprite != null)
			{
				UnityEngine.Sprite sprite = GarageSprite.sprite;
				GarageSprite.sprite = null;
				// The reference is cleared before Resources.UnloadAsset releases the sprite.
				Resources.UnloadAsset(sprite);
			}

			UnloadLevel();
		}

		/// <summary>
		/// Loads a prefab from Resources and returns a new instance of it.
		/// </summary>
		static GameObject LoadGameObject(string path)
		{
			GameObject go = Resources.Load<GameObject>(path);

			return Instantiate(go) as GameObject;
		}

		/// <summary>
		/// index must be valid for LevelPaths. The start and goal markers are instantiated on first
		/// use and reused across levels; they stay hidden until SetActive or Win shows them.
		/// </summary>
		public void LoadLevel(int index)
		{
			Reset();
			_loadedRoot = LoadGameObject(LevelPaths[index]);
			_currentLevel = _loadedRoot.GetComponent<DriverLevel>();
			_currentLevel.Load();
			_loadedRoot.SetActive(true);

			_currentLevel.WarmUp(_spawnedObjects, PropPool, PropPoolBuoyancy);
			
			if (_startRoot == null)
			{
				_startRoot = LoadGameObject("DriverLevels/DriverStart").transform;
			}
			if (_goalRoot == null)
			{
				_goalRoot = LoadGameObject("DriverLevels/DriverGoal").transform;
			}

			_startRoot.gameObject.SetActive(false);
			_goalRoot.gameObject.SetActive(false);

			Resources.UnloadUnusedAssets();
		}

		public void UnloadLevel()
		{
			// Returns early when no level is loaded, so it can run more than once.
			if (_loadedRoot == null)
			{
				return;
			}
			_currentLevel.Unload();
			Destroy(_loadedRoot);
			_currentLevel = null;
			_loadedRoot = null;

			Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// 0 stops the road, 1 sets NormalSpeed and 2 sets FastSpeed. Any other value leaves the
		/// target unchanged, and nothing happens when no level or road exists.
		/// </summary>
		public void SetSpeed(int level)
		{
			if (_currentLevel == null || _currentLevel.Road == null)
			{
				return;
			}
			switch (level)
			{
				case 0:
					_currentLevel.Road.TargetSpeed = 0;
					break;
				case 1:
					_currentLevel.Road.TargetSpeed = NormalSpeed;
					break;
				case 2:
					_currentLevel.Road.TargetSpeed = FastSpeed;
					break;
			}
		}

		public void Win()
		{
			// After winning, the car drives 7.8 more road units before Update stops it.
			_goalDistance = 7.8f;
			_won = true;

			Vector3 garageBasePos = new Vector3(-6.848858f, 20.41121f, 10.07407f);
			// The garage is parented to the road so it scrolls into view; the position is set
			// after parenting, so it lands at this world point.
			GarageSprite.transform.SetParent(_currentLevel.Road.transform);
			GarageSprite.transform.position = garageBasePos;
			GarageSprite.gameObject.SetActive(true);

			_goalRoot.position = new Vector3(0, 20.05602f, 11.20225f);
			// The goal's up axis points from the world origin through its own position.
			_goalRoot.transform.up = _goalRoot.position.normalized;
			_goalRoot.parent = _currentLevel.Road.transform;
			_goalRoot.gameObject.SetActive(true);
		}

		/// <summary>
		/// Despawns and detaches every entry, then empties the list.
		/// </summary>
		void ClearList(IList<IPooled> objs)
		{
			for (int i = 0; i < objs.Count; i++)
			{
				objs[i].DeSpawn();
				objs[i].transform.parent = null;
			}

			objs.Clear();
		}

		void ClearObjects()
		{
			for (int i = 0; i < _shits.Count; i++)
			{
				_shits[i].DeSpawn();
				_shits[i].transform.parent = null;
			}
			_shits.Clear();

			for (int i = 0; i < _splashes.Count; i++)
			{
				_splashes[i].DeSpawn();
				_splashes[i].transform.parent = null;
			}
			_splashes.Clear();

			ClearList(_spawnedObjects);
			ClearList(_spawnedPuddles);
			ClearList(_stars);

			// The garage goes back under this object and is hidden until Win shows it again.
			GarageSprite.transform.parent = transform;
			GarageSprite.gameObject.SetActive(false);
		}

		/// <summary>
		/// Clears objects, unloads the level, tells the garage screen, fades out and deactivates.
		/// TrophyRoot is hidden first so it doesn't stay on the garage screen.
		/// </summary>
		public void Quit()
		{
			TrophyRoot.SetActive(false);
			ClearObjects();
			_quitTimer = 0f;
			Unload();
			ToddlerGarageApp.Instance.GarageScreen.FromDriver();
			
			Fadeout.Out();
			Fadeout.DisableWhenDone = true;
			SetActive(false);
			
			Debug.Log("Quit");
		}

		void SpawnProp()
		{
			// Spawned objects go into the tracked lists so LateUpdate can remove them and
			// ClearObjects can despawn them.
			_spawnedObjects.Add(_currentLevel.SpawnProp(PropPool, PropPoolBuoyancy));
		}

		void SpawnMudPuddle()
		{
			IPooled obj = _currentLevel.SpawnPuddle(PuddlePool);
			_spawnedPuddles.Add(obj);
		}

		void SpawnStar()
		{
			IPooled obj = _currentLevel.SpawnItem(StarPool);
			_stars.Add(obj);
		}

		void SpawnBird()
		{
			// The bird gets the droppings pool, and its end X mirrors the spawn X.
			Bird bird = BirdPool.SpawnGet<Bird>(BirdSpawnPos);
			bird.Poop = BirdShitPool;
			bird.EndX = -BirdSpawnPos.x;
		}
		
		/// <summary>
		/// A dropping more than 0.8 units sideways from the camera misses and returns false. On a
		/// hit it sticks to the camera, plays the mud sound and takes away one star, never going
		/// below zero. With the camera at x 1.0, a dropping at 1.5 hits and one at 2.0 misses.
		/// </summary>
		public bool ShitDropped(BirdShit shit)
		{
			Vector3 shitPos = shit.Position3;
			Vector3 camPos = CameraTransform.position;
			if (Mathr.Abs(shitPos.x - camPos.x) > 0.8f)
			{
				return false;
			}
			else
			{
				_shits.Add(shit);
				shit.transform.parent = CameraTransform;

				MudSfx.Play();
				if (_score > 0)
				{
					_score--;
				}

				return true;
			}
		}

		/// <summary>
		/// Same hit rule and penalty as ShitDropped, applied to a mud splash.
		/// </summary>
		public bool MudSplashed(MudSplash splash)
		{
			Vector3 userpos = splash.Position3;
			Vector3 camPos = CameraTransform.position;
			if (Mathr.Abs(userpos.x - camPos.x) > 0.8f)
			{
				return false;
			}
			else
			{
				_splashes.Add(splash);
				splash.transform.parent = CameraTransform;
				MudSfx.Play();
				if (_score > 0)
				{
					_score--;
				}
				return true;
			}
		}

		static Quaternion ConvertRotation(Quaternion q)
		{
			// Negating z and w converts the gyroscope's right-handed attitude into Unity's
			// left-handed space.
			return new Quaternion(q.x, q.y, -q.z, -q.w);
		}

		/// <summary>
		/// Maps the screen orientation to a Z rotation, falling back to identity for any other
		/// orientation.
		/// </summary>
		static Quaternion GetScreenRotation()
		{
			if (Screen.orientation == ScreenOrientation.Portrait)
			{
				return Quaternion.identity;
			}
			if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeLeft)
			{
				return landscapeLeft;
			}
			if (Screen.orientation == ScreenOrientation.LandscapeRight)
			{
				return landscapeRight;
			}
			if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
			{
				return upsideDown;
			}
			return Quaternion.identity;
		}

		Quaternion _gyroRot = Quaternion.identity;

		void UpdateGyroRotation(Gyroscope gyro)
		{
			_gyroRot = Quaternion.Slerp(_gyroRot, ConvertRotation(gyro.attitude), lowPassFilterFactor);
		}

		float CalculateZRoll(Quaternion sourceRot, Quaternion referenceRot)
		{
			// Removes the difference between the two forward directions, leaving only the roll
			// around forward. The Euler Z value is in degrees from 0 to 360.
			Quaternion adjRot = Quaternion.Inverse(Quaternion.FromToRotation(referenceRot * Vector3.forward, sourceRot * Vector3.forward));
			return (adjRot * sourceRot).eulerAngles.z;
		}

		public void ResetSteer()
		{
			_steerPos = 0;
		}

		/// <summary>
		/// Converts a wheel angle into steering units, applies as much as the ±SteerMax clamp
		/// allows and returns the unused angle. With SteerToAngle -10, SteerMax 20, _steerPos 18
		/// and angleAmount -50: amount is 5, newpos is 20, diff is 2, remain is 3, and -30 is
		/// returned. A zero angle decays momentum and returns 0.
		/// </summary>
		public float Steer(float angleAmount)
		{
			if (Mathr.IsZero(angleAmount))
			{
				Mathr.TendTo(ref _turnMomentum, 0, RTime.SmoothDelta * TurnAccelleration);
				return 0;
			}

			float amount = angleAmount / SteerToAngle; //Reverse Steering on Z is on X
			float oldpos = _steerPos;
			float newpos = Mathr.Clamp(oldpos + amount, -SteerMax, SteerMax);
			float diff = newpos - oldpos;
			float remain = amount - diff;
			_steerPos = newpos;

			return remain * SteerToAngle;
		}

		void Update()
		{
			//----- Speed Distance Based LOGIC ----- //

			float actualSpeed = _currentLevel.Road.CurrentSpeed * RTime.RealDelta;

			//---- Spawn Stuff based on actual speed -----//
			_spawnTimer += actualSpeed * _currentLevel.SpawnRateScale;
			// Spawn timers add up road distance, so spawning stops when the road stops.
			// Subtracting the interval keeps the remainder: 0.7 with an interval of 0.6 leaves
			// 0.1. At most one prop spawns per frame.
			if (_spawnTimer >= SpawnInterval)
			{
				_spawnTimer -= SpawnInterval;

				SpawnProp();
			}

			// In the editor, Space forces a win.
			if (Application.isEditor && Input.GetKeyDown(KeyCode.Space))
			{
				Win();
			}

			UpdateScore();

			//---- Game LOGIC taking place before round start 
			//---- Bring the Race to Speed!
			switch (_openingState)
			{
				case 0:
					// During the hold the target stays just above zero. After more than 3 real
					// seconds the state becomes 2 and the speed follows the UI fast toggle.
					_currentLevel.Road.TargetSpeed = 0.00001f;
					_startTimer += RTime.RealDelta;
					if (_startTimer > 3)
					{
						_openingState = 2;
						SetSpeed(Ui.IsSpeedFast ? 2 : 1);
						ProgressBarInAnimator.Play(0);
					}
					break;
				default:
					//---- For Race Time -----//
					_runTimer += RTime.Delta;
					// The clock shows two digits under a minute (7 s gives "07") and
					// minutes:seconds from 60 s (75 s gives "1:15").
					int sec = Mathr.FloorInt(_runTimer);
					if (sec != _runTimerSeconds)
					{
						_runTimerSeconds = sec;
						if (sec >= 60)
						{
							TimerTextCounter.text = (_runTimerSeconds / 60) + ":" + (_runTimerSeconds % 60).ToString("00");
						}
						else
						{
							TimerTextCounter.text = _runTimerSeconds.ToString("00");
						}
					}
					break;
			}

			//--- Transition between Ending and Normal Gameplay
			if (_won)
			{
				// The ending runs in stages: drive the remaining distance and stop, wait 2 s,
				// start the celebration, run fireworks until the quit timer reaches 3, play the
				// trophy's second animation until 4.8, then quit. The return skips the rest of the
				// frame once the level has been unloaded.
				_goalDistance -= actualSpeed;
				if (_goalDistance <= 0)
				{
					SetSpeed(0);
					if (_winTimer < 2)
					{
						_winTimer += RTime.RealDelta;
						// True only in the frame _winTimer crosses 2, because the outer check
						// stops it growing past that frame.
						if (_winTimer > 2)
						{
							ProgressBarInAnimator.Play(1);
							Ui.TurnOffRadio();

							Fadeout.In();
							Fadeout.SetActive(true);
							Fadeout.DisableWhenDone = false;
							FireworksSound.Play();
							TrophyRoot.SetActive(true);
							TrophyAnimator.Play(0);
							StringBuilder str = new StringBuilder();
							StringTools.FormatTimeSpan(str, _runTimer, "00", null, "00", null, "00", null, ':');
							TimerText.text = str.ToString();
						}
					}
					else if (_quitTimer < 4.8f)
					{
						_quitTimer += RTime.Delta;
						if (_quitTimer < 3f)
						{
							RunFireworks();
						}
						else
						{
							TrophyAnimator.Play(1);
						}
					}
					else
					{
						Quit();
						return;
					}
				}
			}
			else
			{
				// Obstacle source, in order of priority: the level's collidable pool, then mud
				// puddles, then the shared collidable pool when the level has a collidable sprite
				// sheet. All three share the puddle timer and list, and none of them spawns after
				// winning.
				if (_currentLevel.PropPoolCollidable.IsInitialized)
				{
					_puddleSpawnTimer += actualSpeed;
					if (_puddleSpawnTimer >= _currentLevel.PuddleSpawnInterval)
					{
						_puddleSpawnTimer -= _currentLevel.PuddleSpawnInterval;
						IPooled obj = _currentLevel.SpawnCollidable(_currentLevel.PropPoolCollidable);
						_spawnedPuddles.Add(obj);
					}
				}
				else if (_currentLevel.SpawnsPuddles)
				{
					_puddleSpawnTimer += actualSpeed;
					if (_puddleSpawnTimer >= _currentLevel.PuddleSpawnInterval)
					{
						_puddleSpawnTimer -= _currentLevel.PuddleSpawnInterval;
						SpawnMudPuddle();
					}
				}
				else if (_currentLevel.SpriteSheetCollidable != null)
				{
					_puddleSpawnTimer += actualSpeed;
					if (_puddleSpawnTimer >= _currentLevel.PuddleSpawnInterval)
					{
						_puddleSpawnTimer -= _currentLevel.PuddleSpawnInterval;
						IPooled obj = _currentLevel.SpawnCollidable(PropPoolCollidable);
						_spawnedPuddles.Add(obj);
					}
				}
				_starSpawnTimer += actualSpeed;
				if (_starSpawnTimer >= StarSpawnInterval)
				{
					_starSpawnTimer -= StarSpawnInterval;
					SpawnStar();
				}

				if (_currentLevel.SpawnsBirds)
				{
					_birdSpawnTimer += RTime.RealDelta;
					if (_birdSpawnTimer >= _birdSpawnInterval)
					{
						// Restarting at a random offset varies the spacing between birds.
						_birdSpawnTimer = UnityEngine.Random.Range(0f, 8f);
						SpawnBird();
					}
				}
			}
			//--- Go Through poop and wipe as threshold ----//
			float wipeSpeed = (Ui.IsUsingWhipers ? 0.3f : 0.01f) * RTime.Delta;
			// Wipe amount per second is 0.3 with the wipers on and 0.01 without. Whipe returns
			// true once a dropping is cleared, and i-- keeps the loop from skipping the entry that
			// shifts into its slot.
			for (int i = 0; i < _shits.Count; i++)
			{
				var shit = _shits[i];
				if (shit.Whipe(wipeSpeed))
				{
					_shits.RemoveAt(i);
					i--;
					shit.DeSpawn();
				}
			}
			for (int i = 0; i < _splashes.Count; i++)
			{
				var splash = _splashes[i];
				if (splash.Whipe(wipeSpeed))
				{
					_splashes.RemoveAt(i);
					i--;
					splash.DeSpawn();
				}
			}

			// Cooldown after a splash; see _splashTimer.
			if (_splashTimer >= 0)
			{
				_splashTimer += RTime.RealDelta;
				if (_splashTimer > 0.85f)
				{
					_splashTimer = -1;
				}
			}
			//------ Update Driving Control ------//
			if (_openingState > 1 && _goalDistance > 1) //Stop steering when Ending
			{
				// Steering only runs after the start hold and before the goal is nearly reached,
				// so the camera holds still for the ending.
				UpdateSteering();
			}
			// The difference between target and current speed is passed to the UI as acceleration.
			float acceleration = _currentLevel.Road.TargetSpeed - _currentLevel.Road.CurrentSpeed;
			Ui.UpdateSpeed(_currentLevel.Road.CurrentSpeed, acceleration, NormalSpeed, FastSpeed);
		}

		/// <summary>
		/// Momentum comes from the arrow keys in the editor and in desktop players; on phones the
		/// gyro is enabled and its attitude filtered on each call. Without steering control the
		/// momentum keeps its last value.
		/// </summary>
		void UpdateSteering()
		{
			if (HasSteerControl)
			{
				float targetMomentum = 0;
				if (Application.isEditor)
				{
					targetMomentum += Input.GetKey(KeyCode.LeftArrow) ? -1 : Input.GetKey(KeyCode.RightArrow) ? 1 : 0;
				}
				else
				{
					switch (Application.platform)
					{
						case RuntimePlatform.IPhonePlayer:
						case RuntimePlatform.Android:
							Gyroscope input = Input.gyro;
							if (!input.enabled)
							{
								input.enabled = true;
							}

							UpdateGyroRotation(input);
							float z = CalculateZRoll(_gyroRot, Quaternion.identity);
							break;
						case RuntimePlatform.OSXPlayer:
						case RuntimePlatform.WindowsPlayer:
							targetMomentum += Input.GetKey(KeyCode.LeftArrow) ? -1 : Input.GetKey(KeyCode.RightArrow) ? 1 : 0;
							break;
					}
				}
				Mathr.TendTo(ref _turnMomentum, targetMomentum, RTime.SmoothDelta * TurnAccelleration);
			}

			// Steering speed in steer units per second.
			float desiredSpeed = _turnMomentum * TurnSpeed;

			//Steering-Limit
			if (desiredSpeed < -0.001f)
			{
				// Braking near the limit: at _steerPos -18 with SteerMax 20, remange is -2 and mod
				// is -0.5, so full left momentum gives -50 + 25 = -25. At _steerPos 0 it gives
				// -47.5.
				float remange = Mathr.Min(-SteerMax - _steerPos, 0);
				if (!Mathr.IsZero(remange))
				{
					float mod = 1f / remange;
					desiredSpeed -= mod * LimitSlowdown * -_turnMomentum;
				}
			}
			else if (desiredSpeed > 0.001f)
			{
				float remange = Mathr.Max(SteerMax - _steerPos, 0);
				if (!Mathr.IsZero(remange))
				{
					float mod = 1f / remange;
					desiredSpeed -= mod * LimitSlowdown * _turnMomentum;
				}
			}
			// Zero speed relaxes the camera yaw back toward 0; otherwise the yaw follows the
			// steering speed.
			if (Mathr.IsZero(desiredSpeed))
			{
				Mathr.TendTo(ref _smoothSteer, 0, RTime.SmoothDelta * 7);
			} else
			{
				Mathr.SeekLinear(ref _smoothSteer, desiredSpeed, RTime.SmoothDelta * 90);
			}

			// Integrated over smoothed time and clamped again, because the braking term alone does
			// not stop overshoot.
			_steerPos = _steerPos + desiredSpeed * RTime.SmoothDelta;
			_steerPos = Mathr.Clamp(_steerPos, -SteerMax, SteerMax);

			if (HasSteerControl && Ui.SteeringWheel != null)
			{
				// The wheel angle is applied only while this game has steering control.
				Ui.SteeringWheel.localEulerAngles = new Vector3(0, 0, _steerPos * SteerToAngle);
			}

			Vector3 camPos = CameraTransform.localPosition;
			camPos.x = _steerPos * SteerToX;
			CameraTransform.localPosition = camPos;

			Vector3 camRot = CameraTransform.localEulerAngles;
			camRot.y = _smoothSteer * TurnToRotY;
			// Camera yaw follows steering speed rather than position, so it leans into turns and
			// straightens when steering stops.
			CameraTransform.localEulerAngles = camRot;

			Vector3 pos = Background.localPosition;
			// Background X follows the camera offset, scaled by BackgroundFollow.x.
			pos.x = _steerPos * SteerToX * BackgroundFollow.x;
			Background.localPosition = pos;
		}

		/// <summary>
		/// Runs after all Update calls in the frame. It culls and turns props, collects stars and
		/// tests puddles against reach points in front of the camera.
		/// </summary>
		void LateUpdate()
		{
			const float shitDist = 0.8f;
			const float splashDist = 1.8f;

			Vector3 camPos = CameraTransform.position;
			Vector3 camForward = CameraTransform.forward;

			// Stars are collected around a point 0.8 units ahead of the camera.
			Vector3 reachPos = camPos + camForward * shitDist;
			//--- Follow and despawn any spawned obstacles ----//
			for (int i = 0; i < _spawnedObjects.Count; i++)
			{
				IPooled spawned = _spawnedObjects[i];
				Vector3 upos = spawned.transform.position;

				// Props behind z -10 are removed. Those below y 17 keep their rotation, and the
				// rest turn horizontally toward the camera.
				if (upos.z < -10)
				{
					spawned.transform.parent = null;
					spawned.DeSpawn();
					_spawnedObjects.RemoveAt(i);
					i--;
				}
				else
				{
					//--- Lookat Camera ---//
					if (upos.y < 17)
					{
						continue;
					}
					Vector3 lookdir = (camPos - upos);
					lookdir.y = 0;
					spawned.transform.rotation = Quaternion.LookRotation(-lookdir, Vector3.up);
				}
			}
			// Comparing squared distances avoids a square root; PickupDist 1.3 gives 1.69.
			float pickupDistFlat = PickupDist * PickupDist;
			for (int i = 0; i < _stars.Count; i++)
			{
				IPooled star = _stars[i];
				Vector3 upos = star.transform.position;

				if (upos.z < -17)
				{
					star.DeSpawn();
					star.transform.parent = null;
					_stars.RemoveAt(i);
					i--;
				}
				else
				{
					Vector3 dist = reachPos - upos;
					if (dist.SqrMagnitude() <= pickupDistFlat)
					{
						star.DeSpawn();
						star.transform.parent = null;
						_stars.RemoveAt(i);
						i--;
						// The particles and sound play 1 unit farther along z than the star.
						upos.z += 1;

						StarParticles.Spawn(upos);
						ItemSound.Play(upos);
						_score++;
						// Equality means Win runs once, in the frame the 20th star is collected.
						if (_score == ScorePerLevel)
						{
							Win();
						}
					}
				}
			}
			//--- Follow and despawn puddles ---//
			bool isCollidableRotationFixed = _currentLevel.PropPoolCollidable.IsInitialized || (!_currentLevel.SpawnsPuddles);
			// Collidables from either pool are held at identity rotation each frame, while mud
			// puddles keep theirs. The hit distance is squared for the comparison below.
			float hitDist = (_currentLevel.HitDist * _currentLevel.HitDist);
			reachPos = camPos + camForward * splashDist;
			for (int i = 0; i < _spawnedPuddles.Count; i++)
			{
				IPooled puddle = _spawnedPuddles[i];
				Vector3 upos = puddle.transform.position;
				if (upos.z < -17)
				{
					puddle.DeSpawn();
					puddle.transform.parent = null;
					_spawnedPuddles.RemoveAt(i);
					i--;
				}
				else
				{
					if (isCollidableRotationFixed)
					{
						puddle.transform.rotation = Quaternion.identity;
					}
					// No splashes after winning or during the cooldown.
					if (_won || _splashTimer > 0)
					{
						continue;
					}
					// The puddle point is raised 1 unit and tested against a point 1.8 units ahead
					// of the camera.
					upos.y += 1f;
					Vector3 dist = reachPos - upos;
					if (dist.SqrMagnitude() <= hitDist)
					{
						// The splash comes from the level's pool, is parented to the camera and
						// starts the cooldown.
						IPooled splash = _currentLevel.MudSplashPool.GetObject();
						splash.transform.SetParent(CameraTransform, camForward);
						splash.Spawn();
						_splashes.Add(splash as MudSplash);
						_splashTimer = 0;
					}
				}
			}

			//--- Lookat the Goal

			if (_won)
			{
				// The garage turns around the vertical axis to face the camera.
				Transform garage = GarageSprite.transform;
				Vector3 gpos = garage.position;
				Vector3 dist = camPos - gpos;
				dist.y = 0;
				garage.rotation = Quaternion.LookRotation(-dist, Vector3.up);
			}
		}

		public bool AssignPointer(InputPointer pointer)
		{
			// Pointer input is handled only by the UI.
			if (Ui.AssignPointer(pointer))
			{
				return true;
			}

			return false;
		}

		public void ReleasePointer(InputPointer pointer)
		{
			Ui.ReleasePointer(pointer);
		}

		/// <summary>
		/// Counts down by frame time; on reaching zero it adds FireworkInterval back and spawns one
		/// firework, so at most one spawns per frame, about every 0.4 s.
		/// </summary>
		public void RunFireworks()
		{
			_fireworkTimer -= RTime.Delta;
			if (_fireworkTimer <= 0f)
			{
				_fireworkTimer += FireworkInterval;
				SpawnFirework();
			}
		}

		/// <summary>
		/// Takes the Fireworks pools in turn, wrapping to the first after the last. X is random
		/// within ±0.7 of the screen width plus the offset; Y is half the screen height plus 50
		/// below centre, plus the offset.
		/// </summary>
		void SpawnFirework()
		{
			float radius = Screen.width * 0.7f;
			Firework fw = Fireworks[_fireWorkCounter++].GetObject<Firework>();
			fw.transform.SetLayerRecursive(LayerMask.NameToLayer("VectorGraphics"));
			fw.GetComponent<SpriteEdit>().Initialize();
			fw.GetComponent<MeshRenderer>().enabled = true;
			fw.Spawn(new Vector3(UnityEngine.Random.Range(-radius, radius) + FireworkOffset.x, -Screen.height * 0.5f - 50 + FireworkOffset.y, FireWorksZ));
			// Raised by half after Spawn.
			fw.Speed *= 1.5f;
			if (_fireWorkCounter >= Fireworks.Count)
			{
				_fireWorkCounter = 0;
			}
		}

		/// <summary>
		/// Pointers are accepted only while the game is active and the component is enabled.
		/// </summary>
		public bool CanReceivePointers
		{
			get { return Active && enabled; }
		}
	}
}
