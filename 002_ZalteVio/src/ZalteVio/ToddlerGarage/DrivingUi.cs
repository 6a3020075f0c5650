/*
 * Runs the toddler car's dashboard. LinkParts looks up an interior prefab's children by name and
 * binds the steering wheel, rods, meters, lights and buttons. Clear drops those bindings so
 * another interior can be linked. Each frame, Update animates the siren, wipers and blinkers, and
 * turns the captured pointer into lever drags or steering through Handle. UpdateSpeed drives the
 * meter pins and engine audio. OnClick reacts to button presses by their lower-cased names.
 */
using System.Collections.Generic;

using UnityEngine;

using Rapid;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Xml;

namespace ZalteVio.ToddlerGarage
{
	public class DrivingUi : MonoExtended, IGuiEventReciever
	{
		public float LeverRotationSpeed = 10f;
		/// <summary>
		/// Circle-mode grabs count only between SteeringWheelRadiusMin and _steerWheelRadiusMax
		/// from the wheel centre. The Stick fields size the grab band in Stick mode.
		/// </summary>
		public float SteeringWheelRadiusMin = 130f;
		public float SteeringWheelStickMax = 340f;
		public float SteeringWheelStickWidth = 90f;

		public GameObject QuitButton;

		public DrivingGame Handle;

		public Camera UiCamera;

		public EaseAnimator2 InteriorAnimator;
		public Transform InteriorAnchor;

		public Transform SteeringWheel;

		public Transform AccelerationMeter;
		public Transform SpeedMeter;

		public GameObject SpeedFast;
		public GameObject SpeedSlow;

		public GameObject BlinkerLeftOn;
		public GameObject BlinkerRightOn;

		public GameObject SirenOn;

		public Lever BlinkerRod;
		public Lever WhiperRod;

		public EaseAnimator2 WhiperLeft;
		public EaseAnimator2 WhiperRight;

		private GameObject _radioBtnOn = null;

		/// <summary>
		/// LinkParts overwrites this with the garage's SteeringWheelRadiusMax.
		/// </summary>
		private float _steerWheelRadiusMax = 480f;
		/// <summary>
		/// Holds the wheel rotation with the grab direction removed, set in AssignPointer. Update
		/// multiplies it by the pointer's current direction.
		/// </summary>
		private Quaternion _startDragRot = Quaternion.identity;

		/// <summary>
		/// These gains turn speed and smoothed acceleration into meter-pin degrees, added to a 120°
		/// base in UpdateSpeed.
		/// </summary>
		public float SpeedToRot = 2;
		public float AccToRot = 4;
		public float AccSpeedToRot = 2;
		public float AccWobble = 3;
		public double AccWobbleSpeed = 1.5;

		/// <summary>
		/// Smoothed copy of the non-negative acceleration passed to UpdateSpeed. It drives the
		/// acceleration pin.
		/// </summary>
		private float _acceleration = 0;

		/// <summary>
		/// Checks only the right wiper's animator. It is false when that animator is unassigned.
		/// </summary>
		public bool IsUsingWhipers
		{
			get
			{
				if (WhiperRight == null)
					return false;
				else
					return WhiperRight.IsPlaying;
			}
		}

		/// <summary>
		/// Reads the fast indicator, which OnClick toggles against SpeedSlow.
		/// </summary>
		public bool IsSpeedFast { get { return SpeedFast.activeSelf; } }

		private InputPointer _dragPointer = null;
		private Lever _dragLever = null;

		private float _blinkerRodAutoDisableTimer = 0;
		private float _whiperRodAutoDisableTimer = 0;
		private float _blinkTimer = 0;
		private float _sirenTimer = 0;
		private bool _sirenOn = false;
		private bool _dragSteering = false;

		public SteeringWheelMode SteerMode = SteeringWheelMode.Circle;

		public AudioSource HornSound;
		public AudioReference ThrottleSound;
		public AudioReference ButtonSound;
		public AudioReference GearShiftSound;
		public AudioSource SpecialAudio;

