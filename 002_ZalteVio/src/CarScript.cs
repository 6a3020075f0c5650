/*
 * Moves a car sprite between three lane points in PositionList when the player taps one of two
 * side colliders, and runs a red, yellow and green start countdown by tinting those colliders.
 * Update does all the per-frame work: it advances the countdown, swaps the two light sprites,
 * tilts the car toward the side it is moving to, and eases its position from OldPosition to
 * WantedPostion through LerpFloat. CheckMovment and CheckMovmentWinter only pick a new
 * WantedPostion while LerpFloat is exactly 1, and Update then starts the move. In Winter mode the
 * car first goes to an ExtraTransforms waypoint and is then redirected to a lane. ResetGame
 * restores the countdown and the centre lane.
 */
using System;
using System.Collections.Generic;
using Rapid;
using UnityEngine;

public class CarScript : MonoBehaviour
{
	/// <summary>
	/// Target of the current move. When it equals OldPosition and LerpFloat is 1, the car is at
	/// rest.
	/// </summary>
	public Transform WantedPostion = null;

	/// <summary>
	/// Lane points. Indices 0, 1 and 2 are all read, so at least three entries are needed. Index 1
	/// is the lane used at start and on reset.
	/// </summary>
	public List<Transform> PositionList = new List<Transform>();

	/// <summary>
	/// Where the current move began. It changes only on arrival, so the tap handlers treat it as
	/// the lane the car is on.
	/// </summary>
	private Transform OldPosition = null;

	/// <summary>
	/// Move progress from 0 to 1. Exactly 1 means at rest, and both tap handlers and the Winter
	/// redirect require that.
	/// </summary>
	public float LerpFloat = 1f;

	public float Speed = 1f;

	public TopDownGame DGame;

	public SpriteRenderer LLigth;

	public SpriteRenderer RLigth;

	public float switchTimmer;

	/// <summary>
	/// Holds the starting value of switchTimmer, captured in Start and used to reload it after each
	/// light swap.
	/// </summary>
	private float OldTimmer;

	public BoxCollider LeftCollider;

	public BoxCollider RigthCollider;

	/// <summary>
	/// Side of the last move, true for right. It sets the sign of the tilt, e.g. -20 degrees for
	/// right and +20 for left outside Winter.
	/// </summary>
	private bool RigthClick;

	private float ClearTimmer;

	/// <summary>
	/// Countdown phases in seconds. They run one after another once StartCountTimmer expires.
	/// </summary>
	public float RedTimmer = 1f;

	public float YellowTimmer = 1f;

	public float GreenTimmer = 1f;

	/// <summary>
	/// Goes false when the green tint is shown and back to true when the colliders turn white.
	/// </summary>
	private bool StartDone = true;

	private float StartCountTimmer = 2.5f;

	public float StartDilay = 0f;

	public AudioClip StartAudioClip;

	public AudioClip SirenAudioClip;

	public AudioSource SirenSource;

	public AudioSource StartSource;

	public Camera MCam;

	public bool Winter = false;

	/// <summary>
	/// Set while a Winter move runs from a waypoint to a lane, which shrinks the tilt to 10
	/// degrees. It is cleared on arrival.
	/// </summary>
	public bool Adjust = false;

	public List<SpriteAnimatedBytes> TierList = new List<SpriteAnimatedBytes>();

	/// <summary>
	/// Winter waypoints. Indices 0 to 3 are read, so four entries are needed.
	/// </summary>
	public List<Transform> ExtraTransforms = new List<Transform>();

	private void Start()
	{
		WantedPostion = PositionList[1];
		OldPosition = WantedPostion;
		OldTimmer = switchTimmer;
		LerpFloat = 1f;
		// Both audio sources sit on one new object placed at the camera, so their linear 50 to 600
		// unit rolloff is measured from the camera's position.
		GameObject gameObject = new GameObject();
		SirenSource = gameObject.AddComponent<AudioSource>();
		gameObject.transform.parent = base.transform.parent;
		gameObject.transform.position = MCam.transform.position;
		SirenSource.clip = SirenAudioClip;
		SirenSource.rolloffMode = AudioRolloffMode.Linear;
		SirenSource.minDistance = 50f;
		SirenSource.maxDistance = 600f;
		SirenSource.loop = true;
		SirenSource.playOnAwake = false;
		StartSource = gameObject.AddComponent<AudioSource>();
		StartSource.clip = StartAudioClip;
		StartSource.rolloffMode = AudioRolloffMode.Linear;
		StartSource.minDistance = 50f;
		StartSource.maxDistance = 600f;
		StartSource.loop = false;
		StartSource.playOnAwake = false;
		SirenSource.volume = 0.1f;
	}

