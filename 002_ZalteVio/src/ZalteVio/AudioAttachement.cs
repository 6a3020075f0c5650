/*
 * Holds an AudioClip on a GameObject; it has no behavior of its own.
 */
using UnityEngine;

namespace ZalteVio
{
    public class AudioAttachement : MonoBehaviour
    {
        public AudioClip Clip;
    }
}
