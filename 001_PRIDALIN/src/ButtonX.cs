using UnityEngine;

namespace PRIDALIN
{
	public class ButtonX : MonoBehaviour
	{
		// ButtonReposition shifts by 5 * anchor * (ideal - actual aspect), so the right edge needs -1 to move out on wider screens.
		public enum HorizontalAnchor : int
		{
			Left = 1,
			Center = 0,
			Right = -1
		}

		public enum VerticalAnchor : int
		{
			Bottom = 1,
			Center = 0,
			Top = -1
		}
	}
}
