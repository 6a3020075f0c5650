/*
 * Sets the sibling sprite's size from Size once, at Start.
 */
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;

public class SetSpriteSizeOnStart : MonoExtended {
    public Vector2 Size;
    void Start() {
        GetComponent<SpriteBase>().SetSize(Size.x, Size.y);
    }

}
