/*
 * Runs a drag-and-drop picture puzzle. Each entry in Levels supplies a background and piece
 * textures, and the player drops each holder sprite onto a piece sprite whose name ends in the
 * same character. SetActive(true) picks a random level; LoadNext then loads its textures and
 * places the pieces, and Reset sizes the sprites and returns to the Playing state.
 * SetActive(false) unloads the textures before deactivating. AssignPointer starts a drag from a
 * holder under the pointer, and Update moves the holder and resolves the drop. Once every holder
 * is placed, Win runs effects before Update loads the next level.
 */
using System;

using UnityEngine;

using Rapid;
using Rapid.Unity;
using Rapid.Input;
using Rapid.Sprites;

namespace ZalteVio.Movies
{
	public class Gaming6 : MiniGame
	{
		public enum State
		{
			Playing = 0,
			Win = 1
		}
		
		public Material OutlineMaterial;
		public Material OutlineMaterial2;
		public string RootPath;
		public string RootPathPieces;
		public PuzzleLevel[] Levels;
		
		public SpriteQuad BackgroundQuad;
		public SpriteQuad[] PieceHolders;
		public SpriteQuad[] Pieces;
		
		public Vector2 SmallSize = new Vector2(140, 140);
		public Vector2 BigSize = new Vector2(250, 250);
		
		/// <summary>
		/// Index into Levels. LoadNext raises it before loading and wraps it to 0 past the end.
		/// </summary>
		private int _currentLevelIndex;
		
		private InputPointer _dragPointer;
		private SpriteQuad _dragQuad;
		/// <summary>
		/// World-space distance within which a holder can be picked up. TargetRadius is the
		/// distance for dropping onto a matching piece. Both are compared as squares.
		/// </summary>
		public float HitRadius = 50.0f;
		public float TargetRadius = 80.0f;
		
		/// <summary>
		/// In Playing, Update handles drags. In Win, Update only runs the celebration timers.
		/// </summary>
		private Gaming6.State _state;
		private int _solvedCount;
		public AudioReference WinSound;
		public AudioReference DropSound;		
		public AudioReference DropFailSound;
		
		public ParticleType StarEffect;
		
		public AudioReference SparkleSound;
		
		public Vector2 MinRandomSpawnBounds;
		public Vector2 MaxRandomSpawnBounds;
		
		/// <summary>
		/// Counts down the 2-second star burst. _timer counts up to 3 seconds before the next level
		/// loads.
		/// </summary>
		private float _stateTimer;
		
		/// <summary>
		/// Divisor from texture pixels to holder size. LoadNext sets it to 2.4, or to 2.6 for level
		/// index 7, before Reset uses it.
		/// </summary>
		public float PiceHolderScale = 3.5f;
		
		private float _timer = 0;
		
		private void Start()
		{
		}

		public override void InitializeGame()
		{
		}
		
		public override void ResetGame()
		{
		}
		
		public override void ClearGame()
		{
		}

		public override void QuitGame()
		{
			base.QuitGame();
		}
		
		public override void Continue()
		{
		}

		public override void OnFadeIn()
		{
        
		}

		public override void NextLevel()
		{
		}
		
		public void PreviousPuzzle()
		{
		}
		
		private void InitPuzzle()
		{
		}
		
		/// <summary>
		/// Shows the end screen with the score and disables this component.
		/// </summary>
		private void End(int Score)
		{
			EndScreen.Instance.Show(Score, this);
			base.enabled = false;
		}
		
		private void NextLevel(int Score)
		{
			
		}
		
		
		private bool IsSolved()
		{
			return true;
		}
		
		public override void ReleasePointer(InputPointer pointer)
		{
			base.ReleasePointer(pointer);
		}
		
		#region IGuiEventReciever implementation
		
		public void OnClick(Rapid.Unity.Gui.IGuiClickable sender, Rapid.Unity.Gui.WorldPointer pointer)
		{
		}

		public void OnSubmit(Rapid.Unity.Gui.TextInput sender)
		{			
		}

		public void OnSnap(Rapid.Unity.Gui.ScrollList sender)
		{
		}
		
		#endregion
		
		private void OnDrawGizmosSelected()
		{
		} 
		