		public AudioSource WhipersAudio;
		public AudioSource BlinkersAudio;
		public AudioSource EnginesAudio;
		public AudioSource EnginesTurboAudio;
		public AudioSource RadioAudio;

		public AudioClip[] RadioSongs;

		/// <summary>
		/// Stops and disables the interior animator before moving the anchor to y = -750 at unit
		/// scale and zeroing the animator's own position. Clip 3 then plays from that pose, and
		/// LoopMode is set to Circular after Play.
		/// </summary>
		public void DriveMode()
		{
			InteriorAnimator.Stop();
			InteriorAnimator.enabled = false;

			Vector3 tmp = InteriorAnchor.localPosition;
			tmp.y = -750;
			InteriorAnchor.localPosition = tmp;
			InteriorAnchor.localScale = Vector3.one;

			InteriorAnimator.transform.localPosition = Vector3.zero;
			InteriorAnimator.gameObject.SetActive(true);

			InteriorAnimator.Play(3, false);
			InteriorAnimator.LoopMode = LoopMode.Circular;

			QuitButton.SetActive(true);
		}
		/// <summary>
		/// Turns the radio and its lit button off, straightens the wheel and shows the slow
		/// indicator. The null checks cover parts that Clear has released.
		/// </summary>
		public void BuildMode()
		{
			QuitButton.SetActive(false);

			if (_radioBtnOn != null)
			{
				_radioBtnOn.SetActive(false);
				RadioAudio.Stop();
				RadioAudio.clip = null;
			}
			if (SteeringWheel != null)
				SteeringWheel.localRotation = Quaternion.identity;
			if (SpeedSlow != null)
			{
				SpeedSlow.SetActive(true);
				SpeedFast.SetActive(false);
			}
		}

		/// <summary>
		/// The three AudioReferences are initialized here; OnClick plays them.
		/// </summary>
		private void Start()
		{
			ThrottleSound.Initialize();
			ButtonSound.Initialize();
			GearShiftSound.Initialize();
		}

		/// <summary>
		/// The wheel rotation is reset while SteeringWheel is still bound, and Handle's steering is
		/// reset too. Then every part reference is nulled, so the null checks in Update,
		/// AssignPointer and BuildMode skip parts until LinkParts binds a new interior.
		/// </summary>
		public void Clear()
		{
			_startDragRot = Quaternion.identity;

			if (SteeringWheel != null)
				SteeringWheel.localRotation = Quaternion.identity;

			Handle.ResetSteer();

			SteeringWheel = null;
			AccelerationMeter = null;
			SpeedMeter = null;
			SpeedFast = null;
			SpeedSlow = null;
			BlinkerLeftOn = null;
			BlinkerRightOn = null;
			SirenOn = null;
			BlinkerRod = null;
			WhiperRod = null;
			_blinkTimer = 0;
			_sirenTimer = 0;
			_sirenOn = false;
			_acceleration = 0;

			_dragPointer = null;
			_dragLever = null;

			HornSound.clip = null;
			SpecialAudio.clip = null;

			RadioSongs = null;
		}
		/// <summary>
		/// SpriteEdit children are initialized before the part lookups. The children must be named
		/// exactly SteeringWheel, Levers, SpecialButton and Radio. The garage supplies the engine
		/// clips, radio songs, steering mode, SteerToAngle and outer wheel radius.
		/// </summary>
		public void LinkParts(GameObject rootObject, Garage garage)
		{
			Transform tr = rootObject.transform;

			SpriteEdit[] sprites = tr.GetComponentsInChildren<SpriteEdit>();
			foreach (var sprite in sprites)
				sprite.TryInitialize();

			SetSteeringWheel(tr.FindChild("SteeringWheel"));
			SetLevers(tr.FindChild("Levers"));
			SetSpecialButton(tr.FindChild("SpecialButton"));
			SetRadio(tr.FindChild("Radio"));

			EnginesAudio.clip = garage.EngineSlowClip;
			EnginesTurboAudio.clip = garage.EngineFastClip;

			// OnClick plays indices 0 to 2 of this array from the three radio buttons.
			RadioSongs = garage.RadioMelodies;

			SteerMode = garage.SteerMode;
			Handle.SteerToAngle = garage.SteerToAngle;
			_steerWheelRadiusMax = garage.SteeringWheelRadiusMax;
		}

