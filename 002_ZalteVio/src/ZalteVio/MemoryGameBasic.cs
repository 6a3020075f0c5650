/*
 * Runs a card-matching game in which two flips form a turn and a mismatch flips both cards back
 * after a delay. In the Playing state, Update runs the flip-back timer or hit-tests the held
 * pointer against active pooled cards. In the Win state, it flips face-up cards back one at a time
 * and then builds a new board. SetActive loads the sprite atlases and starts a board when the game
 * is shown, and unloads the atlases when it is hidden.
 */
using System;
using Rapid;
using Rapid.Input;
using Rapid.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ZalteVio
{
	public class MemoryGameBasic : MonoExtended
	{
		public enum State
		{
			Playing,
			Win
		}
		
		private const float FlipBackTime = 1f;
		
		public static MemoryGameBasic Instance = null;

		public MemoryBoard Board;
		
		public MemoryCardSet CardSet;
		
		private int _clicked;

		public bool CanFlipCard
		{
			// _clicked counts the face-up cards in the current turn. A third flip is blocked until
			// the pair resolves or the flip-back timer ends.
			get { return _clicked < 2; }
		}
		
		private MemoryCard _flippedCardA;
		private MemoryCard _flippedCardB;
		private float _timer;

		private int _currentCardWinLoop;

		private State _state;

		public GameObject Items;

		public AudioSource MusicSource;

		public AudioReference FlipSound, MissSound, PairSound, WinSound;

		public string[] SpriteAtlases;

		protected override void Awake()
		{
			base.Awake();
			Instance = this;
			FlipSound.Initialize();
			MissSound.Initialize();
			PairSound.Initialize();
			WinSound.Initialize();
		}

		public void ResetGame()
		{
			enabled = true;
			Items.SetActive(true);
			Board.MaxPairs = 9;
			Board.Width = 6;
			NewBoard();
		}

		public void LoadGame()
		{
			for (int i = 0; i < SpriteAtlases.Length; i++)
			{
				if (!ResourceDatabase.Current.LoadSpriteAtlas(SpriteAtlases[i]))
					Debug.LogError("Couldn't find sheet " + SpriteAtlases[i]);
			}
			Board.CardPool.Initialize();
		}

		public void QuitGame()
		{
			for (int i = 0; i < SpriteAtlases.Length; i++)
			{
				ResourceDatabase.Current.UnloadSpriteAtlas(SpriteAtlases[i]);
			}
		}

		/// <summary>
		/// The atlases and the card pool are set up before NewBoard, so CreateBoard can spawn cards
		/// with their sprites.
		/// </summary>
		public override void SetActive(bool active)
		{
			if (active) LoadGame();
			else QuitGame();
			if (active) NewBoard();
			base.SetActive(active);
		}

		private void NewBoard()
		{
			_state = State.Playing;
			
			_currentCardWinLoop = 0;
			
			_clicked = 0;
			_flippedCardA = _flippedCardB = null;
			Board.CreateBoard(CardSet);
		}
		
		private void Update()
		{
			switch (_state)
			{
				case State.Win:
					// Each time the timer expires, one card is handled. A face-up card is flipped
					// with a 0.1 s pause, and a face-down card advances the index. After the last
					// card, a longer pause comes before the new board.
					if (_timer <= 0)
					{
						if (_currentCardWinLoop >= Board.CardCount)
						{
							NewBoard();
							_state = State.Playing;
						}
						
						MemoryCard card = Board.GetCard(_currentCardWinLoop);
						if (card.Flipped)
						{
							card.Flip();
							_timer = 0.1f;
							FlipSound.Play();
						}
						else
						{
							_currentCardWinLoop++;
							if (_currentCardWinLoop >= Board.CardCount)
							{
								_timer = FlipBackTime + 0.1f;
							}
						}
					}
					if (_timer > 0)
						_timer -= Rapid.RTime.Delta;

					break;
				case State.Playing:
					if (_timer > 0)
					{
						_timer -= Rapid.RTime.Delta;
						if (_timer <= 0)
						{
							_clicked = 0;
							if (_flippedCardA != null) _flippedCardA.Flip();
							if (_flippedCardB != null) _flippedCardB.Flip();
						}
					}
					else
					{
						// A released pointer is dropped. While the pointer is held, each frame may
						// flip one face-down card under it.
						if (_pointer != null && _pointer.IsReleased)
							_pointer = null;

						if (CanFlipCard && _pointer != null)
						{
							Vector3 target = Camera.main.ScreenToWorldPoint(_pointer.ScreenPosition);
							foreach (IPooled itemsGo in Board.CardPool.PoolHandle.GetAllObjects())
							{
								if (!itemsGo.Active) continue;

								MemoryCard card = itemsGo as MemoryCard;
								if (!card.Flipped && card.CanFlip && card.Hit(target))
								{
									card.Flip();
									FlippedCard(card);
									break;
								}
							}
						}
					}

					break;
			}
		}

		public void FlippedCard(MemoryCard c)
		{
			_clicked++;
			// On the second card, if its pair has both cards face up, the turn is a match and the
			// counter resets at once. Otherwise the 1 s timer makes Update flip both cards back.
			if (_clicked >= 2)
			{
				_flippedCardB = c;
				if (c.Pair.GotPair)
				{
					_clicked = 0;

					if (Board.Win)
						OnWin();
					else
						PairSound.Play();
				}
				else
				{
					_timer = FlipBackTime;
					MissSound.Play();
				}
			}
			else
			{
				_flippedCardA = c;
				FlipSound.Play();
			}
		}

		public void OnWin()
		{
			_timer = 1.0f;
			_currentCardWinLoop = 0;
			_state = State.Win;
			
			_clicked = 0;
			_flippedCardA = null;
			_flippedCardB = null;

			WinSound.Play();
		}

		private InputPointer _pointer;
		public bool AssignPointer(InputPointer pointer)
		{
			_pointer = pointer;
			_pointer.State = ActionState.CanMove;
			return true;
		}
	}
}
