/*
 * Runs the end-of-game score screen. Show stores the final score and the game to return to, picks
 * the prize tier and starts a fade. Update then steps through a state machine. FadeIn waits for
 * the fade, hides the game and shows this screen. Count ticks the displayed score up to the total,
 * and holding the mouse skips ahead. Done plays fireworks for a while. A click starts another fade
 * into PlayAgain, whose end calls ReturnToGame to reset and restart the stored game.
 */
using UnityEngine;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Unity.Behaviours;
using Rapid;

namespace ZalteVio.Movies
{
	public class EndScreen : MonoExtended, IGuiEventReciever
	{
		public enum State
		{
			FadeIn,
			Count,
			Done,
			PlayAgain
		}
		/// <summary>
		/// Hides the base class's Instance and is set in Awake, so it points at the most recently
		/// awoken EndScreen.
		/// </summary>
		public new static EndScreen Instance;
		private State _state;
		// A Referene to the background
		public SpriteQuad BgQuad;
		public GameObject Bg;
		// Prizes
		public GameObject Bronze;
		public GameObject Silver;
		public GameObject Gold;
		// The score given per prize
		 public int BronzeScore = 300;
		 public int SilverScore = 600;
		// Score Text
		public TextMesh ScoreText;
		// The total score we get
		private int _totalScore;
		// The current score text
		private int _score;
		// Timer to increment the score
		private float _timer;
		// Time to hold down before we jump to the end
		private float _holdTimer;
		// How much we need
		private float _interval = .025f;
		// Speed multiplier for the count
		private float _timerScale = 1.0f;
		private MiniGame _returnGame;
		// Fireworks timer
		private float _fireworksTimer;

		// Where the score text should be on screen
		public float ScoreY;

		// Sky background
		public RepeatingUVQuad SkyBackground;
		public TextureResourced SkyRes;

		public Vector2 BronzePos;
		public Vector2 SilverPos;
		public Vector2 GoldPos;

		// Sounds
		public AudioSource ApplauseSound;
		public AudioSource ScoreCountSound;

		protected override void Awake()
		{
			base.Awake ();

			Instance = this;

			SetActive(false);
		}

		public override void SetActive (bool active)
		{
			base.SetActive (active);

			Bg.SetActive(active);

			if(active)
			{
				AppUtils.CoverScreenX(BgQuad, Camera.main);

				// Score text pos
				Vector3 pos = ScoreText.transform.localPosition;
				// Positions are stored as fractions of the background height, so they are applied
				// only after CoverScreenX has sized the background to the current camera.
				pos.y = ScoreY*BgQuad.Height;
				ScoreText.transform.localPosition = pos;

				// Prizes pos
				pos = (Vector3)BronzePos * BgQuad.Height;
				Bronze.transform.localPosition = pos;
				pos = (Vector3)SilverPos * BgQuad.Height;
				Silver.transform.localPosition = pos;
				pos = (Vector3)GoldPos * BgQuad.Height;
				Gold.transform.localPosition = pos;

				// Loads the sky texture only on first display; later activations reuse it.
				if(!SkyRes.Loaded)
				{
					SkyRes.LoadResource();
				}
				SkyBackground.SetActive(true);

				AppUtils.CoverScreen(SkyBackground);
			}

			else
			{
				// Hiding the screen silences the count sound, even if the hide happens in the
				// middle of counting.
				ScoreCountSound.Stop();
			}
		}

