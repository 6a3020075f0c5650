/*
 * Activates the object when the running platform is listed in EnabledOnPlatforms and deactivates
 * it otherwise, with Invert swapping the two. The check runs at Start and on each enable.
 */
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio {
public class PlatformDependent : MonoExtended {

    public RuntimePlatform[] EnabledOnPlatforms;
    public bool Invert = false;
	void Start () {
        RuntimePlatform platform = Application.platform;   
        for (int i = 0; i < EnabledOnPlatforms.Length; i++) {
                RuntimePlatform plat2 = EnabledOnPlatforms[i];
                if (platform == plat2) {
                    SetActive(!Invert);
                    return;
                }
            }


        SetActive(Invert);
	}
    
    void OnEnable(){
        Start();
    }
}
}