		private void LoadNext()
		{
			_currentLevelIndex++;
			// Wraps around, so with 10 levels index 9 moves to 0.
			if(_currentLevelIndex >= Levels.Length)
			{
				_currentLevelIndex = 0;
			}
			
			PuzzleLevel level = Levels[_currentLevelIndex];
			
			Material m = BackgroundQuad.renderer.material;
			AppUtils.LoadTexture(m, RootPath + level.Background, true);
			// Holders and pieces share one texture path per index, so Pieces and level.Pieces need
			// at least PieceHolders.Length entries.
			for(int i=0; i < PieceHolders.Length; i++)
			{
				string path = RootPathPieces + level.Pieces[i];
				AppUtils.LoadTexture(PieceHolders[i].renderer.material, path, true);
				AppUtils.LoadTexture(Pieces[i].renderer.material, path, true);
				// Each piece gets its own copy of OutlineMaterial carrying the loaded texture. As
				// a result, the shader values Reset writes to sharedMaterial stay per piece.
				Material outla = GameObject.Instantiate(OutlineMaterial) as Material;
				outla.mainTexture = Pieces[i].renderer.material.mainTexture;
				Pieces[i].renderer.material = outla;
					
			}
			for(int i=0; i < Pieces.Length; i++)
			{
				// Each piece is moved under the matching child of the level's PiecePositions, so
				// PiecePositions needs a child for every piece.
				Pieces[i].transform.parent = level.PiecePositions.GetChild(i);
				Pieces[i].transform.localPosition = Vector3.zero;			
			}
			
			if(_currentLevelIndex == 7)
			{
				PiceHolderScale = 2.6f;
			}
			else
			{
				PiceHolderScale = 2.4f;
			}
		}
		
		private void Unload()
		{
			// Destroys the textures LoadNext loaded, then has Unity free assets that are no longer
			// referenced.
			Destroy(BackgroundQuad.renderer.material.mainTexture);
			for(int i=0; i < PieceHolders.Length; i++)
			{
				Destroy(PieceHolders[i].renderer.material.mainTexture);
				Destroy(Pieces[i].renderer.material.mainTexture);
			}
			Resources.UnloadUnusedAssets();
		}
		
		private void Reset()
		{

			_solvedCount = 0;
			_state = Gaming6.State.Playing;
			for(int i=0; i < PieceHolders.Length; i++)
			{
				SpriteQuad p = PieceHolders[i];
				p.Size2 = SmallSize;
				
				// Of the three sizes assigned here, the last one stays: texture size divided by
				// PiceHolderScale. For example, a 360x240 texture at a scale of 2.4 gives 150x100.
				float size = (float)p.renderer.material.mainTexture.GetSize().y/140f ;
				
				p.Size2 = new Vector2(p.renderer.material.mainTexture.GetSize().x/size,p.renderer.material.mainTexture.GetSize().y/size);
				
				p.Size2 = new Vector2(p.renderer.material.mainTexture.GetSize().x/PiceHolderScale,p.renderer.material.mainTexture.GetSize().y/PiceHolderScale);
				
				
				p.transform.localPosition = Vector3.zero;
				p.SetActive(true);
			}
			for(int i=0; i < Pieces.Length; i++)
			{
				SpriteQuad p = Pieces[i];
				Point2 size = p.GetComponent<MeshRenderer>().sharedMaterial.mainTexture.GetSize();

				p.Size2 = new Vector2(size.x, size.y);
				// Pieces show at full texture size. W and H both take the larger side times
				// 0.00001, so 300x200 gives 0.003 for each. Clamping keeps the texture from
				// repeating at the edges.
				if(p.Size2.x > p.Size2.y)
				{
					p.GetComponent<MeshRenderer>().sharedMaterial.SetFloat ("W", p.Size2.x*0.00001f);
					p.GetComponent<MeshRenderer>().sharedMaterial.SetFloat ("H", p.Size2.x*0.00001f); 
					p.GetComponent<MeshRenderer>().sharedMaterial.mainTexture.wrapMode = TextureWrapMode.Clamp;
				}
				else
				{
					p.GetComponent<MeshRenderer>().sharedMaterial.SetFloat ("W", p.Size2.y*0.00001f);
					p.GetComponent<MeshRenderer>().sharedMaterial.SetFloat ("H", p.Size2.y*0.00001f); 
					p.GetComponent<MeshRenderer>().sharedMaterial.mainTexture.wrapMode = TextureWrapMode.Clamp;
				}
				
			}			
		}
		
		/// <summary>
		/// Sounds and the star effect are initialized here, before drops or Win can play them.
		/// </summary>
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
			if(!active)
			{
				Unload();
			}

			base.SetActive(active);

			if(active)
			{
				// An integer Random.Range excludes its upper bound, and LoadNext then adds one. So
				// the first level shown is index 1 to Length-2; with 10 levels that means 1 to 8.
				_currentLevelIndex = UnityEngine.Random.Range(0,Levels.Length-2);
				LoadNext();		
				Reset();
			}
		}
		
		private void Win()
		{
			_state = Gaming6.State.Win;
			WinSound.Play();
			_stateTimer = 2f;
			SparkleSound.Play();
		}
		
