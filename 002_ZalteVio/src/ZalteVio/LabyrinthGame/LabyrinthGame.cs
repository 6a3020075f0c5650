/*
 * Holds references to the player's ObjectiveScript and to a list of GameObjects.
 */
using UnityEngine;
using System.Collections.Generic;
namespace ZalteVio.LabyrinthGame
{
	public class LabyrinthGame : MonoBehaviour
	{
		public ObjectiveScript Player;
    public List<GameObject> LinkedList2 = new List<GameObject>();
	}
}
