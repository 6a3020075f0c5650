/*
 * Gives a group of sprites one matching random color scheme each time the object is enabled, by
 * picking a single index and applying it to every entry's color list.
 */
using System;
using System.Collections.Generic;
using Rapid;
using Rapid.Unity;
using Rapid.Sprites;
using Rapid.Input;
using UnityEngine;

public class RandomizeSpriteColors : MonoExtended
{
    public List<ZalteVio.RandomSpriteColor> Variations;

	void Start()
    {
        // OnEnable bails out while _transform is null, so Start runs it again to apply the colors
        // on the first appearance.
        OnEnable();
	}

    int _current = 0;

    void OnEnable()
    {
        if (_transform == null)
            return;

        // The index range comes from the first entry only, so every entry needs at least that many
        // colors.
        _current = UnityEngine.Random.Range(0, Variations[0].Colors.Length);

        UpdateColors();
    }

    void UpdateColors()
    {
        foreach (var i in Variations)
        {
            i.Sprite.Tint = i.Colors[_current];
        }
    }
}
