/*
 * Triggers device vibration through Unity's Handheld API.
 */
using UnityEngine;

namespace PRIDALIN
{
	public class HardWare
	{
		public static void VibrateDevice()
		{
			Handheld.Vibrate();
		}


	}
}
