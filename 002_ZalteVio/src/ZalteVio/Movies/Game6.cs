/*
 * Runs a tap-the-mole minigame. Each level activates a set of hole sprites, and Update
 * periodically picks a free hole, shows dirt there for about a second, then takes a Game6Enemy
 * from MolePool and places it in that hole. Which holes are taken is tracked in _freeHoles and
 * _holeMap, which SpawnEnemy, OnSpawn and CheckHoles keep in step. Pointer input goes through
 * AssignPointer to HitTest. Moles report back through EnemyDissapear when they leave, and an unhit
 * mole costs a life. After EnemiesPerLevel appearances, once no mole is active, the stage sequence
 * is shown, and NextLevel speeds up spawning and loads the next layout.
 */
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using System;
using System.Collections.Generic;
using UnityEngine;
using Rapid.Input;

namespace ZalteVio.Movies
{
		public class Game6 : MiniGame
		{
				/// <summary>
				/// Set in InitializeGame; Game6Enemy.DeSpawn reaches the game through it.
				/// </summary>
				public static Game6 Instance;

				public TextureResourced SkyBackground;
				public RepeatingUVQuad SkyQuad;
				public SpriteQuad BgQuad;
				public string BackgroundPathPrefix;
				public List<int> BackgroundIndexes;

				/// <summary>
				/// Stays -1 until the first LoadLevel, which ClearGame and ResetGame test for. It
				/// indexes LevelHoles and wraps to LevelLoopIndex, while _realLevel keeps counting
				/// up.
				/// </summary>
				private int _currentLevel = -1;
				private int _realLevel;

				/// <summary>
				/// Index that NextLevel jumps back to after the last entry of LevelHoles, so the
				/// layouts from here onward repeat.
				/// </summary>
				public int LevelLoopIndex;

				public List<GameObject> LevelHoles;
				public List<Game6EnemyType> EnemyTypes;

				public PoolReference MolePool;

				public ParticleType DirtParticles;

				public TextMesh ScoreText;

				public List<SpriteEdit> Lives;

				/// <summary>
				/// A pending appearance: the hole index and the seconds of digging left. Because it
				/// is a value type, Update must write each changed copy back into _spawners.
				/// </summary>
				public struct Spawner
				{
						public int Index;
						public float Timer;

						public Spawner (int index, float time)
						{
								Index = index;
								Timer = time;
						}

						public override string ToString ()
						{
								return Index + " " + Timer;
						}
				}

				/// <summary>
				/// Accumulates scaled time; a spawn is tried each time it passes 2.
				/// </summary>
				private float _spawnTimer;
				public int EnemiesPerLevel = 25;
				public float TimerScaleIncrease = 0.05f;

				private List<Rapid.Sprites.Sprite> _currentLevelHoles = new List<Rapid.Sprites.Sprite> ();
				/// <summary>
				/// Indices into _currentLevelHoles that hold neither a mole nor a pending spawner.
				/// </summary>
				private List<int> _freeHoles = new List<int> (32);
				/// <summary>
				/// Runs parallel to _currentLevelHoles: the mole in each hole, or null.
				/// </summary>
				private List<Game6Enemy> _holeMap = new List<Game6Enemy> (32);
				private List<Spawner> _spawners = new List<Spawner> ();
				/// <summary>
				/// Multiplies how fast _spawnTimer grows. It starts at 1 and rises by
				/// TimerScaleIncrease per level, e.g. 1.10 on the third level with the default
				/// step.
				/// </summary>
				private float _spawnTimeScale = 1;


				private int _hitCount;
				private int _appearedCount;
				private int _score;

				private int _lives = 5;

				/// <summary>
				/// WinTransition stops spawning and life loss; it is also set on game over.
				/// </summary>
				private State _state;

				private enum State
				{
						Running,
						WinTransition
				}

				public ParticleType HitParticles;

				public AudioReference HitSound;

				public PoolReference Minus1;

				public AudioReference MoleDigSound;
				public AudioReference MoleAppearSound;

