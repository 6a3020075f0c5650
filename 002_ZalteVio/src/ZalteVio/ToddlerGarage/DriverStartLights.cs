/*
 * Countdown for the start of a drive, stepped through states -1 to 4 by a timer that resets at
 * each change. After 1 second it beeps once and shows the red lights. The red lights then go off,
 * on and off again, and green appears about 2.98 seconds after enabling (1 + 0.269 + 0.718 + 0.269
 * + 0.720). Six seconds later the object deactivates itself. OnEnable resets everything, so
 * re-enabling restarts the sequence.
 */
using Rapid;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio.ToddlerGarage
{
	public class DriverStartLights : MonoExtended
	{
		private float _timer;
		private int _state;

		public AudioSource Beep;
		public GameObject GreenLights;
		public GameObject RedLights;

		private void OnEnable()
		{
			GreenLights.SetActive(false);
			RedLights.SetActive(false);
			_timer = 0;
			_state = -1;
		}

		private void Update()
		{
			// Uses RTime.Delta, not SmoothDelta. Setting _timer to 0 on each change drops any
			// overshoot from the frame that crossed the threshold.
			_timer += RTime.Delta;

			switch (_state)
			{
				case -1:
					if (_timer > 1f)
					{
						_state = 0;
						_timer = 0;

						Beep.Play();
						RedLights.SetActive(true);
					}
					break;
				case 0:
					if (_timer > 0.269f)
					{
						_state = 1;
						_timer = 0;

						RedLights.SetActive(false);
					}
					break;
				case 1:
					if (_timer > 0.718f)
					{
						_state = 2;
						_timer = 0;

						RedLights.SetActive(true);
					}
					break;
				case 2:
					if (_timer > 0.269f)
					{
						_state = 3;
						_timer = 0;

						RedLights.SetActive(false);
					}
					break;
				case 3:
					if (_timer > 0.720f)
					{
						_state = 4;
						_timer = 0;

						RedLights.SetActive(false);
						GreenLights.SetActive(true);
					}
					break;
				case 4:
					if (_timer > 6f)
					{
						this.SetActive(false);
					}
					break;
			}
		}
	}
}
