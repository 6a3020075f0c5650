/*
 * On start, optionally shrinks the object when the screen's aspect ratio is below the ideal one.
 * It then shifts the object sideways by an amount scaled by the anchor's integer value and the gap
 * between the two ratios.
 */
using UnityEngine;

namespace PRIDALIN
{
	[AddComponentMenu("PRIDALIN/UI/Button Reposition")]
	public class ButtonReposition :MonoBehaviour
	{
        #region Repositioning
        public ButtonX.HorizontalAnchor horizontalAnchor = ButtonX.HorizontalAnchor.Center;
		public ButtonX.VerticalAnchor verticalAnchor = ButtonX.VerticalAnchor.Center;
		public bool DoScaleAccToScreen = false;

		private void Start () {
            if (DoScaleAccToScreen) {
                float aspectRatioRatio = UI.aspectRatio / UI.idealAspectRatio;
                // Scaling happens only on narrower screens; at an equal or wider ratio the scale
                // stays as it is.
                if (aspectRatioRatio < 1) { transform.localScale *= aspectRatioRatio; }
			}

            transform.position = GetScreenRepositionVector(transform.position, horizontalAnchor);
        }

        public static Vector3 GetScreenRepositionVector(Vector3 sr, ButtonX.HorizontalAnchor _horizontalAnchor)
        {
            // Only x changes; an anchor whose integer value is zero, or a matching aspect ratio,
            // leaves the position unchanged.
            return sr + Vector3.right * 5 * ((int)_horizontalAnchor) * (UI.idealAspectRatio - UI.aspectRatio);
        }
        #endregion
    }
}
