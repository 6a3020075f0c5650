/*
 * Runs a memory card matching game. Each round builds a board of face-down cards and lets a held
 * pointer turn over two at a time. A mismatched pair is turned back after a pause. Once every pair
 * is matched, all cards are turned back down before the round is scored. The board size for each
 * round comes from the parallel Levels and Widths lists, both indexed by _levelIndex. Update runs
 * a two-state machine that FlippedCard and OnWin drive by setting _timer, _clicked and _state; the
 * shared _timer means something different in each state.
 */
using UnityEngine;
using System;
using Rapid;
using Rapid.IO;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Localization;
using Rapid.Input;
using System.Collections.Generic;
using Random = UnityEngine.Random;

namespace ZalteVio.Movies
{
	public class Game9 : MiniGame
	{
		/// <summary>
		/// Seconds a mismatched pair stays face up; also the pause before a finished round is
		/// scored.
		/// </summary>
		const float FlipBackTime = 1.0f;
		
		public static Game9 Instance = null;
		
		public GameObject Background;
		public MemoryBoard Board;
		public MemoryCardSet CardSet;
		public GameObject Items;
		
		/// <summary>
		/// Number of cards turned in the current attempt. It stays at 2 during the mismatch pause,
		/// which blocks new flips through CanFlipCard.
		/// </summary>
		int _clicked;
		MemoryCard _flippedCardA;
		MemoryCard _flippedCardB;
		
		/// <summary>
		/// Counts down by RTime.Delta. In Playing it times the mismatch flip-back; in Win it times
		/// the gaps between card flips.
		/// </summary>
		float _timer;
		/// <summary>
		/// Index of the next card the win sequence checks.
		/// </summary>
		int _currentCardWinLoop;
		
		State _state;
		int _roundScore, _score, _misses;

		int _level;
        int _levelIndex;
        public List<int> Levels;
        public List<int> Widths;
		
		public AudioSource MusicSource;
		public AudioReference FlipSound;
		public AudioReference MissSound;
		public AudioReference PairSound;
		public AudioReference WinSound;
		
		InputPointer _pointer;
		
		public enum State
		{
			Playing,
			Win,
		}
		
		public bool CanFlipCard
		{
			get
			{
				return _clicked < 2;
			}
		}
		
		public override void InitializeGame()
		{
			Instance = this;
			
			FlipSound.Initialize();
			MissSound.Initialize();
			PairSound.Initialize();
			WinSound.Initialize();
		}
		
		public override void ResetGame()
		{
			enabled = true;
            
			Items.SetActive(true);
            _levelIndex = 0;
            _level = 0;
            // Levels gives the pair count and Widths the board width for the same index, so Widths
            // needs at least as many entries as Levels.
            Board.MaxPairs = Levels[_levelIndex];
            Board.Width = Widths[_levelIndex];
			_score = 0;
			
			NewBoard();
		}
		
		public override void ClearGame()
		{
		}
		
		public override void LoadGame()
		{
            base.LoadGame();

            if (!ResourceDatabase.Current.LoadSpriteAtlas("Game9"))
            {
                Debug.LogError("Couldn't find sheet Game9");
            }

            if (!ResourceDatabase.Current.LoadSpriteAtlas("Game9_2"))
            {
                Debug.LogError("Couldn't find sheet Game9_2");
            }

			Board.CardPool.Initialize();
		}
		
		public override void QuitGame()
		{
            base.QuitGame();

            ResourceDatabase.Current.UnloadSpriteAtlas("Game9", false);
            ResourceDatabase.Current.UnloadSpriteAtlas("Game9_2", false);
		}
		
		public override void SetActive(bool active)
		{
            base.SetActive(active);

			Background.SetActive(active);
		}
		
		public override void NextLevel()
		{
			_level ++;
			
			// Past the last entry, the index stays on the final board size and _level restarts at
			// 0.
			if((++_levelIndex) >= Levels.Count)
			{
				_levelIndex = Levels.Count - 1;
				_level = 0;
			}

            Board.MaxPairs = Levels[_levelIndex];
            Board.Width = Widths[_levelIndex];

			NewBoard();
		}
		
