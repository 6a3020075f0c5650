/*
 * Runs an ordered chain of pickups in which only the head of ObjList is the target. Touching the
 * head hides it, removes it, shows the next one and plays Collect. Until Animate is cleared
 * (NavScript clears it on the first click), a hint arrow pulses and blinks; after that, the head
 * objective pulses instead. Win becomes true once the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalteVio.Movies;

namespace ZalteVio.LabyrinthGame
{
    public class ObjectiveScript : MonoBehaviour
    {
        public GameObject ArowOBj;
        public bool Animate = true;
        public List<Transform> ObjList= new List<Transform>();
        public bool MeshB;
        public bool AddStar;
        public AudioClip Collect;
        public float ScaleTimmer;

        public bool Win;
        public float AnTImmer = 1.2f;
        void Update()
        {
            if (Animate)
            {
                ScaleTimmer += Time.deltaTime * 5;
                // MeshB selects a taller pulse: x from 0.8 to 1.0 and y from 1.1 to 1.5, instead
                // of 0.4 to 0.6 on both axes.
                if (MeshB)
                {
                    ArowOBj.transform.localScale = new Vector3(0.9f + 0.1f * Mathf.Cos(ScaleTimmer), 1.3f + 0.2f * Mathf.Cos(ScaleTimmer), 1);
                }
                else
                {
                    ArowOBj.transform.localScale = new Vector3(0.5f + 0.1f * Mathf.Cos(ScaleTimmer), 0.5f + 0.1f * Mathf.Cos(ScaleTimmer), 1);
                }
                // The arrow shows for 1.2 seconds at first, then cycles between 0.5 seconds hidden
                // and 0.8 seconds shown.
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
            else
            { 
                ScaleTimmer += Time.deltaTime * 5;
                if (ObjList.Count > 0)
                {
                    ObjList[0].localScale = new Vector3(0.9f + 0.1f * Mathf.Cos(ScaleTimmer), 0.9f + 0.1f * Mathf.Cos(ScaleTimmer), 1);
                }
                // The timer keeps cycling here but no longer toggles the arrow.
                if (AnTImmer > 0)
                {
                    AnTImmer -= Time.deltaTime;
                    if (AnTImmer < 0)
                    {
                        AnTImmer = -0.5f;
                    }
                }
                else
                {
                    AnTImmer += Time.deltaTime;
                    if (AnTImmer > 0)
                    {
                        AnTImmer = 0.8f;
                    }
                }
            }
            AddStar = false;
            if (ObjList.Count > 0)
            {
                // Within about 31.7 units (squared 1002) the head is collected. AddStar is true
                // only for that frame, because it is cleared just above.
                if ((ObjList[0].position - transform.position).sqrMagnitude < 1002)
                {
                    AddStar = true;
                    ObjList[0].gameObject.SetActive(false);
                    // Remove drops the first match, which here is index 0, so the next objective
                    // becomes the head and is made active.
                    ObjList.Remove(ObjList[0]);
                  if (ObjList.Count > 0) 
                  {
                    ObjList[0].gameObject.SetActive(true);
                  }
                  PlayAudioClipParent3D(Collect, 1);
                }
            }
            else 
            {
              // An empty list, including one that was empty from the start, sets Win on every
              // frame.
              Win = true;
            }
        }

        /// <summary>
        /// Plays the clip from a temporary object at the main camera; the object is destroyed after
        /// clip.length seconds.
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
