/*
 * Plays a victory overlay whenever something sets Victory. The Quad fades in while TrophyRoot
 * grows, then after a short pause both shrink and fade out again. The outro only starts once
 * StarScoreScreen is done or inactive. When both have finished, Reset clears Victory and puts
 * every firework back to its starting state. All per-run state lives in FadeIn, RandomTimmer and
 * the Victory flag, and only Update changes it.
 */
using UnityEngine;
using Rapid;
using Rapid.Unity;
using Rapid.Sprites;

public class VictoryScript : MonoBehaviour
{
    public GameObject TrophyRoot;
    public bool Victory;
    public GameObject[] FireworkList;
    public GameObject Quad;
    /// <summary>
    /// Seconds spent in the hold phase after the fade-in. Once it reaches 0.6 s the outro may
    /// begin. It is zeroed only when the outro completes, just before Reset.
    /// </summary>
    private float RandomTimmer;
    private bool FadeIn = true;
    const float FadeValue = 0.25f;

    /// <summary>
    /// Local Y that Reset moves every firework back to; x and z are kept.
    /// </summary>
    private float localYPosition = -2f;

    /// <summary>
    /// Turns Victory off so Update idles. Each firework gets its MeshRenderer and SpriteEdit
    /// enabled, and its FireworkHidden disabled with _remove cleared and _timer set to 0.4.
    /// </summary>
    void Reset()
    {
        FadeIn = true;
        Victory = false;
        foreach (GameObject i in FireworkList)
        {
            i.GetComponent<MeshRenderer>().enabled = true;
            i.GetComponent<SpriteEdit>().enabled = true;
            i.GetComponent<ZalteVio.Movies.FireworkHidden>()._remove = false;
            i.GetComponent<ZalteVio.Movies.FireworkHidden>().enabled = false;
            i.GetComponent<ZalteVio.Movies.FireworkHidden>()._timer = 0.4f;
            var pos = i.GetComponent<ZalteVio.Movies.FireworkHidden>().transform.localPosition;
            i.GetComponent<ZalteVio.Movies.FireworkHidden>().transform.localPosition = new Vector3(pos.x, localYPosition, pos.z);
        }
    }

	void Update () 
    {
        if (Victory)
        {
            if (FadeIn)
            {
                // Alpha rises by 4 per second, so a fully transparent quad is opaque after about
                // 0.25 s. The clamp and white colour below also force RGB back to 1 every frame.
                Quad.GetComponent<MeshRenderer>().material.color += new Color(0f, 0f, 0f, Time.deltaTime * 4f);

                float Alpha = Quad.GetComponent<MeshRenderer>().material.color.a;
                Alpha = Mathf.Clamp(Alpha, 0f, 1f);
                Quad.GetComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, Alpha);

                Vector3 Temp = TrophyRoot.transform.localScale;
                Temp += new Vector3(Time.deltaTime, Time.deltaTime, 0f);
                // Both axes take Temp.x, capped at 0.3. Growing at 1 per second, the trophy
                // reaches 0.3 from zero in about 0.3 s.
                TrophyRoot.transform.localScale = new Vector3(Mathf.Clamp(Temp.x, 0f, 0.3f), Mathf.Clamp(Temp.x, 0f, 0.3f), 1f);

                // An exact comparison works here because Mathf.Clamp returns exactly 1 once the
                // sum passes it.
                if (Alpha == 1f)
                {
                    FadeIn = false;
                }
            }
            else
            {
                if (RandomTimmer < 0.6f)
                {
                    RandomTimmer += Time.deltaTime;
                }
                else
                {
                    // The outro is held back while the star score screen is still active and not
                    // done.
                    if (ZalteVio.ToddlerGarage.StarScoreScreen.Instance.IsDone || ZalteVio.ToddlerGarage.StarScoreScreen.Instance.Active == false)
                    {
                        Vector3 Temp = TrophyRoot.transform.localScale;
                        Temp -= new Vector3(Time.deltaTime * 1f, Time.deltaTime * 1f, 0f);
                        TrophyRoot.transform.localScale = new Vector3(Mathf.Clamp(Temp.x, 0f, 0.3f), Mathf.Clamp(Temp.x, 0f, 0.3f), 1f);

                        // Fades at 10 per second, about 0.1 s from opaque. The trophy shrinks at 1
                        // per second, so from 0.3 it takes about 0.3 s.
                        Quad.GetComponent<MeshRenderer>().material.color -= new Color(0f, 0f, 0f, Time.deltaTime * 10f);

                        float Alpha = Quad.GetComponent<MeshRenderer>().material.color.a;
                        Alpha = Mathf.Clamp(Alpha, 0f, 1f);
                        Quad.GetComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, Alpha);

                        if(Alpha == 0f)
                        {
                            // Resetting needs both the transparent quad and a zero trophy scale,
                            // so whichever finishes last decides when the sequence rearms.
                            if(TrophyRoot.transform.localScale.x == 0f)
                            {
                                RandomTimmer = 0f;
                                Reset();
                            }
                        }
                    }
                }
            }
        }
	}
}
