/*
 * Once at start, stretches the object's x position by the screen's aspect ratio relative to 1.6.
 * The position is taken in cameraOveride's space when that transform is set. The component then
 * disables itself.
 */
using UnityEngine;

[AddComponentMenu("Example Tools/RespositionButtonByScreen")]
public class RespositionButtonByScreen : MonoBehaviour
{
    public Transform cameraOveride;

    void Start()
    {
        var newRatio = ((float)Screen.width)/((float)Screen.height);
        var pos = transform.localPosition;
        if (cameraOveride)
        {
            pos = cameraOveride.InverseTransformPoint(transform.position);
        }
        var side = 1.0f;
        var oldRatio = 1.6f;
        if (newRatio > oldRatio)
        {
            side = -1.0f;
        }
        if (pos.x > 5)
        {
            side = side*-1;
        }
        // Example: a 16:9 screen with scale.x 2 and pos.x 3 gives side -1, adjustment -0.22 and a
        // new x of about 3.11.
        var newAdjustment = transform.localScale.x*((newRatio/oldRatio) - 1)*side;

        var newScale = transform.localScale;
        newScale.x = newScale.x*(newRatio/oldRatio);
        pos.x = pos.x*(newRatio/oldRatio) + newAdjustment;
        transform.localPosition = pos;
        if (cameraOveride)
        {
            transform.position = cameraOveride.TransformPoint(pos);
        }

        enabled = false;
    }
}