				public override void InitializeGame ()
				{
						Instance = this;
						MolePool.Initialize (null);
						DirtParticles.Initialize (null);
						HitParticles.Initialize (null);
						HitSound.Initialize (null);
						Minus1.Initialize (null);
						MoleDigSound.Initialize (null);
						MoleAppearSound.Initialize (null);
				}

				public override void ResetGame ()
				{
						// The level 0 background is reloaded only when the last game ended on
						// another level, or when no level has been loaded yet (-1).
						if (_currentLevel == 0) {
								ResetHoles ();
						} else {
								LoadBackground (0);
						}
						_currentLevel = 0;
						LoadLevel (_currentLevel);
						_realLevel = 1;
						_spawnTimer = 0;
						_spawnTimeScale = 1;
						_hitCount = 0;
						_appearedCount = 0;
						_score = 0;
						_lives = 5;
						UpdateLives ();
						UpdateScore ();
						_state = State.Running;
				}

				public override void ClearGame ()
				{
						MolePool.ResetPool ();
						// Skipped before any level has loaded, while _currentLevel is still -1.
						if (_currentLevel >= 0) {
								LevelHoles [_currentLevel].SetActive (false);
						}
				}

				public override void Continue ()
				{
						_state = State.Running;
						ResetHoles ();
						_spawners.Clear ();
				}

				public override void LoadGame ()
				{
						base.LoadGame ();
						// The atlas must be loaded before the enemy types below resolve their
						// frame names.
						if (!Rapid.Unity.ResourceDatabase.Current.LoadSpriteAtlas ("Game6")) {
								throw new Exception ("Unable to load Game6 sprites");
						}

						foreach (var type in EnemyTypes) {
								type.Initialize ();
						}

						foreach (var life in Lives) {
								life.Initialize ();
						}

						SkyBackground.LoadResource ();
						SkyQuad.InitializeUVs ();
						AppUtils.CoverScreenX (SkyQuad, Camera.main);
						SkyBackground.SetActive (true);
				}

				public override void QuitGame ()
				{
						base.QuitGame ();
						ClearGame ();
						foreach (var type in EnemyTypes) {
								type.Unload ();
						}
						Rapid.Unity.ResourceDatabase.Current.UnloadSpriteAtlas ("Game6", false);
						SkyQuad.UVOffset = Vector2.zero;
						SkyBackground.UnloadResource ();
						SkyBackground.SetActive (false);
				}

				void LoadLevel (int index)
				{
						_currentLevel = index;

						GameObject levelObject = LevelHoles [_currentLevel];

						levelObject.SetActive (true);

						// The holes are every Sprite under the level object, and their order fixes
						// the hole indices used by _freeHoles, _holeMap and the spawners.
						_currentLevelHoles.Clear ();
						_currentLevelHoles.AddRange (levelObject.GetComponentsRecursive<Rapid.Sprites.Sprite> ());

						ResetHoles ();

						_spawners.Clear ();
				}

				void ResetHoles ()
				{
						// Rebuilds both lists to the current hole count so their indices line up,
						// with every hole free.
						_freeHoles.Clear ();
						_holeMap.Clear ();
						for (int i = 0; i < _currentLevelHoles.Count; i++) {
								_freeHoles.Add (i);
								_holeMap.Add (null);
						}
				}

				void LoadBackground (int index)
				{
						// Destroys the previous generated texture before it is replaced, so it
						// does not stay in memory.
						if (BgQuad.renderer.material.mainTexture != null) {
								Destroy (BgQuad.renderer.material.mainTexture);
						}
						BgQuad.renderer.material.mainTexture = null;

						// Background files are numbered from 1: index 0 loads BackgroundPathPrefix
						// + "1".
						string path = BackgroundPathPrefix + (index + 1);

						TextAsset text = Resources.Load (path) as TextAsset;
						byte[] data = text.bytes;

						Texture2D ret;
						// The 2x2 size is a placeholder; LoadImage resizes the texture to match
						// the encoded image.
						ret = new Texture2D (2, 2, TextureFormat.ARGB32, false);
						ret.filterMode = FilterMode.Point;
						ret.LoadImage (data);
						ret.Apply ();

						Resources.UnloadAsset (text);

						BgQuad.renderer.material.mainTexture = ret;

						// Height is fixed at 768, and the sky quad takes the background's
						// resulting width.
						BgQuad.Height = 768;
						SkyQuad.Size2 = new Vector2 (BgQuad.Width, 768);
				}

