/*
 * A drag-and-drop picture puzzle in which a piece taken from a holder slot and dropped near the
 * outline whose name ends in the same character fills that outline with its texture. SetActive
 * loads a level's textures and resets the slots when shown, and destroys those textures when
 * hidden. Update moves the dragged piece with the pointer and resolves drops. Once every piece is
 * placed, a timed win state spawns stars and then loads the next level.
 */
using System;
using Rapid;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ZalteVio
{
	public class PuzzleGame : MonoExtended, IPointerHandler
	{
		public string RootPath;
		public string RootPathPieces;
		public PuzzleLevel[] Levels;

		public SpriteQuad BackgroundQuad;
		public SpriteQuad[] PieceHolders;
		public SpriteQuad[] Pieces;

		private int _currentLevelIndex;

		private InputPointer _dragPointer;
		private SpriteQuad _dragQuad;

		public Vector2 SmallSize = new Vector2(140, 140);
		public Vector2 BigSize = new Vector2(250,250);
		public float HitRadius = 50;
		public float TargetRadius = 80;

		public enum State
		{
			Playing,
			Win
		}

		private State _state;
		private int _solvedCount;
		private float _timer;

		public AudioReference WinSound, DropSound, DropFailSound;

		public ParticleType StarEffect;

		public AudioReference SparkleSound;
		public Vector2 MinRandomSpawnBounds;
		public Vector2 MaxRandomSpawnBounds;

		private float _stateTimer = 0;

		/// <summary>
		/// Advances through Levels, wrapping to 0. Each holder gets the piece image, and each
		/// outline gets the same path plus "_outline". Outlines are reparented by index under the
		/// level's position children, so the level needs enough piece names and children.
		/// </summary>
		private void LoadNext()
		{
			_currentLevelIndex++;
			if (_currentLevelIndex >= Levels.Length)
				_currentLevelIndex = 0;

			PuzzleLevel currentLevel = Levels[_currentLevelIndex];

			Material mat = BackgroundQuad.renderer.material;
			AppUtils.LoadTexture(mat, RootPath + currentLevel.Background);

			for (int i = 0; i < PieceHolders.Length; i++)
			{
				string spotlightImg = RootPathPieces + currentLevel.Pieces[i];
				AppUtils.LoadTexture(PieceHolders[i].renderer.material, spotlightImg);
				AppUtils.LoadTexture(Pieces[i].renderer.material, spotlightImg + "_outline");
			}

			for (int i = 0; i < Pieces.Length; i++)
			{
				Pieces[i].transform.parent = currentLevel.PiecePositions.GetChild(i);
				Pieces[i].transform.localPosition = Vector3.zero;
			}
		}

		private void Unload()
		{
			Destroy(BackgroundQuad.renderer.material.mainTexture);
			for (int i = 0; i < PieceHolders.Length; i++)
			{
				Destroy(PieceHolders[i].renderer.material.mainTexture);
				Destroy(Pieces[i].renderer.material.mainTexture);
			}
			Resources.UnloadUnusedAssets();
		}

		private void Reset()
		{
			_solvedCount = 0;
			_state = State.Playing;
			for (int i = 0; i < PieceHolders.Length; i++)
			{
				SpriteQuad piece = PieceHolders[i];
				piece.Size2 = SmallSize;
				piece.transform.localPosition = Vector3.zero;
				piece.SetActive(true);
			}
			for (int i = 0; i < Pieces.Length; i++)
			{
				SpriteQuad piece = Pieces[i];
				piece.Size2 = BigSize;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			WinSound.Initialize();
			DropSound.Initialize();
			DropFailSound.Initialize();
			StarEffect.Initialize();
			SparkleSound.Initialize();
		}

		public override void SetActive(bool active)
		{
			if (!active)
				Unload();
			base.SetActive(active);
			if (active)
			{
				// Integer Random.Range excludes its upper bound, and LoadNext increments the index
				// first. For example, with 5 levels, Range(0, 3) gives 0 to 2, so the first level
				// shown is 1, 2 or 3.
				_currentLevelIndex = Random.Range(0, Levels.Length - 2);
				LoadNext();
				Reset();
			}
		}

		private void Win()
		{
			_state = State.Win;
			WinSound.Play();

			_stateTimer = 2;

			SparkleSound.Play();
		}

		private void Update()
		{
			switch (_state)
			{
				case State.Playing:
					if (_dragPointer != null)
					{
						if (_dragPointer.IsReleased)
						{
							bool hit = false;

							// Holders and outlines are matched by the last character of their
							// names, so a holder ending in '3' fits only an outline ending in '3'.
							char outlineName = _dragQuad.Name[_dragQuad.Name.Length - 1];
							foreach (SpriteQuad target in Pieces)
							{
								if (target.Name[target.Name.Length - 1] != outlineName) continue;

								Vector3 flat = _dragQuad.transform.position - target.transform.position;
								if (flat.SqrMagnitude() <= TargetRadius*TargetRadius)
								{
									hit = true;
									target.renderer.material.mainTexture = _dragQuad.renderer.material.mainTexture;
									_dragQuad.SetActive(false);

									Vector3 pos = target.transform.position;
									pos.z -= 20;
									StarEffect.Spawn(pos);

									DropSound.Play();
									_solvedCount++;

									if (_solvedCount >= PieceHolders.Length) 
										Win();
									break;
								}
							}

							// The piece shrinks back either way. A miss also returns it to its
							// slot's local origin.
							_dragQuad.Size2 = SmallSize;
							if (!hit)
							{
								_dragQuad.transform.localPosition = Vector3.zero;
								DropFailSound.Play();
							}

							_dragQuad = null;
							_dragPointer = null;
						}
						else
						{
							_dragQuad.transform.SetPosition((Vector2)Camera.main.ScreenToWorldPoint(_dragPointer.ScreenPosition));
						}
					}
					break;
				case State.Win:
					_stateTimer -= RTime.Delta;
					// Stars spawn only in frames where the remaining time modulo 0.05 falls in the
					// upper half, and they stop once the 2 s timer runs out.
					if (_stateTimer > 0 && (_stateTimer % 0.05f) >= 0.025f)
					{
						StarEffect.Spawn(new Vector3(Random.Range(MinRandomSpawnBounds.x, MaxRandomSpawnBounds.x), Random.Range(MinRandomSpawnBounds.y, MaxRandomSpawnBounds.y), -5));
					}

					// _timer counts up separately from _stateTimer. After 3 s, the next level
					// loads and Reset returns the state to Playing.
					_timer += RTime.Delta;
					if (_timer > 3)
					{
						_timer = 0;
						LoadNext();
						Reset();
					}
					break;
			}
		}

		public bool AssignPointer(InputPointer pointer)
		{
			// Only one piece is dragged at a time. The method returns true whether or not a holder
			// was hit.
			if (_dragQuad != null) return true;

			Vector2 target = Camera.main.ScreenToWorldPoint(pointer.ScreenPosition);
			for (int i = 0; i < PieceHolders.Length; i++)
			{
				SpriteQuad piece = PieceHolders[i];
				if (!piece.Active) continue;

				if ((piece.Position2 - target).SqrMagnitude() <= HitRadius * HitRadius)
				{
					_dragPointer = pointer;
					_dragPointer.State = ActionState.PreventDrag;
					_dragQuad = piece;
					_dragQuad.Size2 = BigSize;
					_dragQuad.transform.SetPosition(target);
					return true;
				}
			}

			return true;
		}

		public void ReleasePointer(InputPointer pointer)
		{
		}

		public bool CanReceivePointers
		{
			get { return Active; }
		}
	}
}