		private void Update()
		{
			// Scrolls the sky in every state, even while the screen content is hidden during
			// FadeIn.
			Vector2 uv = SkyBackground.UVOffset;
			uv.x -= RTime.SmoothDelta * .01f;
			SkyBackground.UVOffset = uv;

			switch(_state)
			{
			case State.FadeIn:
				// Waits for the fade-in to finish so the game is cleared and swapped for this
				// screen while the screen is covered.
				if(!MovieApp.Instance.Fader.IsPlaying)
				{
					MovieApp.Instance.Fader.Out();
					MovieApp.Instance.Fader.DisableWhenDone = true;
					_returnGame.ClearGame();
					_returnGame.SetActive(false);


					SetActive(true);
					_state = State.Count;
				}
				break;
			case State.Count:
				// Counting holds off until the fade-out has finished.
				if(MovieApp.Instance.Fader.IsPlaying)
					return;

				if(!ScoreCountSound.isPlaying)
				{
					ScoreCountSound.Play();
					// Pitch follows the count speed, so a scale of 2.5 plays at pitch 3.5.
					ScoreCountSound.pitch = 1f + (_timerScale*1f);
				}
				_timer+=RTime.Delta * _timerScale;
				if(_timer>=_interval)
				{
					// Subtracting keeps leftover time, but at most one point is added per frame.
					_timer-=_interval;
					_score++;
					UpdateScoreText();
					if(_score>=_totalScore)
					{
						DoneCounting();
					}
				}
				if(Input.GetMouseButton(0))
				{
					_holdTimer+=RTime.Delta;
					// Holding the button for 0.3 s jumps straight to the final score.
					if(_holdTimer>=.3f)
					{
						DoneCounting();
					}
				}

				else
				{
					_holdTimer = 0;
				}
				break;

			case State.Done:
				// RunFireworks is called every frame until the timer set in DoneCounting runs out.
				if(_fireworksTimer > 0)
				{
					_fireworksTimer -= RTime.Delta;
					StageSequence.Instance.RunFireworks();
				}
				break;
			case State.PlayAgain:
				if(!MovieApp.Instance.Fader.IsPlaying)
				{
					ReturnToGame();
				}
				break;
			}
		}

		private void UpdateScoreText()
		{
			ScoreText.text = _score.ToString("000");
		}

		public void RewardPrize(int level)
		{
			// Exactly one prize object is shown for levels 1–3; any other level hides all three
			// and grants nothing.
			Bronze.SetActive(level == 1);
			Silver.SetActive(level == 2);
			Gold.SetActive(level == 3);

			switch(level)
			{
			case 1:
				// Win Bronze Star
				PrizeScreen.RewardBronze();
				break;
			case 2:
				// Win Silver Star
				PrizeScreen.RewardSilver();
				break;
			case 3:
				// Win Gold Star
				PrizeScreen.RewardGold();
				break;
			}
		}

		
		public void Show(int totalScore, MiniGame game)
		{
			_totalScore = totalScore;
			_returnGame = game;
			// With a 250 total, the scale is 2.5 and each point takes 0.025/2.5 = 0.01 s. Any
			// total from 10 to 1000 therefore counts in about 2.5 s; outside that range the clamp
			// makes the count slower or faster.
			_timerScale = Mathr.Clamp(((float)totalScore/100f), .1f, 10f);
			
			// These copies from the game override the inspector defaults before they are used to
			// pick the tier below.
			BronzeScore = game.BronzeScore;
			SilverScore = game.SilverScore;
			
			_holdTimer = 0;
			_timer = 0;
			_score = 0;
			_state = State.FadeIn;
			
			UpdateScoreText();

			// With thresholds of 300 and 600, a total of 450 is above 300 and at most 600, so it
			// earns level 2 (silver).
			RewardPrize(totalScore <= BronzeScore ? 1 : totalScore <= SilverScore ? 2 : 3);

			MovieApp.Instance.Fader.In();
			MovieApp.Instance.Fader.DisableWhenDone = false;
			// Only the object is enabled here so Update can run; the screen content is shown
			// later, in the FadeIn state.
			gameObject.SetActive(true);
		}

		// Sets it to the done state
		private void DoneCounting()
		{
			_state = State.Done;
			_score = _totalScore;
			UpdateScoreText();
			
			// The fireworks last five fireworks intervals.
			_fireworksTimer = StageSequence.Instance.FireworkInterval*5;
			
			StageSequence.Instance.FireworksSound.Play();
			ApplauseSound.Play();
			ScoreCountSound.Stop();

			PrizeScreen.CheckBonus();
		}

		// Return game
		public void ReturnToGame()
		{
			ScoreCountSound.Stop();
			
			// The screen is hidden before the game is reset and started, so the two are never
			// active together.
			SetActive(false);

			_returnGame.ResetGame();
			_returnGame.StartGame();

			MovieApp.Instance.Fader.Out();
			MovieApp.Instance.Fader.DisableWhenDone = true;
		}

		public void OnClick (IGuiClickable sender, WorldPointer pointer)
		{
			// Clicks are ignored during any fade, so PlayAgain cannot start twice.
			if(MovieApp.Instance.IsFading)
			{
				return;
			}
			ScoreCountSound.Stop();
			
			MovieApp.Instance.Fader.In();
			MovieApp.Instance.Fader.DisableWhenDone = false;
			_state = State.PlayAgain;

			PrizeScreen.CheckBonus();
		}

		public void OnSnap (ScrollList sender)
		{
		}

		public void OnSubmit (TextInput sender)
		{
		}
	}
}
