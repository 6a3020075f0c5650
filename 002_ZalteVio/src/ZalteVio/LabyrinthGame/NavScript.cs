/*
 * Moves this object across the NavMesh toward the point under the held left mouse button, after
 * snapping its spawn position onto the mesh. Each held frame moves the agent a quarter of the
 * remaining way, so a hit 40 units away gives a move of 10, then 7.5.
 */
using UnityEngine;
using ZalteVio.LabyrinthGame;

namespace ZalteVio.LabyrinthGame
{
  public class NavScript : MonoBehaviour
  {
    public NavMesh M;
    private NavMeshAgent agent;
    public Camera MainC;
    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        // Override the spawn position to make sure it is on the NavMesh
        Vector3 testPos = transform.position;
        NavMeshHit hit;
        // Searches within 700 units using area mask 1. On success, the position snaps to the mesh
        // and agent refers to a newly added NavMeshAgent.
        if (NavMesh.SamplePosition(testPos, out hit, 700, 1))
        {
            transform.position = hit.position;
            agent = gameObject.AddComponent<NavMeshAgent>();
        }


    }

    void Update()
    {
 

        if (Input.GetMouseButton(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, 2000))
            {
              // Needs an ObjectiveScript on the same object; the first hit turns off its arrow
              // hint.
              if (GetComponent<ObjectiveScript>().Animate)
              {
                  GetComponent<ObjectiveScript>().Animate = false;
                  GetComponent<ObjectiveScript>().ArowOBj.SetActive(false);
              }
                if (agent)
                {
                    agent.Move((hit.point - transform.position) * 0.25f);
                }
            }
        }
    }
  }
}