		#region Links

		/// <summary>
		/// The first AudioAttachement under the wheel becomes the horn clip. The first Button,
		/// inactive ones included, sends its events to this component.
		/// </summary>
		private void SetSteeringWheel(Transform t)
		{
			var hornClip = t.gameObject.GetComponentsRecursive<AudioAttachement>();
			if (hornClip != null && hornClip.Count > 0)
				HornSound.clip = hornClip[0].Clip;
			else
				Debug.LogWarning("No horn sound found for interior: " + t.parent.name);

			_startDragRot = Quaternion.identity;
			SteeringWheel = t;
			t.localRotation = Quaternion.identity;

			Button[] btns = t.GetComponentsInChildren<Button>(true);
			if (btns != null && btns.Length > 0)
			{
				btns[0].ReciverObject = this.gameObject;
				btns[0].EventReciver = this;
			}
			else
				Debug.Log("Missing horn button");
		}
		/// <summary>
		/// RodLeft becomes the blinker rod and RodRight the wiper rod. RodRight is looked up only
		/// when RodLeft exists. Both rods are sent toward centre, then rotated to minus their
		/// drag-arc angle.
		/// </summary>
		private void SetLevers(Transform levers)
		{
			if(levers == null)
			{
				Debug.LogWarning("No Levers found");
				return;
			}
			Transform rodLeft = levers.FindChild("RodLeft");
			if(rodLeft != null)
			{
				BlinkerRod = rodLeft.GetComponent<Lever>();
				if(BlinkerRod != null)
				{
					BlinkerRod.SeekCenter();
					BlinkerRod.Rotation = Quaternion.Euler(0, 0, -BlinkerRod.DragArc.AngleDegrees);
				}
				WhiperRod = levers.FindChild("RodRight").GetComponent<Lever>();
				if (WhiperRod != null)
				{
					WhiperRod.SeekCenter();
					WhiperRod.Rotation = Quaternion.Euler(0, 0, -WhiperRod.DragArc.AngleDegrees);
				}
			}

			// Fast and Slow are the indicators OnClick swaps. SpeedButton sends its clicks here.
			Transform throttleBase = levers.FindChild("ThrottleBase");
			if(throttleBase != null)
			{
				SpeedFast = throttleBase.FindChild("Fast").gameObject;
				SpeedSlow = throttleBase.FindChild("Slow").gameObject;

				Button btn = throttleBase.FindChild("SpeedButton").GetComponent<Button>();
				if(btn != null)
				{
					btn.EventReciver = this;
					btn.ReciverObject = this.gameObject;
				}
				else
					Debug.LogWarning("No SpeedButton found in " + throttleBase.name);
			}
			else
				Debug.LogWarning(levers.name + " missing child \"ThrottleBase\"");

			// The acceleration pin sits under MeterLeft and the speed pin under MeterRight.
			// MeterRight is searched only when MeterLeft exists.
			Transform meterLeft = levers.FindChild("MeterLeft");
			if (meterLeft != null)
			{
				AccelerationMeter = meterLeft.FindChild("Pin");
				SpeedMeter = levers.FindChild("MeterRight").FindChild("Pin");
			}

			// A missing ON child leaves that light null, and Update skips null lights.
			Transform blinkerLeft = levers.FindChild("BlinkerLeft");
			if(blinkerLeft != null)
			{
				Transform on = blinkerLeft.FindChild("ON");
				BlinkerLeftOn = on != null ? on.gameObject : null;
			}
			Transform blinkerRight = levers.FindChild("BlinkerRight");
			if (blinkerRight != null)
			{
				Transform on = blinkerRight.FindChild("ON");
				BlinkerRightOn = on != null ? on.gameObject : null;
			}
		}

