/*
 * Declares a MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace LuckyUnLucky
{
    public class ObjectPlacement : MonoBehaviour
    {
    }
}
