/*
 * Shows or hides Target, or this object when Target is unset, by whether an integer player
 * preference exists and is above zero, with Inverted flipping the result.
 */
using Rapid.Unity;
using UnityEngine;

public class PlayerPrefsDependent : MonoExtended {
    public GameObject Target;
    public bool Inverted;
    public string PlayerPrefKey = "enter key";
    private bool _started;

    /// <summary>
    /// Before Start has run, the check is skipped; Start does the first one.
    /// </summary>
    void OnEnable() {
        if (_started)
            Check();
    }

    public void Start() {
        _started = true;
        Check();
    }

    void Check() {
        bool visible = PlayerPrefs.HasKey(PlayerPrefKey) && PlayerPrefs.GetInt(PlayerPrefKey) > 0;
        if (Inverted)
            visible = !visible;

        if (Target != null)
            Target.SetActive(visible);
        else
            SetActive(visible);
    }
}
