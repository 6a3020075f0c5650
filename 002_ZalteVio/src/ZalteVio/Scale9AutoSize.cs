/*
 * Sizes the sibling nine-slice quad to Target's bounds plus ExtendSize, never below MinSize on
 * either axis, on enable or on a Rescale call. With HideIfMinSize, a quad left at the minimum is
 * hidden.
 */
using Rapid.Unity;
using UnityEngine;
namespace ZalteVio {
public class Scale9AutoSize : MonoExtended {
    public Renderer Target;
    public Vector2 MinSize = Vector2.zero;
    public Vector2 ExtendSize = Vector2.zero;
    public bool HideIfMinSize = false;
    void OnEnable() {
        Rescale();
    }
    public void Rescale() {
        var s = GetComponent<Rapid.Sprites.Scale9Quad>();
        s.Size2 = VMath.Max(MinSize, Target.bounds.Bounds2().Size + ExtendSize );
        s.renderer.enabled = !(HideIfMinSize && s.Size2.x <= MinSize.x && s.Size2.y <= MinSize.y);
    }
}
}