		public void Update()
		{
			switch(_state)
			{
			case Gaming6.State.Playing:
				{
					// A drag exists only after AssignPointer hit a holder. On release the drop is
					// resolved; until then the holder follows the pointer.
					if(_dragPointer != null)
					{

						if(_dragPointer.IsReleased)
						{
							bool match = false;
							// Matching uses only the last character of each name, so a holder
							// ending in 3 can land on any piece ending in 3 that lies within
							// TargetRadius.
							char c = _dragQuad.Name[_dragQuad.Name.Length-1];
							foreach(SpriteQuad quad in Pieces)
							{
								if(quad.Name[quad.Name.Length-1] != c)
									continue;
								Vector3 diff = _dragQuad.transform.position - quad.transform.position;
								if(diff.SqrMagnitude() <= TargetRadius*TargetRadius)
								{
									match = true;
									
									// The target piece gets a new material copied from the
									// holder's material, and the holder is hidden.
									quad.renderer.sharedMaterial = Instantiate(_dragQuad.renderer.material) as Material;
									quad.renderer.sharedMaterial.mainTexture = _dragQuad.renderer.material.mainTexture;
									_dragQuad.SetActive(false);
									Vector3 pos = quad.transform.position;
									// The star spawns 20 units lower on z than the piece.
									pos.z -= 20f;
									StarEffect.Spawn(pos);
									DropSound.Play();
									
									_solvedCount++;
									// With N holders, the Nth correct drop starts the win.
									if(_solvedCount >= PieceHolders.Length)
									{
										Win();
									}
									
									break;
								}
							}
							
							
							// Whether it matched or not, the holder returns to texture size
							// divided by PiceHolderScale, the same size Reset gives it.
							_dragQuad.Size2 = SmallSize;
							
							float size = (float)_dragQuad.renderer.material.mainTexture.GetSize().y/140f ;
							
							_dragQuad.Size2 = new Vector2(_dragQuad.renderer.material.mainTexture.GetSize().x/size,_dragQuad.renderer.material.mainTexture.GetSize().y/size);
							
							_dragQuad.Size2 = new Vector2(_dragQuad.renderer.material.mainTexture.GetSize().x/PiceHolderScale,_dragQuad.renderer.material.mainTexture.GetSize().y/PiceHolderScale);
							
							// A missed drop sends the holder back to its local origin.
							if(!match)
							{
								_dragQuad.transform.localPosition = Vector3.zero;
								DropFailSound.Play();
							}
							_dragQuad = null;
							_dragPointer = null;
						}
						else
						{
							_dragQuad.transform.SetPosition(Camera.main.ScreenToWorldPoint(_dragPointer.ScreenPosition));
						}
					}
				} break;
				
			case Gaming6.State.Win:
				{
					_stateTimer -= RTime.Delta;
					// During the 2 seconds after Win, stars spawn at random points within the
					// spawn bounds on frames where the timer sits in the upper half of a
					// 0.05-second slice. For example, 1.93 leaves a remainder of 0.03, so a star
					// spawns.
					if(_stateTimer > 0f && _stateTimer % 0.05f >= 0.025f)
					{
						StarEffect.Spawn(new Vector3(UnityEngine.Random.Range(MinRandomSpawnBounds.x, MaxRandomSpawnBounds.x), UnityEngine.Random.Range(MinRandomSpawnBounds.y, MaxRandomSpawnBounds.y), -5f));
					}
					
					_timer += RTime.Delta;
					// After just over 3 seconds in Win, the next level loads and Reset returns the
					// state to Playing. _timer only advances in this state.
					if(_timer > 3)
					{
						_timer = 0;
						LoadNext();
						Reset();
					}
					
				} break;
			}

		}
		
		public override bool AssignPointer(InputPointer pointer)
		{
			// While a drag is active, a new pointer is claimed but does not start a second drag.
			if(_dragQuad != null)
			{
				return true;
			}
		
			Vector2 loc = Camera.main.ScreenToWorldPoint(pointer.ScreenPosition);
			
			for(int i=0; i < PieceHolders.Length; i++)
			{
				SpriteQuad quad = PieceHolders[i];
				if(quad.Active)
				{
					SpriteQuad sprite = quad;
					// The first active holder within HitRadius of the pointer is taken, and it
					// grows to full texture size while dragged.
					if((sprite.Position2 - loc).SqrMagnitude() <= HitRadius*HitRadius)
					{
						_dragPointer = pointer;
						_dragPointer.State = 20 ;
						_dragQuad = sprite;
						Point2 size = _dragQuad.GetComponent<MeshRenderer>().sharedMaterial.mainTexture.GetSize();
						
						
						_dragQuad.Size2 = new Vector2(size.x, size.y);
						_dragQuad.transform.SetPosition(loc);
						return true;
					}
				}
			}
			// The pointer is reported as taken even when no holder was hit.
			return true;
		}
	}
}
