/*
 * Empty MonoBehaviour; attaching it adds no behaviour itself.
 */
using UnityEngine;

namespace PRIDALIN
{
	public class TouchDragListener : MonoBehaviour
	{
	}
}
