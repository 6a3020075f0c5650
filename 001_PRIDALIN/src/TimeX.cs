/*
 * Holds 256 separate time-scale channels. All of them start at 1 when the array is first read, and
 * they can be set to 0 or back to 1 together.
 */
using UnityEngine;

namespace PRIDALIN
{
	public class TimeX {

		static float[] _timeScale = new float[256];
		static bool istimeInitDone = false ;
		public static float[] timeScale {
			// The lazy reset runs on the first get. Assigning a new array through the setter skips
			// it, and a later first get would then overwrite that array with ones.
			get {
				if(!istimeInitDone)
				{
					istimeInitDone =true ;
					NormalizeAllTimeScales();
				}
				return _timeScale;
			}
			set {
				_timeScale = value;
			}
		}

		public static void FreezeAllTimeScales()
		{
			for(int i =0 ; i <256 ; i ++)
			{
				timeScale[i] = 0 ;
			}
		}

		public static void NormalizeAllTimeScales()
		{
			for(int i =0 ; i <256 ; i ++)
			{
				timeScale[i] = 1 ;
			}
		}

	}
}
