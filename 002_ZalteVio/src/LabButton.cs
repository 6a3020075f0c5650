/*
 * Turns a left click into a return-to-lab call: a ray from MainCam through the cursor is tested
 * against BtnCollider's axis-aligned bounds box, and on a hit Sender's GameSelectionScript.BackLab
 * runs.
 */
using UnityEngine;

public class LabButton : MonoBehaviour
{
    public GameObject Sender;
    public Collider BtnCollider;
    public Camera MainCam;
  void Start()
  {
      
  }

    void Update()
    {
        if (Input.GetMouseButtonDown(0) && MainCam)
        {
            Ray ray = MainCam.ScreenPointToRay(Input.mousePosition);
            if (BtnCollider.bounds.IntersectRay(ray))
            {
                Sender.GetComponent<ZalteVio.Movies.GameSelectionScript>().BackLab();
            }
        }
    }
}
