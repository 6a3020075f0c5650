/*
 * Flashes a pooled sprite on a timer. After more than FlashInterval seconds without flashing,
 * Update cycles the tint through FlashColors every SubFlashInterval seconds, then restores
 * NormalColor and starts waiting again.
 */
using UnityEngine;


using Rapid;
using Rapid.Unity;
using Rapid.Sprites;
using Sprite = Rapid.Sprites.Sprite;

public class FlashSprite : PooledObject
{
	public float FlashInterval = 3.5f;
	public float SubFlashInterval = 0.03f;
	public int Flashes = 20;
	public Color32 NormalColor;
	public Color32[] FlashColors;

	private Sprite _sprite;
	private float _flashTimer = 0;
	private float _subTimer = 0;

	private int _flashCounter = 0;

	public override void CacheComponents()
	{
		base.CacheComponents();

		_sprite = GetComponent<Sprite>();
	}

	private void Update()
	{
		float delta = RTime.Delta;

		_flashTimer += delta;
		if(_flashTimer > FlashInterval)
		{
			_subTimer += delta;
			if(_subTimer >= SubFlashInterval)
			{
				_subTimer -= SubFlashInterval;

				_flashCounter++;
				// With Flashes = 20, ticks 1 to 19 show FlashColors[count % Length], so the first
				// color shown is index 1. Tick 20 resets both counters and restores NormalColor.
				if(_flashCounter >= Flashes)
				{
					_flashTimer = 0;
					_flashCounter = 0;
					_sprite.Tint = NormalColor;
				}
				else
					_sprite.Tint = FlashColors[_flashCounter % FlashColors.Length];
			}
		}
	}
}
