/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;

namespace ZalteVio.Police
{
public class ObjectPlacement : MonoBehaviour
{

}
}
