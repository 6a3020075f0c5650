/*
 * Holds the rail tiles and the train. RailTile is a pooled sprite that shows one of its
 * RailTileType's sprites. RailTileType records which edges a tile connects and its quarter-turn
 * orientation. Train moves toward target points and swaps its pose sprite to match its heading. A
 * RailTileType must be initialized before GetRandomSprite is called.
 */
using UnityEngine;
using System;
using Rapid;
using Rapid.Unity;
using Rapid.IO;
using Rapid.Input;
using Rapid.Xml;
using System.Collections.Generic;
using Random = UnityEngine.Random;

namespace ZalteVio.Movies
{
	public class RailTile : PooledObject
	{
		Rapid.Sprites.Sprite _sprite;
		
		public RailTileType TileType
		{
			get;
			protected set;
		}
		
		public Rapid.Sprites.Sprite Sprite
		{
			get
			{
				return _sprite;
			}
		}
		
		public override void CacheComponents()
		{
			base.CacheComponents();
			_sprite = GetComponent<Rapid.Sprites.Sprite>();
		}
		
		public void SetType(RailTileType type)
		{
			TileType = type;
			
			// A null type is stored but leaves the sprite unchanged.
			if(type != null && _sprite != null)
			{
				_sprite.SetType(type.GetRandomSprite());
			}
		}
	}
	
	[Serializable]
	public class RailTileType
	{
		public bool Blocked;
		public List<string> Sprites;
		public bool ConnectTop, ConnectBottom;
		public bool ConnectLeft, ConnectRight;
		public int Orientation;
		public bool Turn;
		public bool Dig;
		
		/// <summary>
		/// Index of the last sprite handed out, shared by every tile using this type.
		/// </summary>
		int _lastSprite = -1;
		
		public List<Rapid.Sprites.SpriteType> SpriteTypes
		{
			get;
			private set;
		}
		
		public int ItemTableIndex
		{
			get;
			set;
		}
		
		public RailTileType()
		{
		}
		
		public void Initialize()
		{
			// Stays -1 until something assigns a table index.
			ItemTableIndex = -1;
			
			SpriteTypes = new List<Rapid.Sprites.SpriteType>(Sprites.Count);
			
			foreach(string spriteID in Sprites)
			{
				SpriteTypes.Add(Rapid.Sprites.SpriteDatabase.Current.FindSprite(spriteID));
			}
		}
		
		public Rapid.Sprites.SpriteType GetRandomSprite()
		{
			if(SpriteTypes.Count <= 1)
			{
				// With one sprite there is nothing to vary, so that sprite is returned every time.
				return SpriteTypes[0];
			}
			
			int rand = UnityEngine.Random.Range(0, SpriteTypes.Count);
            // Redraws until the index differs from the last one, so this type never returns the
            // same sprite twice in a row.
            while (rand == _lastSprite)
			{
				rand = UnityEngine.Random.Range(0, SpriteTypes.Count);
			}
			
			_lastSprite = rand;
			
			return SpriteTypes[rand];
		}
		
		public Quaternion GetRotation()
		{
			// Orientation counts quarter turns around z; for example, 3 gives 270 degrees.
			return Quaternion.Euler(0.0f, 0.0f, Orientation * 90.0f);
		}
		
		public bool VerticalScale
		{
			get
			{
				// True for the 90 and 270 degree orientations.
				return Orientation == 1 || Orientation == 3;
			}
		}
		
		public bool HasInConnection(Point2 direction)
		{
			// Moving in a direction enters a tile through the opposite edge; for example, moving
			// up (y > 0) needs ConnectBottom.
			return (direction.y > 0 && ConnectBottom)
				|| (direction.y < 0 && ConnectTop)
				|| (direction.x > 0 && ConnectLeft)
				|| (direction.x < 0 && ConnectRight);
		}
		
		public bool HasOutConnection(Point2 direction)
		{
			// Leaving in a direction needs the edge on that same side; for example, moving right
			// needs ConnectRight.
			return (direction.y > 0 && ConnectTop)
				|| (direction.y < 0 && ConnectBottom)
				|| (direction.x > 0 && ConnectRight)
				|| (direction.x < 0 && ConnectLeft);
		}
	}	
	
	public class Train : MonoExtended
	{
		public List<string> Poses;
		List<Rapid.Sprites.SpriteType> _spritePoses;
		
		public float MoveSpeed = 200.0f;
		public float Acceleration = 200.0f;
		public float Decceleration = 200.0f;
		
		Rapid.Sprites.Sprite _sprite;
		/// <summary>
		/// Index into _spritePoses of the current pose. It starts at 0, which Awake shows.
		/// </summary>
		int _direction;
		float _currentSpeed;
		/// <summary>
		/// Number of calls in a row that asked for a new heading; it is reset only when a turn is
		/// applied.
		/// </summary>
		int _directionDelayTicks;
		