		/// <summary>
		/// The first AudioAttachement found supplies the siren sound. The button can be on p itself
		/// or the first one in its children. Only its EventReciver is set here. The ON child
		/// becomes the siren light that Update blinks.
		/// </summary>
		private void SetSpecialButton(Transform p)
		{
			if (p == null)
				return;

			List<AudioAttachement> audio;
			audio = p.gameObject.GetComponentsRecursive<AudioAttachement>();
			if (audio != null && audio.Count > 0)
				SpecialAudio.clip = audio[0].Clip;

			Button btn = p.GetComponent<Button>();
			if (btn == null)
			{
				Button[] btns = p.GetComponentsInChildren<Button>(true);
				if (btns.Length > 0)
					btn = btns[0];
			}

			if (btn != null)
				btn.EventReciver = this;
			else
				Debug.LogWarning("Special btn not found");

			Transform on = p.FindChild("ON");
			SirenOn = on != null ? on.gameObject : null;
		}

		/// <summary>
		/// Routes every radio button, inactive ones included, to OnClick, which tells them apart by
		/// name.
		/// </summary>
		private void SetRadio(Transform p)
		{
			if (p == null)
				return;

			Button[] btns = p.GetComponentsInChildren<Button>(true);

			if(btns != null)
			{
				foreach (var btn in btns)
					btn.EventReciver = this;
			}
		}

		#endregion

		/// <summary>
		/// Example: speed 10 with SpeedToRot 2 puts the speed pin at 140°. The wobble is the
		/// fraction of TimeSinceStartup × AccWobbleSpeed, repeating every 2/3 s at 1.5. It is
		/// scaled by _acceleration + 0.1, so the pin still jitters slightly at zero acceleration.
		/// Both engines keep playing and crossfade by volume: with normal 1, turbo 2 and speed
		/// 1.25, the gaps are 0.25 and 0.75, giving volumes 0.75 and 0.25.
		/// </summary>
		public void UpdateSpeed(float speed, float acc, float normalSpeed, float turboSpeed)
		{
			acc = Mathr.Max(acc, 0);
			Mathr.SeekLinear(ref _acceleration, acc, RTime.SmoothDelta * 60f);

			if (SpeedMeter != null)
				SpeedMeter.localEulerAngles = new Vector3(0, 0, 120 + speed * SpeedToRot);

			float wobble = (float)(RTime.TimeSinceStartup * AccWobbleSpeed % 1);

			if (AccelerationMeter != null)
				AccelerationMeter.localEulerAngles = new Vector3(0, 0, 120 + speed * AccSpeedToRot + _acceleration * AccToRot + wobble * AccWobble * (_acceleration + 0.1f));

			EnginesAudio.volume = 1f - Mathr.Saturate(Mathr.Abs(normalSpeed - speed) * 1f);
			EnginesTurboAudio.volume = 1f - Mathr.Saturate(Mathr.Abs(turboSpeed - speed) * 1f);

			if (EnginesAudio.isPlaying == false)
				EnginesAudio.Play();
			if (EnginesTurboAudio.isPlaying == false)
				EnginesTurboAudio.Play();
		}

