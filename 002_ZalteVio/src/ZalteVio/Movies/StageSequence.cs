/*
 * Plays a level-complete transition as a scene singleton. Show stores the calling mini-game and a
 * caption, and Update then steps through three states. In eases the transition handle's x from its
 * recorded start; on finishing it plays the fireworks sound and calls the game's NextLevel. Wait
 * spawns fireworks on an interval and then calls OnFadeIn. Out eases the handle using the mirrored
 * start, after which Done hides it, calls Continue and deactivates this object. One timer field is
 * shared by all three states.
 */
using System.Collections.Generic;
using UnityEngine;
using Rapid;
using Rapid.Unity;
using Rapid.Unity.Localization;

namespace ZalteVio.Movies {
	public class StageSequence : MonoExtended {
		public enum State { In, Wait, Out }

		public List<PoolReference> Fireworks;
		public Transform TransitionHandle;
		public TextMesh LevelWinText;
		public float FireworkInterval = 0.4f;
		public float FireWorksZ = -50.0f;
		public float TransitionSpeed = 1.0f;

		MiniGame _sender;

		State _state;

		float _fireworkTimer;
		int _counter;

		float _transitionStart;
		float _transitionTimer;
		public AudioSource FireworksSound;

		public static StageSequence Instance = null;

		protected override void Awake() {
			base.Awake();
			Instance = this;
			for (int i=0; i<Fireworks.Count; i++) {
				Fireworks[i].Initialize(null);
			}
			// Captured before anything moves the handle; In and Out both ease relative to this x.
			_transitionStart = TransitionHandle.localPosition.x;
			SetActive(false);
		}

		void Update() {
			switch (_state) {
			case State.In:
				_transitionTimer += TransitionSpeed * RTime.SmoothDelta;
				if (_transitionTimer >= 1.0f) { //1 has been reached
					// Setting the timer to 2 reuses it as the Wait countdown, so fireworks run
					// until two units of RTime.Delta have elapsed.
					_transitionTimer = 2.0f;
					_state = State.Wait;
					FireworksSound.Play();
					_sender.NextLevel();
				}
				else {
					var pos = TransitionHandle.localPosition;
					pos.x = EaseMath.CircInOut(_transitionTimer, _transitionStart, 0);
					TransitionHandle.localPosition = pos;
				}
				break;
			case State.Wait:
				RunFireworks();
				_transitionTimer -= RTime.Delta;
				if (_transitionTimer <= 0) {
					_state = State.Out;
					// Out counts from 1 down to 0 at three quarters of TransitionSpeed, so with a
					// speed of 1 it takes about 1.33 time units.
					_transitionTimer = 1.0f;
					_sender.OnFadeIn();
				}
				break;
			case State.Out:
				_transitionTimer -= TransitionSpeed * 0.75f * RTime.SmoothDelta;
				if (_transitionTimer <= 0) {
					Done();
				}
				else {
					var pos = TransitionHandle.localPosition;
					pos.x = EaseMath.CircInOut(_transitionTimer, -_transitionStart, 0);
					TransitionHandle.localPosition = pos;
				}
				break;
			}
		}

		public void Show(MiniGame sender, string text) {
			_sender = sender;
			_state = State.In;
			_fireworkTimer = 0;
			LevelWinText.text = text;
			TransitionHandle.gameObject.SetActive(true);
			SetActive(true);
		}

		public void Show(MiniGame sender, int level) {
			Show(sender, LanguageDatabase.GetText("Level") + " " + level);
		}

		public void Show(MiniGame sender, int level, int score) {
			Show(sender, LanguageDatabase.GetText("Level") + " " + level + "\n" + LanguageDatabase.GetText("Score") + " " + score);
		}

		void Done() {
			TransitionHandle.gameObject.SetActive(false);
			_transitionTimer = 0;
			_sender.Continue();
			SetActive(false);
		}

		public void RunFireworks() {
			// Adding the interval rather than resetting keeps spacing steady when a frame
			// overshoots; because Show zeroes the timer, the first firework spawns at once.
			_fireworkTimer -= RTime.Delta;
			if (_fireworkTimer <= 0) {
				_fireworkTimer += FireworkInterval;
				SpawnFirework();
			}
		}

		void SpawnFirework() {
			float width = Screen.width * 0.3f;
			// Spawns just below the bottom edge, within the middle 60 percent of the screen width;
			// _counter cycles through the pools so each is used in turn.
			Fireworks[_counter++].Spawn(new Vector3(UnityEngine.Random.Range(-width, width), -Screen.height * 0.5f - 50, FireWorksZ));
			if (_counter >= Fireworks.Count) {
				_counter = 0;
			}
		}
	}

}