		static int GetDirectionIndex(Point2 cardinalDir)
		{
			// The y axis is flipped before the lookup. Index 4 is rejected, and higher indices
			// shift down one, so the returned values form a contiguous range for _spritePoses.
			cardinalDir.y = -cardinalDir.y;
			int idx = Point2.CardinalDirectionToIndex(cardinalDir) - 1;
			
			if(idx == 4)
			{
				return -1;
			}
			
			if(idx >= 4)
			{
				idx--;
			}
			
			return idx;
		}
		
		public float CurrentSpeed
		{
			get
			{
				return _currentSpeed;
			}
			set
			{
				_currentSpeed = value;
			}
		}
		
		public Rapid.Sprites.Sprite Sprite
		{
			get
			{
				return _sprite;
			}
		}
		
		public override void CacheComponents()
		{
			base.CacheComponents();
			_sprite = GetComponent<Rapid.Sprites.Sprite>();
		}
		
		protected override void Awake()
		{
			base.Awake();
			
			_spritePoses = new List<Rapid.Sprites.SpriteType>(Poses.Count);
			
			foreach(string id in Poses)
			{
				_spritePoses.Add(Rapid.Sprites.SpriteDatabase.Current.FindSprite(id));
			}
			
			UpdatePose();
		}
		
		public bool RunTrain(Vector2 target, float delta, bool slowDown, float gridScale)
		{
			Vector3 pos = transform.position;

            if (slowDown)
			{
                // Slowing down heads toward a fifth of MoveSpeed, with the deceleration step
                // scaled by gridScale.
                Mathr.SeekLinear(ref _currentSpeed, MoveSpeed * 0.2f, delta * Decceleration * gridScale);
			}
			else
			{
                Mathr.SeekLinear(ref _currentSpeed, MoveSpeed, delta * Acceleration);
			}
			
			// Distance per axis for this call; for example, speed 200, gridScale 2 and delta 0.02
			// give 2 units.
			float amount = _currentSpeed * (1.0f / gridScale) * delta;
			
			float endDist = 0.0f;
			
			// Slow down per axis when moving across a diagonal
			if(!Mathr.Approximately(pos.x, target.x, 5.0f)
				&& !Mathr.Approximately(pos.y, target.y, 5.0f))
			{
				// 0.7071 is 1 over the square root of 2, so moving on both axes covers about the
				// same straight-line distance as moving on one.
				amount *= 0.70710677f;
			}
			
			Mathr.SeekLinear(ref pos.x, target.x, amount);
			Mathr.SeekLinear(ref pos.y, target.y, amount);
			
			// The offset is taken after moving, so the facing follows the remaining path.
			Vector2 offset = new Vector2(target.x - pos.x, target.y - pos.y);
			LookDirection(offset, 5);

            endDist = offset.SqrMagnitude();
			
			transform.position = pos;
            // Arrival means the squared distance left is at most 5, roughly 2.2 units.
            return endDist <= 5.0f;
		}
		
		public void LookAt(Vector2 pos)
		{
			LookDirection(pos - Position2);
		}
		
		public void LookDirection(Vector2 dir)
		{
			Point2 srcLook = new Point2(Mathr.SignDeltaZeroInt(dir.x, 1.0f),
				Mathr.SignDeltaZeroInt(dir.y, 1.0f));
			LookDirection(srcLook);
		}
		
		public void LookDirection(Vector2 dir, int delay)
		{
			Point2 srcLook = new Point2(Mathr.SignDeltaZeroInt(dir.x, 1.0f),
				Mathr.SignDeltaZeroInt(dir.y, 1.0f));
			srcLook.Normalize();

			int newDir = GetDirectionIndex(srcLook);
			
			if(newDir < 0 || newDir == _direction)
			{
				return;
			}
			
			// A new heading must be requested delay times before the pose changes; with delay 5,
			// the fifth such call turns the train.
			if((++_directionDelayTicks) < delay)
			{
				return;
			}
			
			_direction = newDir;
			UpdatePose();
			_directionDelayTicks = 0;
		}
		
		public void UpdateDirection(Vector2 normal)
		{
			UpdateDirection(
				Point2.CardinalDirection(normal.x, normal.y));
		}
		
		public void UpdateDirection(Point2 cardinalDir)
		{
			int newDir = GetDirectionIndex(cardinalDir);
			
			if(newDir < 0 || newDir == _direction)
			{
				return;
			}
			
			_direction = newDir;
			UpdatePose();
		}
		
		public void LookDirection(Point2 cardinalDir)
		{
			cardinalDir.Normalize();
			UpdateDirection(cardinalDir);
		}
		
		void UpdatePose()
		{
			_sprite.SetType(_spritePoses[_direction]);
			_sprite.UpdateQuad();
		}
	}
}