		/// <summary>
		/// The siren light toggles every 0.25 s while _sirenOn is set. Timers subtract their
		/// interval instead of zeroing, which keeps the average period.
		/// </summary>
		private void Update()
		{
			if(_sirenOn && SirenOn != null)
			{
				_sirenTimer += RTime.Delta;
				if(_sirenTimer > 0.25f)
				{
					_sirenTimer -= 0.25f;
					SirenOn.SetActive(!SirenOn.activeSelf);
				}
			}
			// A wiper rod tilted beyond ±12° starts wiper audio and loops right clip 1 with left
			// clip 0. After 4 s of playing, the rod is sent back to centre. Inside ±12° the audio
			// stops, and a right wiper playing in reverse switches both wipers to Once.
			if (WhiperRod != null && WhiperRight != null)
			{
				float angle = WhiperRod.Angle;
				if (Mathr.Abs(angle) > 12f)
				{
					if (WhipersAudio.isPlaying == false)
						WhipersAudio.Play();

					if (WhiperRight.IsPlaying)
					{
						// Auto-disable

						_whiperRodAutoDisableTimer += RTime.Delta;

						if (_whiperRodAutoDisableTimer > 4f)
						{
							_whiperRodAutoDisableTimer = 0;
							WhiperRod.SeekCenter();
						}
					}
					else
					{
						WhiperRight.Play(1, false);
						WhiperLeft.Play(0, false);

						WhiperRight.LoopMode = LoopMode.Loop;
						WhiperLeft.LoopMode = LoopMode.Loop;
					}
				}
				else
				{
					_whiperRodAutoDisableTimer = 0;

					WhipersAudio.Stop();

					if (WhiperRight.IsPlaying)
					{
						if (WhiperRight.Reverse)
						{
							WhiperRight.LoopMode = LoopMode.Once;
							WhiperLeft.LoopMode = LoopMode.Once;
						}
					}
				}
			}

			// Beyond ±12°, the blinker sound plays and the rod self-centres after 4 s. Every 0.26
			// s the light on the tilted side toggles: a negative angle blinks left, a positive one
			// blinks right. Inside ±12° both lights go off.
			if(BlinkerRod != null)
			{
				float angle = BlinkerRod.Angle;
				if(Mathr.Abs(angle) > 12f)
				{
					if (BlinkersAudio.isPlaying == false)
						BlinkersAudio.Play();

					// Auto-disable
					_blinkerRodAutoDisableTimer += RTime.Delta;

					if (_blinkerRodAutoDisableTimer > 4f)
					{
						_blinkerRodAutoDisableTimer = 0;
						BlinkerRod.SeekCenter();
					}

					// Blink on-off
					_blinkTimer += RTime.Delta;
					if(_blinkTimer > 0.26f)
					{
						_blinkTimer -= 0.26f;

						if (angle < 0)
						{
							if (BlinkerLeftOn != null)
								BlinkerLeftOn.SetActive(!BlinkerLeftOn.activeSelf);
						}
						else
						{
							if (BlinkerRightOn != null)
								BlinkerRightOn.SetActive(!BlinkerRightOn.activeSelf);
						}
					}
				}
				else
				{
					_blinkerRodAutoDisableTimer = 0;
					BlinkersAudio.Stop();

					if (BlinkerLeftOn != null)
						BlinkerLeftOn.SetActive(false);
					if (BlinkerRightOn != null)
						BlinkerRightOn.SetActive(false);
				}
			}

			// Update Input Pointers

			if(_dragPointer != null && _dragPointer.IsReleased)
			{
				_dragPointer = null;

				if( _dragLever != null)
				{
					float angle = _dragLever.Angle;

					if (Mathr.Abs(angle) <= 12f)
						_dragLever.SeekCenter();
				}

				_dragLever = null;
				_dragSteering = false;
				Handle.HasSteerControl = true;
			}
			if(_dragPointer != null)
			{
				Vector2 pos = UiCamera.ScreenToWorldPoint(_dragPointer.ScreenPosition);

				// The lever turns toward the pointer at most LeverRotationSpeed × SmoothDelta per
				// frame. Once it reports IsAnimating, the drag is dropped.
				if(_dragLever != null)
				{
					_dragLever.Drag(pos, LeverRotationSpeed * RTime.SmoothDelta);
					if(_dragLever.IsAnimating)
					{
						_dragPointer = null;
						_dragLever = null;
					}
				}
				// rot is the wheel angle that keeps the grabbed point under the pointer. Its
				// wrapped difference from the wheel's current z angle goes to Handle.Steer.
				// Rotating by -rot + steerAngle about Vector3.back leaves the wheel at z = rot -
				// steerAngle.
				if(_dragSteering == true)
				{
					Vector2 center = SteeringWheel.position;
					Vector2 dir = (pos - center).normalized;

					Quaternion startDrag = _startDragRot;
					Quaternion curRot = SteeringWheel.rotation;

					Quaternion diff = startDrag * Quaternion.FromToRotation(Vector3.up, dir);

					float rot = diff.eulerAngles.z;

					float steerAngle = 0;
					steerAngle = Handle.Steer(Degrees.Wrap(Degrees.Wrap(rot) - Degrees.Wrap(curRot.eulerAngles.z)));

					SteeringWheel.rotation = Quaternion.AngleAxis(-rot + steerAngle, Vector3.back);
				}
			}
		}

