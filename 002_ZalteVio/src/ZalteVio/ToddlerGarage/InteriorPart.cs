/*
 * Interior part identified by an InteriorPartId, with static lookups that map each id to an
 * integer depth order and a float offset. It also detaches itself from its parent and deactivates
 * when returned to its pool.
 */
using UnityEngine;

namespace ZalteVio.ToddlerGarage
{
	public class InteriorPart : BasePart
	{
		public InteriorPartId Id;
		public bool CanDrop = true;

		public InteriorPart Prefab { get; set; }

		/// <summary>
		/// Radio has the lowest value (-100) and Board the highest listed (-20). Unlisted ids get
		/// 0, and NoPart gets int.MaxValue, so it sorts after every other id.
		/// </summary>
		public static int GetZ(InteriorPartId id)
		{
			switch (id)
			{
				case InteriorPartId.NoPart: return int.MaxValue;
				case InteriorPartId.Radio: return -100;
				case InteriorPartId.SpecialButton: return -90;
				case InteriorPartId.Levers: return -80;
				case InteriorPartId.SteeringWheel: return -70;
				case InteriorPartId.Panel: return -50;
				case InteriorPartId.Board: return -20;
				default: return 0;
			}
		}

		/// <summary>
		/// These values are separate from GetZ and do not follow the same order; for example, Panel
		/// is 20 and Board is 40.
		/// </summary>
		public static float GetZf(InteriorPartId id)
		{
			switch (id)
			{
				case InteriorPartId.NoPart: return 0;
				case InteriorPartId.Radio: return -10;
				case InteriorPartId.SpecialButton: return 0;
				case InteriorPartId.Levers: return -20;
				case InteriorPartId.SteeringWheel: return -25;
				case InteriorPartId.Panel: return 20;
				case InteriorPartId.Board: return 40;
				default: return 0;
			}
		}

		/// <summary>
		/// Detaching first means the part does not stay under its last root after it goes back to
		/// the pool.
		/// </summary>
		public override void DeSpawn()
		{
			transform.parent = null;
			base.DeSpawn();
			SetActive(false);
		}
	}
}
