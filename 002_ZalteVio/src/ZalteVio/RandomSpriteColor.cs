/*
 * Serializable pairing of one sprite with its candidate tint colors.
 */
using System;

using UnityEngine;

namespace ZalteVio
{
    [Serializable]
    public class RandomSpriteColor
    {
        public UnityEngine.Color[] Colors;

        public Rapid.Sprites.Sprite Sprite;
    }
}
