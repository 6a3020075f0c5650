/*
 * Starts a game when this menu object is clicked. NigthHidden chooses night or day mode on
 * GameObj's GameScript, then a button sound plays and InMEnu is cleared, so GameScript stops
 * parking the camera. The camera then jumps to x 0 and a first target is picked.
 */
using UnityEngine;
using Rapid.Unity;
namespace ZalteVio.ToddlerGarage
{
    public class MenuScript : MonoExtended
    {
        public GameObject ButtonObject;
        public GameObject GameObj;
        public bool NigthHidden = false;

	    // Update is called once per frame
	    void Update ()
        {

	    }
        void OnMouseDown()
        {
            if (NigthHidden == true)
            {
                GameObj.GetComponent<GameScript>().NigthMode = true;
            }
            else
            {
                GameObj.GetComponent<GameScript>().NigthMode = false;
            }
            ButtonObject.audio.Play();
            GameObj.GetComponent<GameScript>().InMEnu = false;
            Vector3 org = GameObj.GetComponent<GameScript>().MainCamera.transform.position;
            GameObj.GetComponent<GameScript>().MainCamera.transform.position = new Vector3(
                                                            0,
                                                            org.y, 
                                                            org.z);
            // NewPersoneToFind replaces the target chosen at startup with a character other than
            // the current ID.
            GameObj.GetComponent<GameScript>().NewPersoneToFind();
        }
    }
}