				public override void NextLevel ()
				{
						// Subtracting 2 delays the new level's first spawn by two scaled seconds.
						_spawnTimer -= 2;
						LevelHoles [_currentLevel].SetActive (false);
						_spawnTimeScale += TimerScaleIncrease;
						_realLevel++;
						_appearedCount = 0;
						_hitCount = 0;
						UpdateScore ();
						_spawners.Clear ();
						// Past the last layout, play loops from LevelLoopIndex; e.g. with 5
						// layouts and LevelLoopIndex 2 the order runs 0,1,2,3,4,2,3,4 and so on.
						if (++_currentLevel >= LevelHoles.Count) {
								_currentLevel = LevelLoopIndex;
						}
						LoadBackground (BackgroundIndexes [_currentLevel]);
						LoadLevel (_currentLevel);
				}

				void CheckHoles ()
				{
						// Polls for moles that are no longer Active, clears their reservation and
						// returns their hole to _freeHoles.
						for (int i = 0; i < _holeMap.Count; i++) {
								Game6Enemy enemy = _holeMap [i];
								if (enemy == null) {
										continue;
								}
								if (enemy.Active) {
										continue;
								}
								enemy.Reserved = false;
								_holeMap [i] = null;
								_freeHoles.Add (i);
						}
				}

				void Update ()
				{
						CheckHoles ();

						var uvOffset = SkyQuad.UVOffset;
						// The sky scrolls continuously at 0.03 UV units per second, in every
						// state.
						uvOffset.x += RTime.SmoothDelta * 0.03f;
						SkyQuad.UVOffset = uvOffset;

						switch (_state) {
						case State.Running:
								// Once the quota has appeared, spawning stops, and the level is
								// won when no pooled mole is still active.
								if (_appearedCount >= EnemiesPerLevel) {
										if (MolePool.GetPool ().CountActiveObjects () <= 0) {
												Win ();
										}
										return;
								}
								_spawnTimer += RTime.SmoothDelta * _spawnTimeScale;

								if (_spawnTimer > 2) {
										SpawnEnemy ();
										// The timer drops by 0.4–1.4, so the next attempt comes
										// that many scaled seconds later; the drop applies whether
										// or not SpawnEnemy succeeded.
										_spawnTimer -= UnityEngine.Random.Range (0.4f, 1.4f);
								}

								for (int i = 0; i < _spawners.Count; i++) {
										var spawn = _spawners [i];
										// The countdown is not multiplied by _spawnTimeScale, so
										// digging lasts about one second at every level.
										spawn.Timer -= RTime.Delta;
										if (spawn.Timer <= 0) {
												OnSpawn (spawn.Index);
												_spawners.RemoveAt (i);
												// Steps back after RemoveAt so the next spawner is
												// not skipped.
												i--;
										} else {
												_spawners [i] = spawn;
												// Dirt is emitted every frame during roughly the
												// first 0.7 seconds of the 1-second dig.
												if (spawn.Timer > 0.3f) {
														var hole = _currentLevelHoles [spawn.Index];
														var pos = hole.transform.position;
														pos.z -= 20;
														DirtParticles.Spawn (pos);
												}
										}
								}

								break;
						}
				}

				void Win ()
				{
						_spawners.Clear ();
						_state = State.WinTransition;
						// Passes the next stage number; _realLevel counts from 1 and never wraps,
						// unlike _currentLevel.
						StageSequence.Instance.Show (this, _realLevel + 1);
				}

				void UpdateScore ()
				{
						ScoreText.text = _hitCount + "/" + _appearedCount;
				}

				public int HolesLeft { get { return _freeHoles.Count; } }

