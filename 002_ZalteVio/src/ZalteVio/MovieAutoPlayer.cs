/*
 * Runs an auto-play screen that plays each playable movie of a collection in turn, with a
 * countdown before each one. AutoPlay opens the screen and picks the first playable movie after
 * _autoPlayIndex. Update then drives the State machine: fade in the first icon, count down and
 * play, slide to the next icon, repeat. When no movie is left, or StopAutoPlay is called, the
 * icons fade out and CloseAutoPlay hides the screen. _iconReel holds at most two pooled icons: the
 * current movie at index 0 and the incoming one at index 1.
 */
using UnityEngine;
using System.Collections.Generic;

using Rapid;
using Rapid.Sprites;
using Sprite = Rapid.Sprites.Sprite;
using Rapid.Unity;
using Rapid.Unity.Localization;
using Rapid.Unity.Behaviours;

namespace ZalteVio
{
	public class MovieAutoPlayer : MonoExtended
	{
		/// <summary>
		/// StartAutoPlay fades in the first icon, PlayAuto counts down, NextMovie slides to the
		/// next icon and Close fades everything out.
		/// </summary>
		public enum State
		{
			None,
			StartAutoPlay,
			PlayAuto,
			NextMovie,
			Close,
		}

		private State	 				_state;
		private float					_autoPlayTimer;
		private int						_countDown;
		/// <summary>
		/// This is the rate at which an icon's OpacityPercent rises for each unit of
		/// RTime.SmoothDelta.
		/// </summary>
		private const float				FadeSpeed = 2f;

		public float					AutoPlayInterval = 3;
		/// <summary>
		/// A value of -1 means no movie has been picked yet, so the next search starts at index 0.
		/// </summary>
		private int						_autoPlayIndex = -1;

		public PoolReference			MovieIconNoBtn;
		public EaseAnimator2			NextMovieAnimator;
		public TextMesh					CountDown;
		public ColorTweener				Fade;

		public GameObject				AutoPlayScreen;
		public TextMesh					NextMovieText;
		private List<Sprite>			_iconReel;

		public GameObject				MovieCollection;
		private IMovieCollection		_movieCollection;

		protected override void Awake()
		{
			base.Awake();

			_iconReel = new List<Sprite>(8);
			// Takes the first IMovieCollection found on the MovieCollection object.
			_movieCollection = MovieCollection.GetInterfaces<IMovieCollection>()[0];
		}

		private void Update()
		{
			switch(_state)
			{
				case State.None: return;

				// Close waits for the Fade tween to end before releasing the icons and hiding the
				// screen.
				case State.Close:
					for (int i = 0; i < _iconReel.Count; ++i)
					{
						var icon = _iconReel[i];
						if (!icon.Active) continue;

						FadeOutIcon(icon, 4f);
					}

					if (!Fade.IsPlaying)
					{
						CloseAutoPlay();
					}
                    break;

				case State.StartAutoPlay:
					var title = _iconReel[0];
					title.OpacityPercent += (RTime.SmoothDelta * FadeSpeed);
					// Opacity runs up to 255, so the countdown only starts once the first icon is
					// fully shown.
					if (_iconReel[0].Opacity >= 255)
					{
						_state = State.PlayAuto;
						_autoPlayTimer = AutoPlayInterval;
						CountDown.gameObject.SetActive(true);
					}
					break;

				case State.PlayAuto:
					_autoPlayTimer -= RTime.Delta;

					// The label shows whole seconds rounded up, so 2.3 seconds left reads "3", and
					// it is only rewritten when that number changes.
					var sec = Mathr.CeilInt(_autoPlayTimer);
					if (sec != _countDown)
					{
						_countDown = sec;
						CountDown.text = _countDown.ToString();
					}

					if (_autoPlayTimer <= 0)
					{	
						Debug.Log("Play movie " + _movieCollection.MovieData[_autoPlayIndex].Id);
						// In the editor the movie is only logged, and the reel moves on without
						// playing it.
						if (!Application.isEditor)
						{
							_movieCollection.PlayMovie(_movieCollection.MovieData[_autoPlayIndex]);
						}

						NextMovie();
					}
					break;

				// For one second nothing moves; then the animator plays, the incoming icon fades
				// in and the old one fades out, and once the animator stops the reel drops its old
				// icon and the next countdown starts.
				case State.NextMovie:
					if (_autoPlayTimer > 0)
                   	{
                   		_autoPlayTimer -= RTime.Delta;
                   		if (_autoPlayTimer <= 0)
                   		{
                   			NextMovieAnimator.Play(0, false, 0);
                   		}
                   	}
                   	else
                   	{
						if (_iconReel.Count >= 2)
	                   	{
	                   		var title2 = _iconReel[1];
							title2.OpacityPercent += (RTime.SmoothDelta * FadeSpeed);

		                   	if (FadeOutIcon(_iconReel[0], FadeSpeed))
		                   	{
		                   	}
	                   	}

                   		if (!NextMovieAnimator.IsPlaying)
						{
							RemoveIconAt(0);

							ResetAnimator();
							_autoPlayTimer = AutoPlayInterval;
							_state = State.PlayAuto;
						}
					}
					break;
			}
		}

		private void ResetAnimator()
		{
			NextMovieAnimator.Stop();
			_iconReel[0].transform.localPosition = Vector3.zero;
			NextMovieAnimator.transform.localPosition = Vector3.zero;
		}

		/// <summary>
		/// Lowers opacity by one SmoothDelta step each frame and despawns the icon once opacity
		/// reaches 0, returning true at that point.
		/// </summary>
		private bool FadeOutIcon(Sprite icon, float speed)
		{
			icon.OpacityPercent -= RTime.SmoothDelta;
			if (icon.Opacity == 0)
			{
				icon.GetComponent<PooledObject>().DeSpawn();
				return true;
			}
			return false;
		}

