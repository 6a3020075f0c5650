/*
 * A download overlay that shows one icon per queued item, with a progress bar and a percent label.
 * Show queues an icon and plays the intro animation if the overlay is hidden. Dequeue fades the
 * front icon and shifts the rest left by one spacing. When the queue is empty, it plays the
 * animation in reverse and re-enables Update, which deactivates the overlay once the animation
 * stops. Only the first MaxIcons icons fade in, and later ones stay invisible until Dequeue fades
 * them in.
 */
using System.Collections.Generic;
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio
{
	public class DownloadScreen : MonoExtended
	{
		public static DownloadScreen Instance;

		public EaseAnimator2 Animator;

		public Scale9Quad ProgressQuad;
		public float MinSize;

		public Scale9Quad BgQuad;

		public TextMesh PercentText;

		public TextMesh TitleText;

		public PoolReference IconPool;
		public Transform IconRoot;
		public float IconSpacing = 40;
		public int MaxIcons = 10;

		public float Percent
		{
			set
			{
				value = Rapid.Mathr.Clamp01(value);
				ProgressQuad.Width = Rapid.Mathr.Lerp(value, MinSize, BgQuad.Width);
				
				int v = Rapid.Mathr.RoundInt(value*100);
				// _percentNum starts at -1, so the first assignment always writes the label. After
				// that, the text changes only when the rounded percent changes.
				if (_percentNum != v)
				{
					_percentNum = v;
					PercentText.text = v.ToString() +"%";
				}
			}
		}
		private List<DownloadIcon> _downloadQueue = new List<DownloadIcon>();
		private int _percentNum = -1;
		protected override void Awake()
		{
			base.Awake();
			Instance = this;
			IconPool.Initialize();
		}

		void Start()
		{
			SetActive(false);
		}
		public void Show(SpriteType icon)
		{
			Queue(icon);

			if (!Active)
			{
				SetActive(true);
				Animator.Play(0, false, 0);
			}

			Percent = 0;
			// Update is disabled so it cannot hide the overlay while the intro animation is still
			// playing.
			enabled = false;
		}

		public void Queue(SpriteType icon)
		{
			Debug.Log("_downloadQueue.queue " + icon.Id);
			DownloadIcon g = IconPool.GetObject<DownloadIcon>();
			g.transform.SetParent(IconRoot);
			g.transform.localPosition = new Vector3(IconSpacing * _downloadQueue.Count, 0, -0.1f);

			g.Show(icon, _downloadQueue.Count < MaxIcons);
			_downloadQueue.Add(g);
		}

		public void Dequeue()
		{
			if (MovieManagerScreen.Instance != null)
			{
				MovieManagerScreen.Instance.UpdateAllMovies();
			}

			_downloadQueue[0].FadeOut();
			_downloadQueue.RemoveAt(0);
			Debug.Log("_downloadQueue.Count " + _downloadQueue.Count);
			if (_downloadQueue.Count <= 0)
			{
				Animator.Play(0, true, 0);
				enabled = true;
			}
			else
			{
				// With MaxIcons 10 and 10 icons left, the icon at index 9 was hidden when queued
				// and now fades in.
				if (_downloadQueue.Count >= MaxIcons)
					_downloadQueue[MaxIcons-1].FadeIn();
				
				foreach(DownloadIcon i in _downloadQueue)
				{
					i.Move(new Vector2(-IconSpacing, 0));
				}
			}
		}

		private void Update()
		{
			if (!Animator.IsPlaying) SetActive(false);
		}
	}
}