		public void TurnOffRadio()
		{
			if (_radioBtnOn != null)
				_radioBtnOn.SetActive(false);

			_radioBtnOn = null;
			RadioAudio.Stop();
			RadioAudio.clip = null;
		}

		/// <summary>
		/// Checks the wiper rod, then the blinker rod, then the wheel. A lever hit snaps it to the
		/// pointer by using speed 9999, and returns true. A steering grab sets the drag fields and
		/// captures the pointer, but still reaches return false.
		/// </summary>
		public bool AssignPointer(InputPointer pointer)
		{
			Vector2 worldPos = UiCamera.ScreenToWorldPoint(pointer.ScreenPosition);
			if(WhiperRod != null && WhiperRod.Hit(worldPos))
			{
				_dragPointer = pointer;
				pointer.State = ActionState.Captured;
				_dragLever = WhiperRod;

				WhiperRod.Drag(worldPos, 9999);

				return true;
			}
			else if(BlinkerRod != null && BlinkerRod.Hit(worldPos))
			{
				_dragPointer = pointer;
				pointer.State = ActionState.Captured;
				_dragLever = BlinkerRod;

				BlinkerRod.Drag(worldPos, 9999);

				return true;
			}
			else if(SteeringWheel != null)
			{
				Vector2 center = SteeringWheel.position;

				switch (SteerMode)
				{
					case SteeringWheelMode.Circle:
						Vector2 delta = (worldPos - center);
						float dist = delta.SqrMagnitude();

						// Squared distances avoid a square root. With min 130 and max 480, a point
						// 200 away gives 40000, which lies inside 16900..230400.
						if (dist <= _steerWheelRadiusMax * _steerWheelRadiusMax &&
							dist >= SteeringWheelRadiusMin * SteeringWheelRadiusMin)
						{
							_dragPointer = pointer;
							pointer.State = ActionState.Captured;
							_dragSteering = true;
							// Multiplying by FromToRotation(grab direction, up) cancels the grab
							// angle. Update then reapplies the pointer's current direction, so the
							// wheel starts where it was and follows the pointer's angular
							// movement.
							_startDragRot = SteeringWheel.rotation * Quaternion.FromToRotation(delta.normalized, Vector3.up);

							Handle.HasSteerControl = false;
						}
						break;
					// The grab band runs along the wheel's right axis, SteeringWheelStickMax
					// either side of the centre. A hit must lie within SteeringWheelStickWidth of
					// the nearest point LineMath returns.
					case SteeringWheelMode.Stick:
						Vector2 stickDir = SteeringWheel.right;
						Vector2 stickMin = center - stickDir * SteeringWheelStickMax;
						Vector2 stickMax = center + stickDir * SteeringWheelStickMax;

						Vector2 stickTest = LineMath.NearestPointOnLine(worldPos, stickMin, stickMax);

						if((worldPos - stickTest).SqrMagnitude() <= SteeringWheelStickWidth * SteeringWheelStickWidth)
						{
							_dragPointer = pointer;
							pointer.State = ActionState.Captured;
							_dragSteering = true;
							_startDragRot = SteeringWheel.rotation * Quaternion.FromToRotation((worldPos - center).normalized, Vector3.up);

							Handle.HasSteerControl = false;
						}
						break;
				}
			}

			return false;
		}
		/// <summary>
		/// Releases are detected in Update through IsReleased instead.
		/// </summary>
		public void ReleasePointer(InputPointer pointer)
		{
		}

