/*
 * Scrolls the sibling repeating quad's UV offset by ScrollSpeed per smoothed second. The quad is
 * looked up once in CacheComponents, not each frame.
 */
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio {
public class ScrollQuadUv : MonoExtended {
    public Vector2 ScrollSpeed = new Vector2(0.05f, 0);

    private RepeatingUVQuad _quad;
    public override void CacheComponents() {
        base.CacheComponents();
        _quad = GetComponent<RepeatingUVQuad>();
    }

    void Update () {
        _quad.UVOffset += ScrollSpeed * RTime.SmoothDelta;
    }
}
}
