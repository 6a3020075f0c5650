/*
 * Per-level data: the background image name, the piece image names, and the parent of the outline
 * target positions.
 */
using System;
using UnityEngine;

namespace ZalteVio
{
	[Serializable]
	public class PuzzleLevel
	{
		public string Background;
		public string[] Pieces;

		public Transform PiecePositions;
	}
}
