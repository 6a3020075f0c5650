/*
 * Drives one pooled mole through a timer-based state machine, and defines the per-type sprite
 * frames it switches between. Spawn starts a 0.5-second appear phase, followed by a taunt lasting
 * the time passed to Set; if untouched, the mole then despawns and Game6 counts it as escaped. Hit
 * shows a 0.35-second hit frame, then 0.5 seconds dizzy, then despawns as dead. DeSpawn reports to
 * Game6.Instance at most once per Set.
 */
using System;
using Rapid;
using Rapid.Sprites;
using UnityEngine;
using Rapid.Unity;
namespace ZalteVio.Movies
{
		/// <summary>
		/// The frame names are resolved into SpriteType by Initialize, which Game6.LoadGame calls
		/// after loading the sprite atlas; Unload drops the references.
		/// </summary>
		[Serializable]
		public class Game6EnemyType
		{
				public string AppearFrame;
				public string TauntFrame;
				public string HitFrame;
				public string DizzyFrame;
				public SpriteType Appear;
				public SpriteType Taunt;
				public SpriteType Hit;
				public SpriteType Dizzy;

				public Vector3 AppearOffset;
				public Vector3 TauntOffset;
				public Vector3 HitOffset;
				public Vector3 DizzyOffset;

				public void Initialize ()
				{
						Appear = SpriteDatabase.Current.FindSprite (AppearFrame);
						Taunt = SpriteDatabase.Current.FindSprite (TauntFrame);
						Hit = SpriteDatabase.Current.FindSprite (HitFrame);
						Dizzy = SpriteDatabase.Current.FindSprite (DizzyFrame);
				}

				public void Unload ()
				{
						Appear = Taunt = Hit = Dizzy = null;
				}
		}

		public class Game6Enemy : PooledObject
		{
				public Rapid.Sprites.Sprite Sprite;

				public enum State
				{
						Spawn,
						Taunt,
						Hit,
						Dizzy
				}

				private Game6EnemyType _type;

				private float _timer;
				/// <summary>
				/// Only a default; Set overwrites it each time a mole is placed.
				/// </summary>
				private float _tauntTime = 2.0f;
				private State _state;

				public State CurrentState { get { return _state; } }

				/// <summary>
				/// Only an active mole that has not already been hit can be hit.
				/// </summary>
				public bool CanHit { get { return Active && (_state == State.Spawn || _state == State.Taunt); } }

				public override void CacheComponents ()
				{
						base.CacheComponents ();
						Sprite = GetComponent<Rapid.Sprites.Sprite> ();
				}

				/// <summary>
				/// -1 means the mole is not bound to a hole; DeSpawn resets it after reporting, so
				/// a second DeSpawn does not report again.
				/// </summary>
				internal int _hole = -1;
				
				public void Set (Game6EnemyType type, Vector2 scale, float time, int hole)
				{
						_type = type;
						Sprite.SetType (type.Appear);
						Sprite.Offset = type.AppearOffset;
						Sprite.Scale = scale;
						_tauntTime = time;
						_hole = hole;
				}

				/// <summary>
				/// Dizzy is reached only through Hit, so this marks a mole that was struck.
				/// </summary>
				bool Died {
						get {
								return _state == State.Dizzy;
						}
				}

				public override void DeSpawn ()
				{
						if (_hole >= 0) {
								Game6.Instance.EnemyDissapear (_hole, Died, Position3);
								_hole = -1;
						}
						Reserved = false;
						base.DeSpawn ();
				}

				void Update ()
				{
						// The timer counts down only while positive. When it crosses zero, one
						// transition runs and either sets a new time or despawns, so nothing
						// repeats while it stays at zero.
						if (_timer > 0) {
								_timer -= RTime.Delta;
						} else {
								return;
						}

						if (_timer > 0) {
								return;
						}
						switch (_state) {
						case State.Hit:
								Sprite.SetType (_type.Dizzy);
								Sprite.Offset = _type.DizzyOffset;
								_state = State.Dizzy;
								_timer = 0.5f;
								break;
						case State.Dizzy:
								DeSpawn ();
								break;
						case State.Spawn:
								Sprite.SetType (_type.Taunt);
								Sprite.Offset = _type.TauntOffset;
								_state = State.Taunt;
								_timer = _tauntTime;
								break;
						case State.Taunt:
								DeSpawn ();
								break;
						}
				}

				public override void Spawn ()
				{
						base.Spawn ();
						enabled = true;
						_timer = 0.5f;
						_state = State.Spawn;
				}

				public void Hit ()
				{
						_state = State.Hit;
						Sprite.SetType (_type.Hit);
						Sprite.Offset = _type.HitOffset;
						_timer = 0.35f;
						enabled = true;
				}
		}
}
