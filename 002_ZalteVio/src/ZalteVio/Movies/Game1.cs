/*
 * A jigsaw-style mini-game that shows one puzzle from Puzzles at a time, scatters its pieces
 * inside the shuffle bounds and tints each with a color drawn from PieceColors. A pointer press
 * picks up the nearest unplaced piece within PickDistanceThreshold, and Update moves that piece by
 * the pointer's world-space movement, clamped to the board bounds. On release, a piece resting
 * within SnapPieceThreshold of its local origin is eased home by Update, then marked solved. When
 * no active pieces remain, the game switches to Solved and spawns stars over the pieces for three
 * seconds. InitializeGame sets up particles, sounds and the color lottery, and ResetGame or
 * InitPuzzle use them afterwards.
 */
using System;
using UnityEngine;

using Rapid;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Input;
using ZalteVio.Movies;
using Rapid.Collections;
using Rapid.Sprites;
using System.Collections.Generic;

namespace ZalteVio.Movies
{
	public class Game1 : MiniGame
	{
		public enum State
		{
			Running,
			Solved
		}

		//Game 1
		public GameObject Background;
		public SpriteQuad BackgroundQuad = null;
		public SpriteQuad OutlineQuad = null;
		public TextureResourced BackgroundRes = null;
		public TextureResourced OutlineRes = null;
		public Material OutlineMat;

		public List<Color> PieceColors;
		public List<Game1PuzzleContainer> Puzzles;
		public Vector2 ShuffleBoundMin;
		public Vector2 ShuffleBoundMax;
		public ParticleType StarParticles;

		/// <summary>
		/// Index into Puzzles; NextLevel and PreviousPuzzle wrap it at both ends.
		/// </summary>
		private int _currentIndex;

		//Drag
		private InputPointer _dragPointer;
		/// <summary>
		/// Pointer world position from the previous frame, so a drag applies only the movement and
		/// the piece keeps its offset from the pointer instead of jumping to it.
		/// </summary>
		private Vector2 _lastWorldPos = Vector2.zero;
		private RandomizerLottery<Color> _randomizer;

		private Game1PuzzlePiece _currentDragPiece;
		public Vector2 BoardBoundMin;
		public Vector2 BoardBoundMax;
		public float PickDistanceThreshold = 150f;
		//Snapping
		public float SnapPieceThreshold = 10f;
		/// <summary>
		/// Only one piece eases home at a time; a later snapping release replaces this reference.
		/// </summary>
		private Game1PuzzlePiece _snappingPiece;
		private int _spawnerIndex;
		private State _state;
		/// <summary>
		/// Countdown in seconds for the Solved celebration.
		/// </summary>
		private float _stateTimer;

		public AudioReference LaidPieceSound;
		public AudioReference SolvedSound;

		public Game1PuzzleContainer CurrentPuzzle
		{
			// Throws if Puzzles is empty or the index is out of range, so callers never actually
			// get null from it.
			get { return Puzzles[_currentIndex]; }
		}

		public override void PostLoadGame()
		{
			SpriteEdit[] edits = transform.GetComponentsInChildren<SpriteEdit>();
			foreach (SpriteEdit edit in edits)
				edit.TryInitialize();
			// Disables this behaviour, which stops Update from running.
			enabled = false;
		}

		public override void InitializeGame()
		{
			StarParticles.Initialize();
			_randomizer = new RandomizerLottery<Color>(PieceColors);
			LaidPieceSound.Initialize();
			SolvedSound.Initialize();
			foreach (Game1PuzzleContainer puzz in Puzzles)
				puzz.SetActive(false);
		}

		public override void ResetGame()
		{
			_state = State.Running;
			_stateTimer = 0f;
			// Uses the previous index (0 on the first call) to hide the puzzle that was showing
			// before a new one is picked.
			Game1PuzzleContainer current = CurrentPuzzle;
			if (current != null)
				current.SetActive(false);
			// The integer overload excludes the upper bound, so the index lands in 0..Count-1.
			_currentIndex = UnityEngine.Random.Range(0, Puzzles.Count);
			InitPuzzle();
		}

		public override void ClearGame()
		{
		}

		public override void QuitGame()
		{
			base.QuitGame();
			foreach (Game1PuzzleContainer puzz in Puzzles)
				puzz.Close();
		}

		public override void SetActive(bool active)
		{
			base.SetActive(active);
			Background.SetActive(active);
		}

		public override void Continue() { }

		public override void NextLevel()
		{
			Game1PuzzleContainer current = CurrentPuzzle;
			current.Close();
			_currentIndex++;
			// Wraps past the end, e.g. with 3 puzzles, index 2 goes to 0.
			if (_currentIndex >= Puzzles.Count)
				_currentIndex = 0;
			InitPuzzle();
			_state = State.Running;
		}