				/// <summary>
				/// Picks a random free hole and queues a 1-second spawner on it. Pending spawners
				/// count toward EnemiesPerLevel, so no more than the quota can appear in a level.
				/// </summary>
				bool SpawnEnemy ()
				{	
						if (HolesLeft <= 0) {
								return false;
						}
						if (_currentLevelHoles.Count <= 0) {
								return false;
						}
						if (_appearedCount + _spawners.Count >= EnemiesPerLevel) {
								return false;
						}
						var next = UnityEngine.Random.Range (0, _freeHoles.Count);
						var hole = _freeHoles [next];
						_freeHoles.RemoveAt (next);
						_spawners.Add (new Spawner (hole, 1));
						MoleDigSound.Play (_currentLevelHoles [hole].Position2);
						return true;
				}

				void OnSpawn (int hole)
				{
						var holeObject = _currentLevelHoles [hole];
						var enemy = MolePool.GetObject () as Game6Enemy;
						// Logs when the pool hands back a mole that is still Active or still bound
						// to a hole; the mole is used regardless.
						if (enemy.Active || enemy._hole >= 0) {
								Debug.LogWarning (enemy.name + " " + enemy._hole + " " + enemy.Active);
						}
						// Taunt time shrinks with level as 3 × clamp(1 − level/9, 0.3, 1): level 1
						// gives about 2.67 s, level 3 gives 2 s, and level 7 onward hits the floor
						// of 0.9 s.
						enemy.Set (EnemyTypes [UnityEngine.Random.Range (0, EnemyTypes.Count)], holeObject.Scale, 3.0f * Rapid.Mathr.Clamp (1 - (_realLevel / 9.0f), 0.3f, 1.0f), hole);
						var posEnemy = holeObject.Position3;
						posEnemy.z -= 1;
						enemy.Position3 = posEnemy;
						enemy.Spawn ();
						enemy.Reserved = true;
						_holeMap [hole] = enemy;
						MoleAppearSound.Play ((Vector2)posEnemy);
						_appearedCount++;
						UpdateScore ();
				}

				public void EnemyDissapear (int index, bool dead, Vector3 pos)
				{
						// Called from Game6Enemy.DeSpawn. Only a mole that leaves unhit (not
						// Dizzy) while the game is running shows a −1 popup and costs a life. At
						// zero lives the end screen appears, and disabling this component stops
						// Update.
						if (_state != State.Running) {
								return;
						}
						if (dead) {
								return;
						}
						pos.y += 100;
						pos.z = -20;
						var minus1 = Minus1.SpawnGet (pos);
						minus1.Spawn ();
						if (--_lives <= 0) {
								_state = State.WinTransition;
								EndScreen.Instance.Show (_score, this);
								enabled = false;
						}
						UpdateLives ();
				}

				private void UpdateLives ()
				{
						for (int i = 0; i < Lives.Count; i++) {
								// Icon i is shown while more than i lives remain, e.g. 3 lives
								// shows icons 0 to 2.
								Lives [i].SetActive (_lives > i);
						}
				}

				void HitTest (Vector2 worldPos)
				{
						foreach (Game6Enemy enemy in MolePool.PoolHandle.GetAllObjects()) {
								if (!enemy.CanHit) {
										continue;
								}
								// A tap counts if it lands within 30 world units of the mole's 2D
								// bounds. The break means one tap hits at most one mole, the first
								// found in pool order.
								if (enemy.renderer.bounds.Bounds2 ().GetDistance (worldPos) > 30) {
										continue;
								}

								enemy.Hit ();
								var posParticle = enemy.renderer.bounds.center;
								posParticle.z = -40;
								HitParticles.Spawn (posParticle);
								HitSound.Play (posParticle);
								_hitCount++;
								_score++;
								UpdateScore ();
								break;
						}
				}

				public override bool AssignPointer (Rapid.Input.InputPointer pointer)
				{
						var worldPos = Camera.main.ScreenToWorldPoint (pointer.ScreenPosition);
						HitTest (worldPos);
						return base.AssignPointer (pointer);
				}
		}
}