		private Sprite SpawnGetIcon(MovieInfo movie)
		{
			var sprite = MovieIconNoBtn.SpawnGet();
			// Icons are parented to the animator so they move with its animation.
			sprite.transform.parent = NextMovieAnimator.transform;
			sprite.transform.localPosition = Vector3.zero;

			var title = sprite.GetComponent<Sprite>();
			title.SetType(movie.Icon);
			title.Opacity = 0;

			return title;
		}

		private void RemoveIconAt(int index)
		{
			var icon = _iconReel[index];
			icon.GetComponent<PooledObject>().DeSpawn();
			_iconReel.RemoveAt(index);
		}

		private void UpdateNextMovieLabel(string id)
		{
			NextMovieText.text = LanguageDatabase.GetText(id);
		}

		/// <summary>
		/// An index past the end goes back to -1, so the next AutoPlay begins at the first movie;
		/// otherwise it goes on after the last one shown.
		/// </summary>
		public void CloseAutoPlay()
		{
			if (_autoPlayIndex >= _movieCollection.MovieData.Length)
			{
				_autoPlayIndex = -1;
			}

			_state = State.None;
			for (int i = 0; i < _iconReel.Count; ++i)
			{
				_iconReel[i].DeSpawn();
			}
			_iconReel.Clear();

			AutoPlayScreen.SetActive(false);
			// -1 sets every bit, so GUI controls on all layers take input again.
			Rapid.Unity.Gui.Control.HitMask = -1;
		}

		/// <summary>
		/// Moves _autoPlayIndex itself to the next playable movie in the given direction and
		/// returns false when it leaves the array.
		/// </summary>
		private bool MoveAutoPlayIndex(int direction)
		{
			direction = Mathr.Sign(direction);
			_autoPlayIndex += direction;
			while(_autoPlayIndex >= 0 && _autoPlayIndex < _movieCollection.MovieData.Length)
			{
				if (_movieCollection.MovieData[_autoPlayIndex].CanPlay)
				{
					return true;
				}
				_autoPlayIndex += direction;
			}
			return false;
		}

		/// <summary>
		/// Unlike MoveAutoPlayIndex it changes nothing; with CanPlay values false, true, true,
		/// calling it with (-1, 1) skips index 0 and returns 1, and it returns -1 when nothing is
		/// found.
		/// </summary>
		private int GetNextMovie(int fromIndex, int direction)
		{
			direction = Mathr.Sign(direction);
			fromIndex += direction;
			while(fromIndex >= 0 && fromIndex < _movieCollection.MovieData.Length)
			{
				if (_movieCollection.MovieData[fromIndex].CanPlay)
				{
					return fromIndex;
				}
				fromIndex += direction;
			}
			return -1;
		}

		/// <summary>
		/// When no later movie is playable, the index becomes -1 and auto-play stops, so a new run
		/// starts from the beginning.
		/// </summary>
		public void NextMovie()
		{
            if (NextMovieAnimator.IsPlaying) return;
			
			_autoPlayIndex = GetNextMovie(_autoPlayIndex, 1);
			if (_autoPlayIndex < 0)
			{
				StopAutoPlay(false);
				return;
			}

			_autoPlayTimer = 1f;
			_state = State.NextMovie;

			UpdateNextMovieLabel(_movieCollection.MovieData[_autoPlayIndex].Id);
			var title = SpawnGetIcon(_movieCollection.MovieData[_autoPlayIndex]);

			// The reel keeps at most two icons, so an incoming icon replaces any earlier one at
			// index 1.
			if (_iconReel.Count >= 2)
			{
				RemoveIconAt(1);
			}
			_iconReel.Add(title);
			// The new icon waits 200 units to the side until the animator slides it into place.
			title.transform.SetLocalPosition(200f, 0);
		}

		public void AutoPlay()
		{
			AutoPlayScreen.SetActive(true);
			// While the screen is open, only GUI controls on the GuiLayer2 layer take input.
			Rapid.Unity.Gui.Control.HitMask = Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer2"), true);
			_state = State.StartAutoPlay;
			// If nothing is playable, the screen is closed again at once.
			if (!MoveAutoPlayIndex(1))
			{
				CloseAutoPlay();
				return;
			}
			UpdateNextMovieLabel(_movieCollection.MovieData[_autoPlayIndex].Id);
			_countDown = Mathr.CeilInt(AutoPlayInterval);
			CountDown.text = _countDown.ToString();
			CountDown.gameObject.SetActive(false);

			_iconReel.Add(SpawnGetIcon(_movieCollection.MovieData[_autoPlayIndex]));

			AutoPlayScreen.SetActive(true);

			Fade.In();
		}

		/// <summary>
		/// After a user cancel the index steps back to the previous playable movie, so the next
		/// AutoPlay, which moves forward one, comes to the pending movie again.
		/// </summary>
		public void StopAutoPlay(bool userCancel)
		{
			if (_state == State.NextMovie)
			{
				RemoveIconAt(0);
			}

			if (userCancel && _autoPlayIndex >= 0)
			{
				_autoPlayIndex = GetNextMovie(_autoPlayIndex, -1);
			}
			CountDown.gameObject.SetActive(false);
			// ResetAnimator moves _iconReel[0], so the reel must still hold at least one icon
			// here.
			ResetAnimator();
			_state = State.Close;
			_autoPlayTimer = 2f;
			Fade.Out();
			Debug.Log("Stopped playback");
		}
	}
}
