/*
 * Destroys its own GameObject on the first frame its AudioSource is not playing, so a one-shot
 * sound object removes itself.
 */
using UnityEngine;

public class AudioAutoDestroy : MonoBehaviour
{
    public AudioSource Audio;

    private void Awake()
    {
        Audio = GetComponent<AudioSource>();
    }

	// Update is called once per frame
    private void Update()
    {
        if (Audio.isPlaying)
        {
            return;
        }
        Destroy(gameObject);
    }
}
