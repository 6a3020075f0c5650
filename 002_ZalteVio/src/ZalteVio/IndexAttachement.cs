/*
 * Holds an integer index on a GameObject; it has no behavior of its own.
 */
using UnityEngine;

namespace ZalteVio
{
    public class IndexAttachement : MonoBehaviour
    {
        public int Index;
    }
}
