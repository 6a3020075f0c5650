/*
 * Lets the player drag a piece by touch along a graph of DotScript nodes, collecting items in
 * order, while a hint arrow pulses until the first grab. Init must run before any drag. While a
 * touch is held, Update keeps a segment from ActiveDot to ThisFrameDot and picks the neighbouring
 * nodes nearest the finger. It then moves the player one damped step toward the finger's
 * projection inside a corridor around that segment, computed by GetClosestPoint. When the player
 * reaches ThisFrameDot, that node becomes the new ActiveDot.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalteVio.Movies;

namespace ZalteVio.LabyrinthGame
{
    public class LabyrinthPlayer : MonoBehaviour
    {
        public List<Transform> ItemList = new List<Transform>();

        public GameObject ArowOBj;
        public bool Animate = true;
    public Camera MainCam;
    public DotScript ActiveDot;
    public DotScript ThisFrameDot;
    public float Speed;
    public float Offset;
    public Vector2 Pos;
    public int ItemsCollected;
    public bool HoldingPlayer;
    public float DotResult;
    public float DotResult2;
    public int CheckInt;
    public bool Win;
    public bool AddStar;
    public AudioClip Collect;
    public float ScaleTimmer;
    public float AnTImmer=1.2f;

    /// <summary>
    /// Needs an ActiveDot with at least one link. Offset is scaled on every call, so a second call
    /// multiplies it by 51 again.
    /// </summary>
    public void Init() 
    {
      ThisFrameDot = ActiveDot.LinkedList[0];
      MainCam = Camera.main;
      Offset *= 51;
    }
    
    // Update is called once per frame
    void Update()
    { if (Animate)
        {
          ScaleTimmer += Time.deltaTime * 5;
          ArowOBj.transform.localScale = new Vector3(0.5f + 0.1f * Mathf.Cos(ScaleTimmer), 0.5f + 0.1f * Mathf.Cos(ScaleTimmer), 1);
          // Blink cycle: the arrow stays up for 1.2 seconds at first, then alternates between 0.5
          // seconds hidden and 0.8 seconds shown.
          if (AnTImmer > 0)
          {
              AnTImmer -= Time.deltaTime;
              if (AnTImmer < 0)
              {
                  ArowOBj.SetActive(false);
                  AnTImmer = -0.5f;
              }
          }
          else
          {
              AnTImmer += Time.deltaTime;
              if (AnTImmer > 0)
              {
                  AnTImmer = 0.8f;
                  ArowOBj.SetActive(true);
              }
          }
          
        }
        AddStar = false;
        // Items are taken in list order, so only the next one is checked. The else branch runs
        // only while ItemsCollected is below the count, which keeps the index in range. An empty
        // ItemList wins on the first frame.
        if (ItemsCollected >= ItemList.Count && !Win)
        {
          Win = true;
        }
        else if (!Win)
        {
          // A squared distance of 802 means within about 28.3 units. AddStar is true only for the
          // frame of the pickup, because it is cleared above.
          if ((ItemList[ItemsCollected].position - transform.position).sqrMagnitude < 802)
          {
              AddStar = true;
              ItemList[ItemsCollected].gameObject.SetActive(false);
              ItemsCollected++;
            PlayAudioClipParent3D(Collect, 1);
            }
        }
        if (Input.touches.Length > 0)
        {

            if (Input.touches[0].phase == TouchPhase.Began)
            {
                Vector3 TouchPos = MainCam.ScreenToWorldPoint(Input.touches[0].position);
                TouchPos = new Vector3(TouchPos.x, TouchPos.y, transform.position.z); 
                // A touch must begin within about 109.7 units (squared 12030) of the player to
                // grab it. Grabbing turns off the arrow hint, and Animate is not set back here.
                if ((TouchPos - transform.position).sqrMagnitude < 12030)
                {
                    Animate = false;
                    ArowOBj.SetActive(false);
                    HoldingPlayer = true;
                }
            }
            else if (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)
            {
                HoldingPlayer = false;
            }
        }
          
        if (HoldingPlayer) 
        {
            Pos = transform.position;
            int Changed=-1;

            Vector2 TouchPos = MainCam.ScreenToWorldPoint(Input.touches[0].position);
            // The two ends of the segment must differ, so when ThisFrameDot has caught up with
            // ActiveDot, ActiveDot's first link becomes the far end.
            ThisFrameDot = ActiveDot == ThisFrameDot ? ActiveDot.LinkedList[0] : ThisFrameDot;
            bool Done = false;
            float Close = (ActiveDot.WorldPosition - TouchPos).sqrMagnitude;
            // Near the far end (within 55), a neighbour of ThisFrameDot other than ActiveDot
            // becomes the new ActiveDot if it is nearer the finger, turning the player onto the
            // next segment.
            if ((ThisFrameDot.WorldPosition-Pos).magnitude< 55) 
            { 
              for (int i = 0; i < ThisFrameDot.LinkedList.Count; i++) 
              {
                if ((TouchPos - ThisFrameDot.LinkedList[i].WorldPosition).sqrMagnitude < Close && ActiveDot != ThisFrameDot.LinkedList[i])
                {
                  ActiveDot = ThisFrameDot.LinkedList[i];
                    Done = true;
                  Close = (ActiveDot.WorldPosition - TouchPos).sqrMagnitude;
                }
              }
            }
            // Otherwise, when the player is near ActiveDot, a neighbour of ActiveDot that is
            // nearer the finger than the current far end replaces ThisFrameDot.
            Close = (ThisFrameDot.WorldPosition - TouchPos).sqrMagnitude;
            if (!Done)
            {
              if ((ActiveDot.WorldPosition - Pos).magnitude<55)
              {
                  for (int i = 0; i < ActiveDot.LinkedList.Count; i++)
                  {
                      if ((TouchPos - ActiveDot.LinkedList[i].WorldPosition).sqrMagnitude < Close && ThisFrameDot != ActiveDot.LinkedList[i])
                      {
                          ThisFrameDot = ActiveDot.LinkedList[i];
                          Close = (ThisFrameDot.WorldPosition - TouchPos).sqrMagnitude;
                      }
                  }
            }
          }
            // ThisFrameDot ends as whichever of ActiveDot's links, or itself, lies closest to the
            // finger.
            for (int i = 0; i < ActiveDot.LinkedList.Count; i++)
            {
                float DistanceA = (ThisFrameDot.WorldPosition - TouchPos).sqrMagnitude;
                float DistanceB = (ActiveDot.LinkedList[i].WorldPosition - TouchPos).sqrMagnitude;
                ThisFrameDot = (DistanceA > DistanceB) ? ActiveDot.LinkedList[i] : ThisFrameDot;
            } 
          int Passed=5;
          bool Outside = false; 
          bool Outside2 = false; 

          // Pos + (TouchPos - Pos) is simply the touch point. With two distinct ends, that point
          // is pulled into the corridor and Changed reports which end was reached. With a single
          // node, the target is a far point in the finger's direction.
          Vector3 WantedPos = (ActiveDot != ThisFrameDot) ? GetClosestPoint(ActiveDot.WorldPosition, ThisFrameDot.WorldPosition, Pos + (TouchPos - Pos), Offset, out Changed, out Outside) : Pos + (TouchPos -Pos).normalized * Speed*1000;
          // WantedPos2 is a step of Speed * deltaTime from the player toward WantedPos, also held
          // inside the corridor.
          Vector3 WantedPos2 = GetClosestPoint(ActiveDot.WorldPosition, ThisFrameDot.WorldPosition, transform.position + (WantedPos - transform.position).normalized*Time.deltaTime * Speed, Offset, out Passed, out Outside2);


          DotResult = Vector3.Dot((WantedPos - transform.position).normalized, (WantedPos - WantedPos2).normalized);
          DotResult2 = Vector3.Dot((transform.position - WantedPos).normalized, (transform.position - WantedPos2).normalized);
          // The step is taken only when the direction from the step point to the target agrees
          // with the player-to-target direction: a cosine above 0.4, or less than about 66 degrees
          // apart.
          if (DotResult > 0.4f)
          {
              Vector3 Diference = transform.position-WantedPos2;
              // Damping grows with step length relative to Offset. With Offset 510, a 20-unit step
              // gives 0.95 * 0.157 ≈ 0.149, so the player covers about 85% of the step. A 120-unit
              // step is clamped to 0.8, so only 20% is covered.
              float LowSpeed = Diference.magnitude/(Offset)*4;
              float lowSpeed = 0.95f*LowSpeed;
              if (lowSpeed > 0.8f)
              {
                  lowSpeed = 0.8f;
              }
              else if (lowSpeed < 0)
              {
                  lowSpeed = 0;
              }
              Vector3 WantedDistance = Diference * lowSpeed;
              transform.position = WantedPos2 + WantedDistance;
          }
          // Scene-view markers: two vertical 24-unit lines, 12 units on either side of each end.
          // Subtracting and then adding WantedPos2 leaves the points unchanged.
          Debug.DrawLine(new Vector3(ActiveDot.WorldPosition.x + 12, ActiveDot.WorldPosition.y + 12, 0) - WantedPos2 + WantedPos2, new Vector3(ActiveDot.WorldPosition.x + 12, ActiveDot.WorldPosition.y - 12, 0) - WantedPos2 + WantedPos2, Color.green);
          Debug.DrawLine(new Vector3(ThisFrameDot.WorldPosition.x + 12, ThisFrameDot.WorldPosition.y + 12, 0) - WantedPos2 + WantedPos2, new Vector3(ThisFrameDot.WorldPosition.x + 12, ThisFrameDot.WorldPosition.y - 12, 0) - WantedPos2 + WantedPos2, Color.green);
          Debug.DrawLine(new Vector3(ActiveDot.WorldPosition.x - 12, ActiveDot.WorldPosition.y - 12, 0) - WantedPos2 + WantedPos2, new Vector3(ActiveDot.WorldPosition.x - 12, ActiveDot.WorldPosition.y + 12, 0) - WantedPos2 + WantedPos2, Color.green);
          Debug.DrawLine(new Vector3(ThisFrameDot.WorldPosition.x - 12, ThisFrameDot.WorldPosition.y - 12, 0) - WantedPos2 + WantedPos2, new Vector3(ThisFrameDot.WorldPosition.x - 12, ThisFrameDot.WorldPosition.y + 12, 0) - WantedPos2 + WantedPos2, Color.green);
          // CheckInt keeps the last code that is not -1. The far end becomes the new start only
          // when the step lands near a dot, the touch projection reached that end (Changed 0), and
          // the player is within 40 of it.
          int Check = CheckClose(WantedPos2, WantedPos);
          if (Check != -1) 
          {
            CheckInt = Check;
          }
          if (Check != -1  && Changed == 0) 
          {
            if ((new Vector3(ThisFrameDot.WorldPosition.x, ThisFrameDot.WorldPosition.y, 0) - transform.position).magnitude < 40) 
            {
              ActiveDot = ThisFrameDot;
            }
          }
        }
        
    }


    /// <summary>
    /// Returns 0 within 20 of either end. Otherwise it returns 1 to 4 for a 12-radius circle around
    /// the corner offsets (+12,+12), (-12,+12), (+12,-12), (-12,-12), and -1 if none match. For
    /// example, (x+20, y+20) is 28.3 from the dot but 11.3 from its (+12,+12) corner, so it gives
    /// 1.
    /// </summary>
    int CheckClose(Vector3 WantedPos2,Vector3 WantedPos) 
    {
      if((new Vector3(ActiveDot.WorldPosition.x, ActiveDot.WorldPosition.y, 0) - WantedPos2).magnitude< 20 || (new Vector3(ThisFrameDot.WorldPosition.x, ThisFrameDot.WorldPosition.y, 0) - WantedPos2).magnitude<20)
      {
          return 0;
      }
      else if ((new Vector3(ActiveDot.WorldPosition.x + 12, ActiveDot.WorldPosition.y + 12, 0) - WantedPos2).magnitude < 12 || (new Vector3(ThisFrameDot.WorldPosition.x + 12, ThisFrameDot.WorldPosition.y + 12, 0) - WantedPos2).magnitude<12)
      {
        return 1;
      }
      else if ((new Vector3(ActiveDot.WorldPosition.x - 12, ActiveDot.WorldPosition.y + 12, 0) - WantedPos2).magnitude < 12 || (new Vector3(ThisFrameDot.WorldPosition.x - 12, ThisFrameDot.WorldPosition.y + 12, 0) - WantedPos2).magnitude<12)
      {
        return 2;
      }
      else if ((new Vector3(ActiveDot.WorldPosition.x + 12, ActiveDot.WorldPosition.y - 12, 0) - WantedPos2).magnitude < 12 || (new Vector3(ThisFrameDot.WorldPosition.x + 12, ThisFrameDot.WorldPosition.y - 12, 0) - WantedPos2).magnitude<12)
      {
        return 3;
      }
      else if ((new Vector3(ActiveDot.WorldPosition.x - 12, ActiveDot.WorldPosition.y - 12, 0) - WantedPos2).magnitude < 12 || (new Vector3(ThisFrameDot.WorldPosition.x - 12, ThisFrameDot.WorldPosition.y - 12, 0) - WantedPos2).magnitude<12)
      {
        return 4;
      }
      return -1;
    }

    /// <summary>
    /// Projects P onto AB as t = AB·AP / |AB|², snapping t below 0.1 to 0 and above 0.9 to 1;
    /// Passed is then 0 at B, 1 at A and -1 between. Example: A (0,0), B (100,0), P (50,30), limit
    /// 510 gives t 0.5 and closest point (50,0). The squared offset of 900 exceeds 510, so mul is
    /// 0.567 and the result is (50,17). Outside is true only when no scaling was needed.
    /// </summary>
    public Vector2 GetClosestPoint(Vector2 PointA, Vector2 PointB, Vector2 PointP, float OffsetAlowed, out int Passed, out bool Outside)
    {
      Vector2 AP = PointP - PointA; //Vector from A to P   
      Vector2 AB = PointB - PointA; //Vector from A to B   
      float magnitudeAB = AB.sqrMagnitude;//Magnitude of AB vector (it's length squared)     
      float ABAPproduct = Vector3.Dot(AB, AP);//DOT product of AB and AP  
      float distance = ABAPproduct / magnitudeAB; //The normalized "distance" from a to your closest point   
      distance = (distance < 0.1f) ? 0 : distance;
      distance = (distance > 0.9f) ? 1 : distance;
      Passed = (distance>0.95f) ? 0 : -1;
      Passed = (distance < 0.05f) ? 1 : Passed;
      Vector2 Closest = new Vector2(PointA.x + AB.x * distance, PointA.y + AB.y * distance);
      float mul = ((PointP - Closest).sqrMagnitude > OffsetAlowed) ? OffsetAlowed / (PointP - Closest).sqrMagnitude : 1;
      if (mul == 1)
      {
          Outside = true;
      }
      else
      {
          Outside = false;
      }
      return Closest + (PointP - Closest) * mul;
    }

        /// <summary>
        /// Plays a clip from a temporary object placed at the main camera; the object is destroyed
        /// after clip.length seconds.
        /// </summary>
        private AudioSource PlayAudioClipParent3D(AudioClip clip, float volume)
        {
            GameObject asGameObject = new GameObject("One shot audio2");

            asGameObject.transform.parent = Camera.main.transform;
            asGameObject.transform.localPosition = Vector3.zero;

            AudioSource asSource = asGameObject.AddComponent<AudioSource>();
            asSource.minDistance = 300f;
            asSource.clip = clip;
            asSource.volume = volume;

            asSource.rolloffMode = AudioRolloffMode.Linear;

            asSource.Play();

            Destroy(asGameObject, clip.length);

            return asSource;
        }
    }
    
}
