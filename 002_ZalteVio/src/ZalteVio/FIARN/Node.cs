/*
 * Holds one board cell: its grid coordinates, world position, a priority score for each player,
 * the owner (-1 until set) and the token placed there.
 */
using UnityEngine;
namespace ZalteVio.FIARN
{
	public class Node{
		public int row,col;
		public Vector3 pos;
		public int priorityP1,priorityP2;
		public int ofPlayer;
		public Token token;
		public bool hasToken{get{ if(token==null) return false; else return true;}}
		public Node()
		{
			priorityP1=0;priorityP2=0;ofPlayer=-1;
		}
		public override string ToString ()
		{
			return "At->(" + row + "," + col + ") ->P1:" + priorityP1 +" ->P2:"+priorityP2;
		}
	}
}