		void NewBoard()
		{
			_state = State.Playing;
			_currentCardWinLoop = 0;
			_clicked = 0;
			_flippedCardA = _flippedCardB = null;
			
			Board.CreateBoard(CardSet);
			
			_misses = 0;
		}
		
		void Update()
		{
			switch(_state)
			{
			case State.Win:
				// Flip all back
				if(_timer <= 0.0f)
				{
					if(_currentCardWinLoop >= Board.CardCount)
					{
						// The score is divided by the number of misses. For example, 6 pairs with
						// 3 misses gives round(1/3 * 6 * 100) = 200, while 0 misses gives the full
						// 600.
						float factor = _misses <= 0 ? 1.0f : 1.0f / _misses;
						_roundScore = Mathr.RoundInt(factor * Board.MaxPairs * 100.0f);
						_score += _roundScore;
						
						if(_levelIndex + 1 >= Levels.Count)
						{
							// Completed the game..
							EndScreen.Instance.Show(_score, this);
							// Disabling the component stops Update, so the round score is added
							// only once while the next screen shows.
							enabled = false;
						}
						else
						{
							// Add level
                            StageSequence.Instance.Show(this, _level + 1, _roundScore);

							enabled = false;
						}
						
						break;
					}
					
					MemoryCard card = Board.GetCard(_currentCardWinLoop);
					
					if(card.Flipped)
					{
						card.Flip();
						_timer = 0.1f;
						FlipSound.Play();
					}
					else
					{
						// Face-down cards are passed over at one per frame with no delay, while
						// face-up ones are turned back one every 0.1 s.
						_currentCardWinLoop ++;
						
						if(_currentCardWinLoop >= Board.CardCount)
						{
							// After the last card, the pause is FlipBackTime plus the 0.1 s of the
							// final flip, and then scoring runs.
							_timer = FlipBackTime + 0.1f;
						}
					}
				}
				
				if(_timer > 0.0f)
				{
					_timer -= RTime.Delta;
				}
				break;
			case State.Playing:
				if(_timer > 0.0f)
				{
					_timer -= RTime.Delta;
					
					// When the pause ends, both stored cards turn back down and _clicked returns
					// to 0 so flipping is allowed again.
					if(_timer <= 0.0f)
					{
						_clicked = 0;
						
						if(_flippedCardA != null)
						{
							_flippedCardA.Flip();
						}
						
						if(_flippedCardB != null)
						{
							_flippedCardB.Flip();
						}
					}
				}
				else
				{
					// A released pointer is dropped, so cards are picked only while a pointer is
					// held.
					if(_pointer != null && _pointer.IsReleased)
					{
						_pointer = null;
					}

					if(CanFlipCard && _pointer != null)
					{
						Vector3 pos = Camera.main.ScreenToWorldPoint(_pointer.ScreenPosition);
						
						// Only the first active, face-down, flippable card under the point is
						// turned, so overlapping cards never flip together.
						foreach(IPooled pooled in Board.CardPool.PoolHandle.GetAllObjects())
						{
							if(!pooled.Active)
								continue;
							
							MemoryCard card = pooled as MemoryCard;
							
							if(!card.Flipped && card.CanFlip && card.Hit(pos))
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
			_clicked ++;
			
			if(_clicked >= 2)
			{
				// The second card decides the attempt. A matched pair keeps its references, but no
				// timer starts, so those cards stay face up.
				_flippedCardB = c;
				
				if(c.Pair.GotPair)
				{
					_clicked = 0;
					
					if(Board.Win)
					{
						OnWin();
					}
					else
					{
						PairSound.Play();
					}
				}
				else
				{
					_timer = FlipBackTime;
					MissSound.Play();
					_misses ++;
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
			_timer = FlipBackTime;
			_currentCardWinLoop = 0;
			_state = State.Win;
			_clicked = 0;
			_flippedCardA = null;
			_flippedCardB = null;
			WinSound.Play();
		}
		
		public override bool AssignPointer(InputPointer pointer)
		{
			_pointer = pointer;
			// Every pointer is claimed, and its state is set to ActionState.Invalid when it is
			// stored.
			_pointer.State = ActionState.Invalid;
			
			return true;
		}
	}
}