		public void PreviousPuzzle()
		{
			Game1PuzzleContainer current = CurrentPuzzle;
			current.Close();
			_currentIndex--;
			// Wraps below zero, e.g. with 3 puzzles, index 0 goes to 2.
			if (_currentIndex < 0)
				_currentIndex = Puzzles.Count - 1;
			InitPuzzle();
			_state = State.Running;
		}

		private void InitPuzzle()
		{
			Game1PuzzleContainer current = CurrentPuzzle;
			current.SetActive(true);
			// Reset shows every piece and its outline copy before textures and positions are
			// applied.
			current.Reset();

			BackgroundRes.LoadResource(current.BackgroundPath);
			OutlineRes.LoadResource(current.OutlinePath);
			OutlineMat.mainTexture = OutlineRes.Texture;

			// The outline texture becomes the pieces' shared texture, and the outline material
			// goes on the hidden copies.
			current.SetTexture(OutlineRes.Texture, OutlineMat);

			// Creates the lottery lazily in case InitializeGame has not run yet.
			_randomizer = _randomizer ?? new RandomizerLottery<Color>(PieceColors);
			_randomizer.Reset();
			// Draws one color per piece.
			current.ShufflePices(ShuffleBoundMin, ShuffleBoundMax, _randomizer);
			current.SetActive(true);
		}

		private void Update()
		{
			switch (_state)
			{
				case State.Running:
					if (_dragPointer != null)
					{
						if (_dragPointer.State != ActionState.Pressed)
						{
							// Drops only the pointer; _currentDragPiece stays set until
							// ReleasePointer clears it.
							_dragPointer = null;
						}
						else
						{
							var worldPos = (Vector2)Camera.main.ScreenToWorldPoint((Vector3)_dragPointer.ScreenPosition);
							var delta = worldPos - _lastWorldPos;
							_lastWorldPos = worldPos;

							var center = _currentDragPiece.Center2;
							// The piece's center is clamped, not the pointer, e.g. center x 9.5,
							// delta 1, max 10 gives 10.
							center.x = Mathr.Clamp(center.x + delta.x, BoardBoundMin.x, BoardBoundMax.x);
							center.y = Mathr.Clamp(center.y + delta.y, BoardBoundMin.y, BoardBoundMax.y);

							_currentDragPiece.SetCenter(center);
						}
					}
					if (_snappingPiece != null)
					{
						Vector3 pos = _snappingPiece.transform.localPosition;
						// The speed factor grows as the piece nears home. With threshold 10, a
						// distance of 4 gives s = 7, a distance of 0 gives 11, and any distance of
						// 10 or more gives 1.
						float s = 1f + (SnapPieceThreshold - Mathr.Min(pos.Magnitude(), SnapPieceThreshold));
						pos = VMath.Lerp3(s * RTime.SmoothDelta, pos, Vector3.zero);
						_snappingPiece.transform.localPosition = pos;
						// Finishes once the piece is under one unit from its home.
						if (pos.SqrMagnitude() < 1)
						{
							StarParticles.Spawn(_snappingPiece.Center2);
							_snappingPiece.Solved();
							_snappingPiece = null;

							LaidPieceSound.Play();
							// Checked after each placed piece, so the final placement triggers the
							// Solved state.
							if (IsSolved())
							{
								_state = State.Solved;
								_stateTimer = 3f;
								SolvedSound.Play();
							}
						}
					}
					break;

				case State.Solved:
					_stateTimer -= RTime.Delta;
					// When the timer runs out nothing more happens; the state stays Solved until
					// NextLevel or PreviousPuzzle sets Running.
					if (_stateTimer <= 0f)
					{
					}
					else if (_stateTimer % 0.05f >= 0.5f * 0.05f)
					{
						// Stars spawn only on frames where the remaining time sits in the upper
						// half of a 0.05 s slice, cycling through the pieces in turn. For example,
						// 2.98 % 0.05 = 0.03 spawns, while 2.96 % 0.05 = 0.01 does not.
						_spawnerIndex++;
						if (_spawnerIndex >= CurrentPuzzle.Pieces.Count)
							_spawnerIndex = 0;
						var p = CurrentPuzzle.Pieces[_spawnerIndex].Center2;
						StarParticles.Spawn((Vector3)p);
					}
					break;
			}
		}

