/*
 * Component holding one public int array, serialized with its object.
 */
using System;
using UnityEngine;

[Serializable]
public class SimpelArray : MonoBehaviour
{
	public int[] simpelArray;
}
