/*
 * Plays a trophy screen as a three-state sequence driven from Update: In eases TransitionHandle
 * along x, Wait launches fireworks, and Out eases it back. A game starts it with Show. The
 * sequence then calls the sender's NextLevel when In ends, OnFadeIn when Wait ends and Continue
 * when Out ends, and finally hides itself. Awake publishes the instance through the static
 * Instance field.
 */
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using System.Collections.Generic;
using UnityEngine;
namespace ZalteVio.Movies
{
    public class StageTrophy : MonoExtended
    {

        private MiniGame _sender;
        public static StageTrophy Instance = null;

        public enum State
        {
            In,
            Wait,
            Out
        }

        private State _state;

        private float _fireworkTimer;
        private int _counter;

        public List<PoolReference> Fireworks;
        public float FireworkInterval = 0.4f;
        public float FireWorksZ = -50;

        public Transform TransitionHandle;
        private float _transitionStart;
        private float _transitionTimer;
        public float TransitionSpeed = 1.0f;

        public AudioSource FireworksSound;
        public SpriteEdit TropySprite;
        protected override void Awake()
        {
            base.Awake();

            Instance = this;

            for (int i = 0; i < Fireworks.Count; ++i)
            {
                Fireworks[i].Initialize();
            }

            // The x recorded here serves every run: In eases with it and Out with its negation.
            _transitionStart = TransitionHandle.localPosition.x;
            SetActive(false);
        }

        void Update()
        {
            switch (_state)
            {
                case State.In:
                    // The timer climbs from 0 to 1 at TransitionSpeed per second, so at speed 1
                    // the slide takes about a second.
                    _transitionTimer += TransitionSpeed * RTime.SmoothDelta;

                    if (_transitionTimer >= 1.0f)
                    {
                        _transitionTimer = 2.0f; // Making sure it doesnt go back in after 1
                        // Wait counts the timer down from 2 with RTime.Delta, giving about two
                        // seconds of fireworks before Out.
                        _state = State.Wait;
                        FireworksSound.Play();
                        _sender.NextLevel();
                        
                    }
                    else
                    {
                        Vector3 pos = TransitionHandle.localPosition;
                        pos.x = EaseMath.CircInOut(_transitionTimer, _transitionStart, 0.0f);
                        TransitionHandle.localPosition = pos;
                    }
                    break;

                case State.Wait:

                    RunFireworks();

                    _transitionTimer -= RTime.Delta;
                    if (_transitionTimer <= 0)
                    {
                        _state = State.Out;
                        _transitionTimer = 1.0f;
                        _sender.OnFadeIn();
                    }

                    break;

                case State.Out:

                    // Out runs at three quarters of TransitionSpeed; at speed 1 the countdown from
                    // 1 to 0 takes about 1.33 seconds.
                    _transitionTimer -= TransitionSpeed * 0.75f * RTime.SmoothDelta;
                    if (_transitionTimer <= 0.0f)
                    {
                        Done();
                    }
                    else
                    {
                        Vector3 pos = TransitionHandle.localPosition;
                        pos.x = EaseMath.CircInOut(_transitionTimer, -_transitionStart, 0.0f);
                        TransitionHandle.localPosition = pos;
                    }
                    break;
            }
        }

		#region Show
		
		/// <summary>
		/// ID 0 picks Brons, 1 Silver and any other value Guld; only ID 2 leaves TransitionHandle's
		/// active state unchanged.
		/// </summary>
		void Show2(MiniGame sender, int TrophyID)
		{
			_sender = sender;
			_state = State.In;
			// A zero timer makes the first firework launch on the first Wait frame.
			_fireworkTimer = 0.0f;
            if (TrophyID == 0)
                TropySprite.spriteTypeID = "Brons";
            else if (TrophyID == 1)
                TropySprite.spriteTypeID = "Silver";
            else
                TropySprite.spriteTypeID = "Guld";
            TropySprite.Initialize();
			if ( TrophyID != 2 )
				TransitionHandle.gameObject.SetActive(true);

			SetActive(true);
		}

        public void Show(MiniGame sender, int level)
        {
            Show2(sender, level);
        }

        void Done()
        {
            // Hiding the handle and zeroing the timer let the next Show start In from the
            // beginning.
            TransitionHandle.gameObject.SetActive(false);
            _transitionTimer = 0.0f;
            _sender.Continue();
            SetActive(false);
        }

        #endregion
        #region Methods

        public void RunFireworks()
        {
            _fireworkTimer -= RTime.Delta;
            if (_fireworkTimer <= 0.0f)
            {
                // Adding rather than assigning keeps the interval cadence even when a frame
                // overshoots the timer.
                _fireworkTimer += FireworkInterval;
                SpawnFirework();
            }
        }

        void SpawnFirework()
        {
            // x is random within 30% of the screen width either side. Pools are used in turn, and
            // Show never resets _counter, so a new run continues where the last one stopped.
            float size = Screen.width * 0.3f;

            Fireworks[_counter++].Spawn(new Vector3(UnityEngine.Random.Range(-size, size), -Screen.height * 0.5f - 50.0f, FireWorksZ));

            if (_counter >= Fireworks.Count)
            {
                _counter = 0;
            }
        }

        #endregion
    }
}
