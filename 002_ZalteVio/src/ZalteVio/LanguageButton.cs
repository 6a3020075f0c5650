/*
 * Pooled GUI entry pairing a flag sprite with its button; it has no behavior of its own.
 */
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;

namespace ZalteVio
{
    public class LanguageButton : PooledObject
    {
        public Sprite FlagIcon;
        public Button FlagButton;
    }
}
