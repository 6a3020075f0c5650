/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
namespace FireGame
{
	using UnityEngine;

	public class ObjectPlacement : MonoBehaviour
	{
	}
}
