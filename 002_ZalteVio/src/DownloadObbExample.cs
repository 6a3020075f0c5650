/*
 * An empty MonoBehaviour with no fields or methods; it does nothing.
 */
using UnityEngine;
using ZalteVio.Books;

public class DownloadObbExample : MonoBehaviour
{	
}