		/// <summary>
		/// Treats any piece whose Active flag is false as placed; an empty piece list counts as
		/// solved.
		/// </summary>
		private bool IsSolved()
		{
			Game1PuzzleContainer puzzle = CurrentPuzzle;
			for (int i = 0; i < puzzle.Pieces.Count; i++)
			{
				if (puzzle.Pieces[i].Active)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Linear scan over active pieces using squared distances; returns null and float.MaxValue
		/// if none are active.
		/// </summary>
		private Game1PuzzlePiece GetClosest(Vector2 pos, out float squaredDistance)
		{
			squaredDistance = float.MaxValue;
			Game1PuzzlePiece ret = null;
			Game1PuzzleContainer puzzle = CurrentPuzzle;
			for (int i = 0; i < puzzle.Pieces.Count; i++)
			{
				Game1PuzzlePiece p = puzzle.Pieces[i];
				if (!p.Active)
					continue;
				float dist = p.CenterDistanceSquared(pos);
				if (dist < squaredDistance)
				{
					squaredDistance = dist;
					ret = p;
				}
			}
			return ret;
		}

		/// <summary>
		/// Same scan as GetClosest, but over pieces that are no longer active.
		/// </summary>
		private Game1PuzzlePiece GetClosestSolved(Vector2 pos, out float squaredDistance)
		{
			squaredDistance = float.MaxValue;
			Game1PuzzlePiece ret = null;
			Game1PuzzleContainer puzzle = CurrentPuzzle;
			for (int i = 0; i < puzzle.Pieces.Count; i++)
			{
				Game1PuzzlePiece p = puzzle.Pieces[i];
				if (p.Active)
					continue;
				float dist = p.CenterDistanceSquared(pos);
				if (dist < squaredDistance)
				{
					squaredDistance = dist;
					ret = p;
				}
			}
			return ret;
		}

		public override bool AssignPointer(InputPointer pointer)
		{
			// Clears the drag state first, so a press that picks nothing leaves no stale drag
			// behind.
			_dragPointer = null;
			_currentDragPiece = null;

			if (!Active || CurrentPuzzle == null)
				return false;

			var pointerWorldPos = (Vector2)Camera.main.ScreenToWorldPoint((Vector3)pointer.ScreenPosition);

			float squaredDistance;
			var curr = GetClosest(pointerWorldPos, out squaredDistance);
			bool hasPiece = curr != null;
			if (hasPiece && squaredDistance <= PickDistanceThreshold * PickDistanceThreshold)
			{
				//Track this drag
				_dragPointer = pointer;
				// Update drops the drag as soon as the state is not Pressed, so it is set here.
				_dragPointer.State = ActionState.Pressed;
				//Set current drag piece
				_currentDragPiece = curr;
			}
			else
			{
				curr = GetClosestSolved(pointerWorldPos, out squaredDistance);
				bool b = squaredDistance <= PickDistanceThreshold * PickDistanceThreshold;
				// Without a close active piece, a tap gives stars only when it is near a placed
				// piece or when no active pieces remain. The honk plays only when the puzzle is
				// finished and the tap is within range of a placed piece.
				if (curr != null && (!hasPiece || b))
				{
					StarParticles.Spawn(pointerWorldPos);
					if (!hasPiece && b)
						CurrentPuzzle.DoTheHonk();
					return true;
				}
			}

			// Seeds the first Update delta from the press point.
			_lastWorldPos = pointerWorldPos;
			return _dragPointer != null || base.AssignPointer(pointer);
		}

		public override void ReleasePointer(InputPointer pointer)
		{
			if (_currentDragPiece != null)
			{
				var p = _currentDragPiece.transform.localPosition;
				var sm = p.SqrMagnitude();
				// Home is the piece's local origin, so the squared local offset (including z) is
				// compared with the squared threshold.
				if (sm <= SnapPieceThreshold * SnapPieceThreshold)
				{
					_snappingPiece = _currentDragPiece;
				}
			}

			_dragPointer = null;
			_currentDragPiece = null;
			base.ReleasePointer(pointer);
		}

		public void OnClick(IGuiClickable sender, WorldPointer pointer)
		{
			MovieApp.Instance.AnimateButton(((GuiBehaviour)sender).transform);
			// Only "next" and "prev" change the puzzle; any other sender is just animated.
			switch (sender.Name)
			{
				case "next":
					NextLevel();
					break;
				case "prev":
					PreviousPuzzle();
					break;
			}
		}

		public void OnSubmit(TextInput sender) { }

		public void OnSnap(ScrollList sender) { }

		private void OnDrawGizmosSelected()
		{
			// Yellow marks the shuffle area and red marks the drag clamp area.
			Drawing.DebugDrawBox2(ShuffleBoundMin, ShuffleBoundMax, Color.yellow);
			Drawing.DebugDrawBox2(BoardBoundMin, BoardBoundMax, Color.red);
		}
	}
}
