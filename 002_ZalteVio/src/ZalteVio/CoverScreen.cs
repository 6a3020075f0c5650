/*
 * On Start resizes this object's SpriteQuad through AppUtils. With both axes set it does an
 * aspect-preserving fit, with an optional pixel inset; with only X set it scales to the screen
 * width. Y on its own does nothing.
 */
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio
{
    public class CoverScreen : MonoExtended
    {
        public bool X;
        public bool Y;
        public bool UseInset;
        public int InsetX;
        public int InsetY;

        private void Start()
        {
            if (X && Y)
            {
                if (UseInset)
                {
                    AppUtils.CoverScreen(GetComponent<SpriteQuad>(), new Point2(InsetX, InsetY), this.AppropriateCamera);
                }
                else
                {
                    AppUtils.CoverScreen(this.GetInterface<SpriteQuad>());
                }
                
            }
            else if (X)
            {
                AppUtils.CoverScreenX(GetComponent<SpriteQuad>(), this.AppropriateCamera);
            }
        }
    }
}
