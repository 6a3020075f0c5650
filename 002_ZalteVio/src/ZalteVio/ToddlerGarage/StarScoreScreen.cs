/*
 * Runs a star reward screen that saves the new star total right away but shows the old total, then
 * counts it up on screen. Show starts a state machine: Start waits one second, then Count spawns
 * the requested stars evenly spaced, then Wait idles. Each frame, every active pooled star moves
 * along the curve by its own progress value. A star that reaches the end adds one to the shown
 * count, plays a sound and an effect, and despawns. Hide plays the bank animation's second clip
 * and deactivates the screen when it stops.
 */
using UnityEngine;
using System.Collections.Generic;
using Rapid;
using Rapid.Unity;

namespace ZalteVio.ToddlerGarage {
	public class StarScoreScreen : MonoExtended {

		public static StarScoreScreen Instance = null;
		
		public PoolReference StarPool;
		public AudioReference StartSound;
		public AudioReference AddCountSound;
		public ParticleType GetStarEffect;
		public BezierCurveTweener2 AnimationCurve;
		public TextMesh CountText;
		public Transform StartAnchor;
		public Transform EndAnchor;
		public EaseAnimator2 BankAnim;
		public float AnimationSpeed = 2;
		public int AddStarCount;
		
		private int _starPoints;
		private int _counter;
		private float _spawnTimer;
		private State _state;
		
		/// <summary>
		/// SpawnStar and the zero-count path both reset the timer before entering Wait, so this
		/// turns true two seconds after the last spawn.
		/// </summary>
		public bool IsDone { get { return _state == State.Wait && _spawnTimer > 2;} }
		public bool ShouldHide { get { return !BankAnim.IsPlaying;} }
		public bool Hiding { get { return _state == State.Hide; } }
		
		public override void SetActive (bool active)
		{
			// Despawns any stars still in flight, so none are left over at the next Show.
			if (!active) StarPool.ResetPool();
			base.SetActive (active);
		}
		
		public void Show(int addStarCount) {
			AddStarCount = addStarCount;
			_starPoints = PlayerPrefs.GetInt ("StarsCollected");
			// The saved total includes the new stars at once; only the displayed number is
			// animated up from the old value.
			PlayerPrefs.SetInt ("StarsCollected", _starPoints + addStarCount);
			CountText.text = _starPoints.ToString ("0000");
			BankAnim.Play (0);
			_counter = 0;
			_spawnTimer = 0;
			_state = State.Start;
			SetActive (true);
		}
		
		public void Hide() {
			_state = State.Hide;
			BankAnim.Play (1);
		}
		
		public void Init() {
			Instance = this;
		}
		
		protected override void Awake ()
		{
			base.Awake ();
			
			StarPool.Initialize();
			StartSound.Initialize();
			AddCountSound.Initialize();
			GetStarEffect.Initialize();
			Init();
		}
		
		void SpawnStar() {
			_spawnTimer = 0;
			_counter++;
			StarPool.Spawn(StartAnchor.position);
			StartSound.Play ();
			// Spawning stops once the requested count is reached; a count of 0 never reaches
			// this method.
			if (_counter >= AddStarCount) {
				_state = State.Wait;
			}
		}
		
		void Update() {
			_spawnTimer += Rapid.RTime.Delta;
			switch(_state) {
			case State.Start:
				if (_spawnTimer > 1.0f) {
					_spawnTimer = 0;
					_state = State.Count;
				}
			break;
			
			case State.Count:
				if (AddStarCount == 0) {
					_spawnTimer = 0;
					_state = State.Wait;
				} else if (_spawnTimer > (1.0f / AddStarCount) * 2) {
					SpawnStar ();
				}
			break;
			
			case State.Wait:
				
			break;
			
			case State.Hide:
				if (!BankAnim.IsPlaying) {
					SetActive (false);
					// Returning skips the star animation once the screen is deactivated.
					return;
				}
			break;
			}
			
			float df = RTime.SmoothDelta;
			List<IPooled> ips = StarPool.PoolHandle.GetAllObjects ();
			for (int i = 0; i < ips.Count; i++) {
				ScoreStar star = ips[i] as ScoreStar;
				if (!star.Active) continue;
				// Progress runs from 0 to 1 at AnimationSpeed per second; at the default of 2, a
				// star flies for 0.5 s.
				star.Animated += df * AnimationSpeed;
				if (star.Animated >= 1) {
					AddCountSound.Play ();
					_starPoints++;
					CountText.text = _starPoints.ToString ("0000");
					
					Vector3 pos = EndAnchor.position;
					// Moving the effect 5 units lower in z puts it in front of the counter.
					pos.z -= 5;
					GetStarEffect.Spawn (pos);
					star.DeSpawn ();
				} else {
					AnimationCurve.Animate (star.transform, transform.position.z, star.Animated);
				}
			}
		}
	
		public enum State {
			Start,
			Count,
			Wait,
			Hide
		}
	}
}
