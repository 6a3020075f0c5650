/*
 * Empty component that adds no behaviour of its own.
 */
using UnityEngine;
using PRIDALIN;
using Rapid;

namespace NewFlyGame 
{
	public class ObjectPlacement : MonoBehaviour
	{
	}
}