	private void Update()
	{
		// While SpawnThief is set, each TierList entry's timer is pushed forward by this frame's
		// deltaTime.
		if (DGame.SpawnThief)
		{
			for (int i = 0; i < TierList.Count; i++)
			{
				TierList[i].SetNewSwtichTimmer(TierList[i].GetOldSwtichTimmer() + Time.deltaTime);
			}
		}
		StartCountTimmer -= Time.deltaTime;
		if (StartCountTimmer < 0f)
		{
			// Once StartCountTimmer runs out, RedTimmer counts down to the red tint. After that
			// the start clip plays, and replays if it ends early, while YellowTimmer counts down
			// to yellow.
			if (RedTimmer < 0f)
			{
				if (!StartSource.isPlaying && YellowTimmer > 0f)
				{
					StartSource.Play();
				}
				if (YellowTimmer < 0f)
				{
					if (GreenTimmer < 0f)
					{
						if (!StartDone)
						{
							LeftCollider.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
							RigthCollider.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
							StartDone = true;
						}
					}
					else
					{
						GreenTimmer -= Time.deltaTime;
						// When GreenTimmer first reaches 0, the colliders turn green, GreenTimmer
						// is reloaded to 1 and StartDone is cleared. When it runs out a second
						// time it is not reloaded, so the outer branch turns the colliders white.
						// Green therefore shows for about one second.
						if (StartDone && GreenTimmer <= 0f)
						{
							LeftCollider.GetComponent<SpriteRenderer>().color = new Color(0.1f, 1f, 0.1f, 1f);
							RigthCollider.GetComponent<SpriteRenderer>().color = new Color(0.1f, 1f, 0.1f, 1f);
							GreenTimmer = 1f;
							StartDone = false;
						}
					}
				}
				else
				{
					YellowTimmer -= Time.deltaTime;
					if (YellowTimmer <= 0f)
					{
						LeftCollider.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 0.1f, 1f);
						RigthCollider.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 0.1f, 1f);
					}
				}
			}
			else
			{
				RedTimmer -= Time.deltaTime;
				if (RedTimmer <= 0f)
				{
					LeftCollider.GetComponent<SpriteRenderer>().color = new Color(1f, 0.1f, 0.1f, 1f);
					RigthCollider.GetComponent<SpriteRenderer>().color = new Color(1f, 0.1f, 0.1f, 1f);
				}
			}
		}
		// The light sprites swap each time switchTimmer drops below 0, e.g. every 0.5 s if it
		// starts at 0.5.
		switchTimmer -= Time.deltaTime;
		if (switchTimmer < 0f)
		{
			Sprite sprite = LLigth.sprite;
			LLigth.sprite = RLigth.sprite;
			RLigth.sprite = sprite;
			switchTimmer = OldTimmer;
		}
		if (DGame.StartB)
		{
			if (DGame.SpawnThief)
			{
				// With SpawnThief set, a resting car away from the centre is sent back to
				// PositionList[1]. The siren fades by 0.1 per second, so from the 0.1 set in Start
				// it is silent after about one second.
				if (LerpFloat == 1f && WantedPostion != PositionList[1])
				{
					WantedPostion = PositionList[1];
				}
				if (SirenSource.volume > 0f)
				{
					float num = SirenSource.volume - Time.deltaTime * 0.1f;
					if (num < 0f)
					{
						num = 0f;
					}
					SirenSource.volume = num;
				}
			}
			if (ClearTimmer > 0f)
			{
				ClearTimmer -= Time.deltaTime;
				if (ClearTimmer <= 0f)
				{
					LeftCollider.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
					RigthCollider.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
					LeftCollider.transform.localScale = new Vector3(1f, 1f, 1f);
					RigthCollider.transform.localScale = new Vector3(1f, 1f, 1f);
				}
			}
			// Tilt weight is num2 = |LerpFloat - 0.5| * 2, so it is 1 at both ends of a move and 0
			// halfway; e.g. LerpFloat 0.25 gives 0.5. Lerping from the tilted rotation toward
			// identity by num2 leans the car fully at mid-move and keeps it upright at rest.
			float num2 = LerpFloat - 0.5f;
			if (num2 < 0f)
			{
				num2 *= (-1f);
			}
			num2 *= 2f;
			// Tilt is 40 degrees in Winter, 10 while Adjust is set and 20 otherwise. RigthClick
			// makes it negative.
			if (Winter)
			{
				if (Adjust)
				{
					if (RigthClick)
					{
						base.transform.rotation = Quaternion.Lerp(Quaternion.Euler(0f, 0f, -10f), Quaternion.identity, num2);
					}
					else
					{
						base.transform.rotation = Quaternion.Lerp(Quaternion.Euler(0f, 0f, 10f), Quaternion.identity, num2);
					}
				}
				else if (RigthClick)
				{
					base.transform.rotation = Quaternion.Lerp(Quaternion.Euler(0f, 0f, -40f), Quaternion.identity, num2);
				}
				else
				{
					base.transform.rotation = Quaternion.Lerp(Quaternion.Euler(0f, 0f, 40f), Quaternion.identity, num2);
				}
			}
			else if (RigthClick)
			{
				base.transform.rotation = Quaternion.Lerp(Quaternion.Euler(0f, 0f, -20f), Quaternion.identity, num2);
			}
			else
			{
				base.transform.rotation = Quaternion.Lerp(Quaternion.Euler(0f, 0f, 20f), Quaternion.identity, num2);
			}
			Vector3 zero = Vector3.zero;
			// Only the first touch is read. A touch exactly at the screen origin counts as no
			// touch.
			if (Input.touches.Length > 0)
			{
				zero = Input.touches[0].position;
			}
			if (zero != Vector3.zero)
			{
				if (!Winter)
				{
					CheckMovment(zero);
				}
				else
				{
					CheckMovmentWinter(zero);
				}
			}
			// A move starts only from rest, and only when the target is more than 0.5 units away.
			// A target just chosen by a tap handler is picked up here in the same frame.
			if ((WantedPostion.position - base.transform.position).magnitude > 0.5f && LerpFloat == 1f)
			{
				LerpFloat = 0f;
			}
			if (LerpFloat < 1f)
			{
				base.transform.position = Vector3.Lerp(OldPosition.position, WantedPostion.position, LerpFloat);
				if (Winter)
				{
					// Steps speed up mid-move. Outside Winter a step is deltaTime * Speed, and
					// between 0.3 and 0.7 it is multiplied by 1 + 0.8 * LerpFloat, e.g. 1.4 at
					// 0.5. Winter uses 0.65 in both places, so its moves are slower.
					if (LerpFloat > 0.3f && LerpFloat < 0.7f)
					{
						LerpFloat += Time.deltaTime * Speed * (1f + 0.65f * LerpFloat);
					}
					else
					{
						LerpFloat += Time.deltaTime * Speed * 0.65f;
					}
				}
				else if (LerpFloat > 0.3f && LerpFloat < 0.7f)
				{
					LerpFloat += Time.deltaTime * Speed * (1f + 0.8f * LerpFloat);
				}
				else
				{
					LerpFloat += Time.deltaTime * Speed;
				}
				// On overshoot, progress is clamped to 1, OldPosition catches up to the target and
				// the car snaps onto it. This ends the move and lets taps through again.
				if (LerpFloat > 1f)
				{
					LerpFloat = 1f;
					OldPosition = WantedPostion;
					Adjust = false;
					base.transform.position = Vector3.Lerp(OldPosition.position, WantedPostion.position, LerpFloat);
				}
			}
			// In Winter, arriving at a waypoint starts a second move to a lane: ExtraTransforms[0]
			// leads to lane 0, [3] to lane 2 and any other waypoint to lane 1. RigthClick flips so
			// the 10 degree lean faces the other way. E.g. a left tap from lane 1 leans +40 on the
			// way to waypoint 0, then -10 on the way to lane 0.
			if (Winter && LerpFloat == 1f && WantedPostion == OldPosition && ExtraTransforms.IndexOf(WantedPostion) != -1)
			{
				if (WantedPostion == ExtraTransforms[0])
				{
					Adjust = true;
					WantedPostion = PositionList[0];
					RigthClick = !RigthClick;
				}
				else if (WantedPostion == ExtraTransforms[3])
				{
					Adjust = true;
					WantedPostion = PositionList[2];
					RigthClick = !RigthClick;
				}
				else
				{
					Adjust = true;
					WantedPostion = PositionList[1];
					RigthClick = !RigthClick;
				}
			}
		}
		else
		{
			// Before StartB is set, LerpFloat is held at 0.99, so taps, which need exactly 1, are
			// ignored. The first frame after StartB finishes the pending move and snaps the car to
			// WantedPostion.
			LerpFloat = 0.99f;
		}
	}

	/// <summary>
	/// Casts a ray from the screen point. The left collider is checked first and wins if both are
	/// hit. Taps are ignored during SpawnThief and while a move runs. Left moves one lane toward
	/// index 0 and right one lane toward index 2, comparing against OldPosition. A tap toward the
	/// edge from an edge lane does nothing. The pressed collider is greyed and scaled to 0.9, and
	/// ClearTimmer restores it 0.2 s later.
	/// </summary>
	public void CheckMovment(Vector3 Position)
	{
		Ray ray = Camera.main.ScreenPointToRay(Position);
		if (!DGame.SpawnThief && LeftCollider.bounds.IntersectRay(ray))
		{
			if (!(LerpFloat == 1f))
			{
				return;
			}
			if (OldPosition == PositionList[2])
			{
				LeftCollider.GetComponent<SpriteRenderer>().color = new Color(0.8f, 0.8f, 0.8f);
				RigthCollider.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
				LeftCollider.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				RigthCollider.transform.localScale = new Vector3(1f, 1f, 1f);
				ClearTimmer = 0.2f;
				RigthClick = false;
				WantedPostion = PositionList[1];
			}
			else if (OldPosition == PositionList[1])
			{
				LeftCollider.GetComponent<SpriteRenderer>().color = new Color(0.8f, 0.8f, 0.8f);
				RigthCollider.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
				LeftCollider.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				RigthCollider.transform.localScale = new Vector3(1f, 1f, 1f);
				ClearTimmer = 0.2f;
				RigthClick = false;
				WantedPostion = PositionList[0];
			}
		}
		else if (!DGame.SpawnThief && RigthCollider.bounds.IntersectRay(ray) && LerpFloat == 1f)
		{
			if (OldPosition == PositionList[1])
			{
				RigthCollider.GetComponent<SpriteRenderer>().color = new Color(0.8f, 0.8f, 0.8f);
				LeftCollider.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
				RigthCollider.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				LeftCollider.transform.localScale = new Vector3(1f, 1f, 1f);
				ClearTimmer = 0.2f;
				RigthClick = true;
				WantedPostion = PositionList[2];
			}
			else if (OldPosition == PositionList[0])
			{
				RigthCollider.GetComponent<SpriteRenderer>().color = new Color(0.8f, 0.8f, 0.8f);
				LeftCollider.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
				RigthCollider.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				LeftCollider.transform.localScale = new Vector3(1f, 1f, 1f);
				ClearTimmer = 0.2f;
				RigthClick = true;
				WantedPostion = PositionList[1];
			}
		}
	}

	/// <summary>
	/// Uses the same tap rules as CheckMovment, but targets waypoints. Left goes from lane 2 to
	/// ExtraTransforms[1] and from lane 1 to [0]. Right goes from lane 1 to [3] and from lane 0 to
	/// [2]. Update then redirects to a lane, so [1] and [2] end on lane 1.
	/// </summary>
	public void CheckMovmentWinter(Vector3 Position)
	{
		Ray ray = Camera.main.ScreenPointToRay(Position);
		if (!DGame.SpawnThief && LeftCollider.bounds.IntersectRay(ray))
		{
			if (!(LerpFloat == 1f))
			{
				return;
			}
			if (OldPosition == PositionList[2])
			{
				LeftCollider.GetComponent<SpriteRenderer>().color = new Color(0.8f, 0.8f, 0.8f);
				RigthCollider.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
				LeftCollider.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				RigthCollider.transform.localScale = new Vector3(1f, 1f, 1f);
				ClearTimmer = 0.2f;
				RigthClick = false;
				WantedPostion = ExtraTransforms[1];
			}
			else if (OldPosition == PositionList[1])
			{
				LeftCollider.GetComponent<SpriteRenderer>().color = new Color(0.8f, 0.8f, 0.8f);
				RigthCollider.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
				LeftCollider.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				RigthCollider.transform.localScale = new Vector3(1f, 1f, 1f);
				ClearTimmer = 0.2f;
				RigthClick = false;
				WantedPostion = ExtraTransforms[0];
			}
		}
		else if (!DGame.SpawnThief && RigthCollider.bounds.IntersectRay(ray) && LerpFloat == 1f)
		{
			if (OldPosition == PositionList[1])
			{
				RigthCollider.GetComponent<SpriteRenderer>().color = new Color(0.8f, 0.8f, 0.8f);
				LeftCollider.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
				RigthCollider.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				LeftCollider.transform.localScale = new Vector3(1f, 1f, 1f);
				ClearTimmer = 0.2f;
				RigthClick = true;
				WantedPostion = ExtraTransforms[3];
			}
			else if (OldPosition == PositionList[0])
			{
				RigthCollider.GetComponent<SpriteRenderer>().color = new Color(0.8f, 0.8f, 0.8f);
				LeftCollider.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
				RigthCollider.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				LeftCollider.transform.localScale = new Vector3(1f, 1f, 1f);
				ClearTimmer = 0.2f;
				RigthClick = true;
				WantedPostion = ExtraTransforms[2];
			}
		}
	}

	/// <summary>
	/// Rearms the countdown with a 2.8 s lead and dims the colliders to half-transparent grey. It
	/// puts the car back at rest on lane 1 and holds LerpFloat at 0.99, as before start.
	/// </summary>
	public void ResetGame()
	{
		RedTimmer = 1f;
		YellowTimmer = 1f;
		GreenTimmer = 1f;
		StartDone = true;
		LerpFloat = 0.99f;
		StartCountTimmer = 2.8f;
		LeftCollider.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		RigthCollider.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		WantedPostion = PositionList[1];
		OldPosition = WantedPostion;
	}
}
