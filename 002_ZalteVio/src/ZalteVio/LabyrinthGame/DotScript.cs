/*
 * Defines a node in the labyrinth path graph. WorldPosition is the point LabyrinthPlayer measures
 * distances against, and LinkedList holds the nodes that can be reached from this one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZalteVio.LabyrinthGame
{
    public class DotScript : MonoBehaviour
    {
        public Vector2 WorldPosition;
        public List<DotScript> LinkedList = new List<DotScript>();
        void OnEnable()
        {
            for (int i = 0; i < LinkedList.Count; i++)
            {
                // Draws a red line to each linked dot, which stays visible in the Scene view for
                // 80 seconds.
                Debug.DrawLine(new Vector3(transform.position.x, transform.position.y,0),new Vector3(LinkedList[i].transform.position.x, LinkedList[i].transform.position.y,0),Color.red, 80);
                Vector3 Differrence = (LinkedList[i].transform.position - transform.position).normalized;
                Differrence = new Vector3(1, 1) - Differrence;
                Differrence = new Vector3(Differrence.y, Differrence.x) * 16;
            }
        }
        void ada()
        {
            for (int i = 0; i < LinkedList.Count; i++)
            {
                // Places a capsule at the midpoint of each link. Vector2.Angle is unsigned (0 to
                // 180), so a link to the right and a link to the left both give 90 degrees.
                Vector2 SpawnPos = transform.position + (LinkedList[i].transform.position - transform.position) * 0.5f;
                float AnglSpawn = Vector2.Angle(Vector2.up, (LinkedList[i].transform.position - transform.position).normalized);
                GameObject Test = GameObject.CreatePrimitive(PrimitiveType.Capsule);
                Test.transform.position = SpawnPos;
                Test.transform.rotation = Quaternion.Euler(new Vector3(0, 0, AnglSpawn));
            }
        }
    }
}