		/// <summary>
		/// Green marks the inner grab radius and yellow the outer one; the outer one uses the
		/// linked garage's value once set.
		/// </summary>
		private void OnDrawGizmosSelected()
		{
			Vector3 pos = (SteeringWheel != null) ? SteeringWheel.position : this.Position3;

			Drawing.DebugDrawCircle2(pos, SteeringWheelRadiusMin, Color.green);

			Drawing.DebugDrawCircle2(pos, _steerWheelRadiusMax, Color.yellow);
		}

		#region Events

		/// <summary>
		/// Each radio button plays RadioSongs at index 0, 1 or 2 and lights its recursively found
		/// "on" child. Pressing the button whose song is loaded stops the radio instead. Any other
		/// press turns the previously lit button off first.
		/// </summary>
		public void OnClick(IGuiClickable sender, WorldPointer pointer)
		{
			Control ctrl = sender as Control;

			switch(sender.Name.ToLower())
			{
				case "btn1":
				case "musica":
					Transform on = ctrl.transform.FindChildAnyCaseRecursive("on");
					if (RadioAudio.clip == RadioSongs[0])
					{
						_radioBtnOn = null;
						on.gameObject.SetActive(false);
						RadioAudio.Stop();
						RadioAudio.clip = null;
						return;
					}

					if (_radioBtnOn != null)
						_radioBtnOn.SetActive(false);
					_radioBtnOn = on.gameObject;
					_radioBtnOn.SetActive(true);
					RadioAudio.clip = RadioSongs[0];
					RadioAudio.Play();
					break;
				case "btn2":
				case "musicb":
					on = ctrl.transform.FindChildAnyCaseRecursive("on");
					if (RadioAudio.clip == RadioSongs[1])
					{
						_radioBtnOn = null;
						on.gameObject.SetActive(false);
						RadioAudio.Stop();
						RadioAudio.clip = null;
						return;
					}

					if (_radioBtnOn != null)
						_radioBtnOn.SetActive(false);
					_radioBtnOn = on.gameObject;
					_radioBtnOn.SetActive(true);
					RadioAudio.clip = RadioSongs[1];
					RadioAudio.Play();
					break;
				case "btn3":
				case "musicc":
					on = ctrl.transform.FindChildAnyCaseRecursive("on");
					if (RadioAudio.clip == RadioSongs[2])
					{
						_radioBtnOn = null;
						on.gameObject.SetActive(false);
						RadioAudio.Stop();
						RadioAudio.clip = null;
						return;
					}

					if (_radioBtnOn != null)
						_radioBtnOn.SetActive(false);
					_radioBtnOn = on.gameObject;
					_radioBtnOn.SetActive(true);
					RadioAudio.clip = RadioSongs[2];
					RadioAudio.Play();
					break;

				// The siren sound plays on every press, and the flag toggles. Update then blinks
				// the light while the flag is on.
				case "specialbutton":
				case "sirenbutton":
					ButtonSound.Play();
					SpecialAudio.Play();
					_sirenOn = !_sirenOn;
					if (SirenOn != null)
						SirenOn.SetActive(_sirenOn);
					break;

				// Toggles between the slow and fast indicators, calling Handle.SetSpeed(2) for
				// fast and SetSpeed(1) for slow.
				case "throttle":
				case "throttlebutton":
				case "speedbutton":
					ThrottleSound.Play();
					if (SpeedSlow.activeSelf)
					{
						SpeedSlow.SetActive(false);
						SpeedFast.SetActive(true);
						if(Handle != null)
							Handle.SetSpeed(2);
					}
					else
					{
						SpeedSlow.SetActive(true);
						SpeedFast.SetActive(false);
						if (Handle != null)
							Handle.SetSpeed(1);
					}
					break;
				case "horn":
				case "hornbutton":
					HornSound.Play();
					break;

				default:
					Debug.LogWarning("Uncaught event: " + sender.Name.ToLower());
					break;
			}
		}
		public void OnSubmit(TextInput sender)
		{
		}
		public void OnSnap(ScrollList sender)
		{
		}
		#endregion

	}
}
