/*
 * A pooled sprite icon that fades its opacity toward 0 or 1 and slides by queued offsets, both
 * advanced each frame in Update. Show resets the fade state and activates the object, and FadeOut
 * ends with DeSpawn once opacity reaches 0, which returns the icon to its pool.
 */
using Rapid.Unity;
using Rapid.Sprites;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Sprite = Rapid.Sprites.Sprite;

namespace ZalteVio
{
	public class DownloadIcon : PooledObject
	{
		public Sprite Icon
		{
			get;
			protected set;
		}


		public override void CacheComponents()
		{
			base.CacheComponents();

			Icon = GetComponent<Sprite>();
		}

		public  void Show(SpriteType icon, bool fadeIn)
		{
			_fader = 0;
			_fading = fadeIn;
			_fadingOut = false;

			Icon.SetType(icon);
			Icon.Opacity = 0;

			if (!Active) SetActive(true);
		}

		private bool _fading;
		private float _fader = 0;
		private bool _fadingOut = false;

		private bool _moving;
		private Vector2 _mover = Vector2.zero;

		public void FadeIn()
		{
			_fader = 0;
			_fading = true;
			_fadingOut = false;
		}

		public void FadeOut()
		{
			_fadingOut = true;
			_fading = true;
		}

		public void Move(Vector2 amount)
		{
			_mover += amount;
			_moving = true;
		}

		private void Update()
		{
			if(_fading)
			{
				// _fading stays true until SeekLinear reports that _fader has reached its target.
				// Each step is twice the smoothed frame delta.
				_fading = !Rapid.Mathr.SeekLinear(ref _fader, _fadingOut ? 0 : 1, 2*Rapid.RTime.SmoothDelta);
				Icon.OpacityPercent = _fader;

				if (!_fading && _fadingOut)
					DeSpawn();
			}

			if(_moving)
			{
				// Each frame moves a fraction (5 × delta) of the remaining offset, which eases
				// out. Movement stops once the remainder is within 0.5 of zero, and that small
				// leftover is dropped.
				Vector2 i = _mover * 5 * Rapid.RTime.SmoothDelta;
				_mover = _mover - i;
				_moving = !Rapid.Unity.VMath.IsZero(_mover, 0.5f);
				transform.localPosition += new Vector3(i.x, i.y, 0);
			}
		}
	}
}
