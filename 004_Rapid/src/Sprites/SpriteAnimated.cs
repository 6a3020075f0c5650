/*
 * Plays frame-by-frame sprite animations from the sprite type's animation list, and uses the
 * component's enabled flag as the playing state. Each Unity Update passes a speed-scaled smooth
 * delta to StepAnim. StepAnim spends the accumulated _ticker against the current frame's length,
 * moves the frame index forward or backward, and pushes the resulting frame to the base Sprite
 * through UpdateAnimFrame. When the index runs past either end, ReachEnd chooses between looping
 * through OnLoop, starting an animation queued by SetNextAnim, chaining to the animation's Next,
 * or stopping, and reports the outcome to the optional Listener. PlayAnim and SwitchAnim choose
 * the animation, Rewind sets start frame, time and loop settings, and the XML methods keep the
 * speed scale and an optional autoplay index.
 */
using Rapid.Unity;
using UnityEngine;
using Rapid.Xml;

namespace Rapid.Sprites
{
	[AddComponentMenu("Rapid/Sprites/Sprite Animated")]
	public class SpriteAnimated : Sprite
	{
		/// <summary>
		/// Lower bound on a frame's duration, so a frame with zero or negative length still makes
		/// each pass of StepAnim's loop subtract a positive amount from _ticker.
		/// </summary>
		public const float MinFrameTime = 0.0001f; 

		[SerializeField]
		protected float _animationSpeedScale		= 1.0f;
		/// <summary>
		/// Fractional frame position; within this class it is read only by
		/// UpdateAnimatedProperties.
		/// </summary>
		[SerializeField, HideInInspector ]
		protected float _animatorFrame					= 0.0f;
		/// <summary>
		/// Index into the sprite type's animation list; it stays -1 until an animation is chosen by
		/// index.
		/// </summary>
		[HideInInspector, SerializeField]
		protected int _currentAnimIndex					= -1;
		protected int _currentFrameIndex				= 0;
		/// <summary>
		/// A value of -1 forces the next UpdateAnimFrame or UpdateAnimatedProperties to apply the
		/// frame even when the index did not change.
		/// </summary>
		protected int _lastFrameIndex					= -1;
		protected SpriteAnimation _currentAnim			= null;
		/// <summary>
		/// _ticker is the time gathered toward the next frame change and shrinks by each frame's
		/// length as frames advance. _timer is the total time played in the current animation and
		/// is not reduced while stepping. _nextFrameTick is the length of the frame now shown.
		/// </summary>
		protected float _ticker							= 0;
		protected float _timer							= 0;
		protected float _nextFrameTick					= 0;
		protected bool _animationDirection				= true;
		/// <summary>
		/// -1 loops without end, 0 makes the next end final, and a positive value counts down once
		/// per loop in OnLoop.
		/// </summary>
		protected int _loops							= -1;
		protected LoopMode _loopMode					= LoopMode.Loop;
		/// <summary>
		/// _queuedAnim holds a pending request and is acted on only while _hasQueued is true.
		/// </summary>
		private bool _hasQueued							= false;
		private SpriteAnimated.AnimationQueued _queuedAnim;

		public ISpriteAnimationListener Listener		= null;

		public bool IsAnimating
		{
			// Update switches the component off when it has neither an animation nor a queued one,
			// which also ends IsAnimating.
			get { return enabled && _currentAnim != null; }
		}

		public float AnimationSpeedScale
		{
			get { return _animationSpeedScale; }
			set { _animationSpeedScale = value; }
		}

		public int Loops
		{
			get { return _loops; }
			// Any negative count collapses to -1, the endless setting.
			set { _loops = value < 0 ? -1 : value; }
		}

		public LoopMode LoopType
		{
			get { return _loopMode; }
			set { _loopMode = value; }
		}

		public bool AnimationDirection
		{
			get { return _animationDirection; }
			set
			{
				if (_animationDirection == value)
					return;

				_animationDirection = value;

				// adjust loopmode for animation direction, editor and setting animation moves might overwrite loopMode
				if (_animationDirection)
				{
					if (_loopMode == LoopMode.LoopInverse)
						_loopMode = LoopMode.Loop;
				}
				else if (_loopMode == LoopMode.Loop)
					_loopMode = LoopMode.LoopInverse;
			}
		}

		public SpriteAnimation CurrentAnimation
		{
			get { return _currentAnim; }
		}

		public bool HasAnimation
		{
			get { return _currentAnim != null; }
		}

		public int CurrentAnimationIndex
		{
			get { return _currentAnimIndex; }
			set { SetAnimation( value); }
		}

		public float CurrentAnimationTime
		{
			get { return _timer; }
		}

		public float CurrentTimePercent
		{
			get	{ return _currentAnim != null ? _currentAnim.GetPercent( _timer) : 0; }
		}

		public float NextFrameTime
		{
			get { return _nextFrameTick; }
		}

		public float TimeLeft
		{
			get { return _currentAnim.GetTotalTime() - _timer; }
		}

		public int CurrentFrameIndex
		{
			get { return _currentFrameIndex; }
			set	{ SetFrame(value); }
		}

		public int CurrentFrameEvent
		{
			get { return _currentAnim.GetFrameEvent( _currentFrameIndex); }
		}

		public Vector2 CurrentFrameOffset
		{
			get { return _currentAnim.GetFrameOffset( _currentFrameIndex); }
		}

		public int CurrentFrameCount
		{
			get { return _currentAnim != null ? _currentAnim.FrameCount : 0; }
		}

		public int EndFrameIndex
		{
			get { return _currentAnim != null ? _currentAnim.FrameCount - 1 : 0; }
		}

		public bool HasQueuedAnimation { get { return _hasQueued; } }

		/// <summary>
		/// Only the flag is cleared; the stored _queuedAnim values remain until the next
		/// SetNextAnim overwrites them.
		/// </summary>
		public void DequeuAnim()
		{
			_hasQueued = false;
		}

		public void GetCurrentFrameData( out float length, out Vector2 offset, out int eventId)
		{
			_currentAnim.GetFrameData( _currentFrameIndex, out length, out offset, out eventId);
		}

		//=======================================

		public override void SetType( SpriteType type)
		{
			base.SetType( type);

			// Selects the first animation without playing it: enabled is cleared, so Update does
			// not step until a PlayAnim call.
			if ( _spriteType != null && _spriteType.Animations != null && _spriteType.Animations.Count > 0)
			{
				_currentAnim = _spriteType.TryGetAnim( 0);
			}

			enabled = false;
		}

		public override void Clone( ICloneable source)
		{
			base.Clone( source);

			SpriteAnimated anim = source as SpriteAnimated;
			// Restarts the source's animation by index only when the source is playing and this
			// sprite has a type to resolve the index.
			if ( anim != null && anim.IsAnimating && _spriteType != null)
				PlayAnim( anim.CurrentAnimationIndex);
		}

		public override bool TryInitialize()
		{
			// The animation chosen before initialization is replayed with its own loop settings
			// once the base succeeds.
			SpriteAnimation anim = _currentAnim;
			if ( base.TryInitialize())
			{
				PlayAnimInternal( anim);  // keeping the animation prevents changing animation when sharing type on multiple sprites
				return true;
			}

			return false;
		}

		public override void UpdateAnimatedProperties()
		{
			if ( _currentAnim != null)
			{
				// Maps the fractional _animatorFrame to a frame index. For example, 2.7 floors to
				// 2, and ClampFrame keeps the result inside the animation.
				_currentFrameIndex = _currentAnim.ClampFrame( Mathr.FloorInt( _animatorFrame));
				// The listener is told and the frame looked up only when the index changed since
				// the last update.
				if ( _currentFrameIndex != _lastFrameIndex)
				{
					if ( Listener != null)
						Listener.OnAnimationFrame( this, _currentFrameIndex);

					_frame = _currentAnim.GetFrame( _currentFrameIndex);
				}

				_lastFrameIndex = _currentFrameIndex;

				// Falls back to the first frame when the looked-up frame is empty.
				if ( _frame.IsNull)
					_frame = _currentAnim.GetFrame( 0);
			}

			base.UpdateAnimatedProperties();
		}

		/// <summary>
		/// Clamps the requested index into the animation: with 8 frames, 12 shows frame 7 and -3
		/// shows frame 0. With no animation or no frames it only warns, and only in the editor.
		/// </summary>
		public void SetFrame( int f)
		{
			if ( _currentAnim == null)
			{
				if ( Application.isEditor)
					Debug.LogWarning( name + " has no animation assigned");

				return;
			}

			int frames = _currentAnim.FrameCount;
			if ( frames == 0)
			{
				if ( Application.isEditor)
					Debug.LogWarning( name + " has no frames in animation");

				return;
			}

			SetFrameInternal( Mathr.Clamp( f, 0, frames - 1));
		}

		protected void SetFrameInternal( int f)
		{
			_currentFrameIndex = f;
			// The new frame's full length becomes the next change threshold. _ticker is left as it
			// is, so time already gathered counts toward it.
			_nextFrameTick = Mathr.Max( _currentAnim.GetFrameLength( f), MinFrameTime);

			UpdateAnimFrame();
		}

		public void UpdateAnimFrame( bool forced = false)
		{
			// Pass forced to push the frame to the base sprite even when the index matches the
			// last one shown.
			if ( _currentFrameIndex == _lastFrameIndex && !forced)
				return;

			base.SetFrameInternal( _currentAnim.GetFrame( _currentFrameIndex));
			_lastFrameIndex			= _currentFrameIndex;

			// sync animations for quick animator preview
			if ( Listener != null)
				Listener.OnAnimationFrame( this, _currentFrameIndex);
		}

		/// <summary>
		/// Restarts with the animation's own loop cycles and mode, starting at LoopStart when it is
		/// above 0. Without an animation the current loop settings are kept.
		/// </summary>
		public void Rewind()
		{
			if ( _currentAnim != null)						
			{
				// reset with current animation looping paramters
				if ( _currentAnim.LoopStart > 0)
					Rewind( _currentAnim.LoopCycles, _currentAnim.LoopMode, _currentAnim.LoopStart);
				else
					Rewind( _currentAnim.LoopCycles, _currentAnim.LoopMode);
			}
			else                        
				Rewind( _loops, _loopMode);
		}

		/// <summary>
		/// Like the parameterless Rewind, but the caller supplies the loop count.
		/// </summary>
		public void Rewind( int loops)
		{
			if ( _currentAnim != null)
			{
				if ( _currentAnim.LoopStart > 0)
					Rewind( loops, _currentAnim.LoopMode, _currentAnim.LoopStart);
				else
					Rewind( loops, _currentAnim.LoopMode);
			}
			else
				Rewind( loops, _loopMode);
		}

		public void Rewind( int loops, LoopMode loopType)
		{
			_loops						= loops;
			_loopMode					= loopType;

			bool hasAnim				= _currentAnim != null;
			// Positive leftover time is dropped, while a negative balance is kept.
			_ticker						= Mathr.Min( _ticker, 0f);
			// Forward playback restarts at time 0 and frame 0; reverse playback starts at the
			// total time and the last frame.
			_timer						= _animationDirection ? 0f : hasAnim ? _currentAnim.GetTotalTime() : 0;
			_currentFrameIndex			= _animationDirection ? 0 : hasAnim ? EndFrameIndex: 0;

			// The frame is pushed only when the index differs from the last one shown.
			if ( hasAnim)
				UpdateAnimFrame();
		}

		public void Rewind( int loops, LoopMode loopType, int toFrame)
		{
			_loops						= loops;
			_loopMode					= loopType;

			bool hasAnim				= _currentAnim != null;
			_ticker						= Mathr.Min( _ticker, 0f);
			_timer						= 0f;

			if ( hasAnim)
			{
				// SetFrame clamps toFrame, and _timer is then taken from GetTimeToFrame for the
				// clamped frame.
				SetFrame( toFrame);
				_timer					= _currentAnim.GetTimeToFrame( _currentFrameIndex);
			}
		}

		/// <summary>
		/// Samples the current animation at given time.
		/// Playback is paused after sampling.
		/// </summary>
		public void Sample( float time)
		{
			if ( _currentAnim == null)
				return;

			// Only the frame changes here; _timer and enabled are not touched.
			SetFrame( _currentAnim.Sample( time));
		}

		public void SetPlaying( bool state)
		{
			// Playing can be switched on only while an animation is set.
			enabled = state && _currentAnim != null;
		}

		public void Stop()
		{
			// Clears any queued animation first so nothing starts after stopping, then shows frame
			// 0 and disables stepping.
			_hasQueued				= false;

			if ( _currentAnim != null)
				SetFrame( 0);

			enabled					= false;
			_nextFrameTick			= 0;
		}

		public void SetEndFrame()
		{
			SetFrame( EndFrameIndex);
		}

		public bool SetAnimation( int index)
		{
			// Sets the animation without enabling playback. The index is stored even if TryGetAnim
			// finds nothing, and the method returns true in every case.
			_currentAnimIndex		= index;
			_currentAnim			= _spriteType.TryGetAnim( index);
			_lastFrameIndex			= -1;

			SetFrame( 0);

			return true;
		}

		public bool SetAnimation( string id)
		{
			// Unlike the int overload, this leaves _currentAnimIndex unchanged. When the id is not
			// found, _currentAnim stays null and the method returns false.
			_currentAnim			= _spriteType.FindAnim( id);
			if ( _currentAnim == null)
				return false;

			_lastFrameIndex			= -1;
			SetFrame( 0);

			return true;
		}

		public bool PlayAnim( int index)
		{
			// Plays with the animation's own loop settings, and records the index only on success.
			if ( PlayAnimInternal( _spriteType.TryGetAnim( index)))
			{
				_currentAnimIndex = index;
				return true;
			}
			return false;
		}

		public bool PlayAnim( int index, float speedScale)
		{
			if ( PlayAnimInternal( _spriteType.TryGetAnim( index)))
			{
				_currentAnimIndex = index;
				_animationSpeedScale = speedScale;
				return true;
			}
			return false;
		}

		public bool PlayAnim( int index, float speedScale, int loops, LoopMode loop)
		{
			// The given loops and loop mode replace the animation's own settings through Rewind.
			if ( PlayAnimInternal( _spriteType.TryGetAnim( index), loops, loop))
			{
				_currentAnimIndex = index;
				_animationSpeedScale = speedScale;
				return true;
			}
			return false;
		}

		public bool PlayAnim(int index, float speedScale, int loops, LoopMode loop, bool direction)
		{
			// Direction is set before switching so that Rewind starts reverse playback at the last
			// frame. It stays changed even when the switch fails.
			_animationDirection = direction;

			if (PlayAnimInternal(_spriteType.TryGetAnim(index), loops, loop))
			{
				_currentAnimIndex = index;
				_animationSpeedScale = speedScale;
				return true;
			}
			return false;
		}

		public bool PlayAnimQueued( int index, float speedScale, int loops, LoopMode loop)
		{
			// Queues forward playback and enables the component so Update runs. With no current
			// animation, Update starts the queued one on its next call.
			SetNextAnim( index, speedScale, loops, loop);
			enabled = true;
			return true;
		}

		public bool PlayAnimQueued(int index, float speedScale, int loops, LoopMode loop, bool queued)
		{
			if (queued)
			{
				SetNextAnim(index, speedScale, loops, loop);
				enabled = true;
				return true;
			}

			if (PlayAnimInternal(_spriteType.TryGetAnim(index), loops, loop))
			{
				_currentAnimIndex = index;
				_animationSpeedScale = speedScale;
				return true;
			}
			return false;
		}

		public bool PlayAnim( string id)
		{
			return PlayAnim( _spriteType.FindAnimationIndex( id));
		}

		public bool PlayAnim(string id, float speedScale, int loops, LoopMode loop)
		{
			return PlayAnim( _spriteType.FindAnimationIndex( id), speedScale, loops, loop);
		}

		public bool PlayAnim(string id, float speedScale, int loops, LoopMode loop, bool queued)
		{
			// With queued false this behaves like the four-argument PlayAnim.
			if (queued)
			{
				SetNextAnim(id, speedScale, loops, loop);
				enabled = true;
				return true;
			}
			return PlayAnim(_spriteType.FindAnimationIndex(id), speedScale, loops, loop);
		}

		private bool PlayAnimInternal( SpriteAnimation anim, int loops, LoopMode loop)
		{
			// Reset first because SwitchAnim keeps _currentFrameIndex when it fits the new
			// animation; the reset makes playback start at frame 0.
			_currentFrameIndex = 0;

			if ( !SwitchAnim( anim))
				return false;

			_hasQueued				= false;
			Rewind( loops, loop);
			return true;
		}

		private bool PlayAnimInternal( SpriteAnimation anim)
		{
			_currentFrameIndex = 0;

			if ( !SwitchAnim( anim))
				return false;

			_hasQueued				= false;
			// Passes the animation's LoopStart as the start frame, so the toFrame overload of
			// Rewind runs even when LoopStart is 0.
			Rewind( anim.LoopCycles, anim.LoopMode, anim.LoopStart);
			return true;
		}

		public void SetNextAnim( string id)
		{
			SetNextAnim( _spriteType.FindAnimationIndex( id), _animationSpeedScale);
		}

		public void SetNextAnim( string id, float speedScale)
		{
			SetNextAnim( _spriteType.FindAnimationIndex( id), speedScale);
		}

		public void SetNextAnim( string id, float speedScale, int loops, LoopMode loopType, bool direction = true)
		{
			SetNextAnim( _spriteType.FindAnimationIndex( id), speedScale, loops, loopType, direction);
		}

		public void SetNextAnim( string id, float speedScale, int loops, LoopMode loopType, bool direction, SpriteFlags flags)
		{
			SetNextAnim( _spriteType.FindAnimationIndex( id), speedScale, loops, loopType, direction, flags);
		}

		public void SetNextAnim( int index)
		{
			SetNextAnim( index, _animationSpeedScale);
		}

		public void SetNextAnim( int index, float speedScale)
		{
			// Among the int overloads, only this one checks that the index resolves. It queues
			// forward playback with the animation's own loop settings.
			SpriteAnimation nextAnimObj	= _spriteType.TryGetAnim( index);
			if ( nextAnimObj == null)
				return;

			_hasQueued					= true;

			_queuedAnim.Set( index, nextAnimObj.LoopCycles, nextAnimObj.LoopMode, speedScale, true);
		}

		public void SetNextAnim( int index, float speedScale, int loops, LoopMode loopType, bool direction = true)
		{
			// The index is queued unchecked; PlayQueued later hands it to PlayAnim.
			_hasQueued =	true;

			_queuedAnim.Set( index, loops, loopType, speedScale, direction);
		}

		public void SetNextAnim( int index, float speedScale, int loops, LoopMode loopType, bool direction, SpriteFlags flags)
		{
			_hasQueued =	true;

			_queuedAnim.Set( index, loops, loopType, speedScale, direction, flags);
		}

		public bool SwitchAnim( int index)
		{
			// The index is stored even when the switch fails.
			bool ret				= SwitchAnim( _spriteType.TryGetAnim( index));
			if ( !ret && Application.isEditor)
				Debug.LogWarning( "Couldn't find animation " + index);

			_currentAnimIndex		= index;
			return ret;
		}

		public bool SwitchAnim( string id)
		{
			bool ret				= SwitchAnim( _spriteType.FindAnim( id));
			if ( !ret && Application.isEditor)
				Debug.LogWarning( "Couldn't find animation " + id);

			return ret;
		}

		private bool SwitchAnim( SpriteAnimation animation)
		{
			// Keeps the current frame position, so switching between animations of equal length
			// continues at the same frame.
			return SwitchAnim( animation, _currentFrameIndex);
		}

		private bool SwitchAnim( SpriteAnimation animation, int frame)
		{
			// A frame at or past the new animation's count falls back to 0.
			if ( animation == null || frame >= animation.FrameCount)
				frame = 0;

			_lastFrameIndex			= -1;
			_currentAnim			= animation;

			if ( animation != null)
			{
				// Switching always takes the animation's own loop mode and cycle count. Callers
				// that want other values set them afterwards, as Rewind does.
				_loopMode			= animation.LoopMode;
				_loops				= animation.LoopCycles;
			}

			// The previous enabled state decides whether OnPlaybackStopped fires, so switching to
			// null on a sprite that was already stopped raises no event.
			bool enabled			= this.enabled;  // surpress stop event
			this.enabled			= _currentAnim != null;

			if ( this.enabled)
			{
				if ( Listener != null)
					Listener.OnAnimationPlay( this);

				SetFrame( frame);
				return true;
			}
			else
			{
				if ( enabled && Listener != null)
					Listener.OnPlaybackStopped( this);

				return false;
			}
		}

		/// <summary>
		/// Sync animation playback time and frame with source animation.
		/// </summary>
		/// <param name="source">Source animation</param>
		public void SyncPlayback( SpriteAnimated source)
		{
			// Copies speed, elapsed time and frame index as they stand; SetFrame clamps the index
			// to this sprite's animation.
			_animationSpeedScale	= source.AnimationSpeedScale;
			_timer					= source.CurrentAnimationTime;
			SetFrame( source.CurrentFrameIndex);
		}

		/// <summary>
		/// Sync animation playback time by scaling current time with the difference of the lenghts of the animations.
		/// Using a different animation with different total time length will not break the sync.
		/// </summary>
		/// <param name="source">Source animation</param>
		public void SyncPlaybackScaled( SpriteAnimated source)
		{
			// Example: this animation lasts 2 s, the source's lasts 1 s, and the source is at 50%
			// with speed 1. This sprite then samples 1 s and gets speed 2 / 1 * 1 = 2, so both
			// reach their ends together.
			float total				= _currentAnim.GetTotalTime();
			float pos				= source.CurrentTimePercent * total;
			Sample( pos);

			_animationSpeedScale	= total / source.CurrentAnimation.GetTotalTime() * source.AnimationSpeedScale;
		} 

		//=======================================

		#region Inner Types
		//=======================================
		public struct AnimationQueued
		{
			public int Index;
			public int Loops;
			public LoopMode LoopType;
			public float SpeedScale;
			public bool Direction;
			public SpriteFlags Flags;
			public bool UseFlags;

			public void Set(int index, int loops, LoopMode loopType, float speedScale, bool direction)
			{
				Index = index;
				Loops = loops;
				LoopType = loopType;
				SpeedScale = speedScale;
				Direction = direction;
				// Clears UseFlags so flags from an earlier request are not applied.
				UseFlags = false;
			}

			public void Set(int index, int loops, LoopMode loopType, float speedScale, bool direction, SpriteFlags flags)
			{
				Index = index;
				Loops = loops;
				LoopType = loopType;
				SpeedScale = speedScale;
				Direction = direction;
				Flags = flags;
				UseFlags = true;
			}
		}
		#endregion

		//=======================================

		protected void Update()
		{
			// Nothing advances while the global clock is stopped.
			if ( RTime.Clock.Stopped)
				return;

			// Without an animation the component either starts a queued one or switches itself
			// off, which stops Update from running.
			if ( _currentAnim == null)
			{
				if ( _hasQueued)
				{
					PlayQueued();
				}
				else
				{
					enabled = false;
				}
			}
			else
				StepAnim( _animationSpeedScale * RTime.SmoothDelta);
		}

		/// <summary>
		/// Returns true when the animation has finished or none is set, and false while it keeps
		/// running. Example with 0.1 s frames: at frame 2 with _ticker 0.05, a step of 0.27 gives
		/// 0.32. The loop then advances three times to frame 5 with 0.02 left, and only frame 5 is
		/// pushed to the sprite and the listener.
		/// </summary>
		public bool StepAnim( float time)
		{
			if ( _currentAnim == null)
				return true;

			_ticker	+= time;
			_timer	+= time;

			if ( _ticker < _nextFrameTick)
				return false;

			if ( _animationDirection)
			{
				int end = _currentAnim.FrameCount - 1;
				// Handles an index that is already past the end before any stepping.
				if ( _currentFrameIndex > end)
				{
					return ReachEnd();
				}

				while ( _ticker >= _nextFrameTick)
				{
					_ticker -= _nextFrameTick;
					_currentFrameIndex ++;
					// On passing the end, a finished animation stays on its last frame. Otherwise
					// ReachEnd has looped, queued or chained, and the remaining _ticker carries
					// into the next call.
					if ( _currentFrameIndex > end)
					{
						if ( ReachEnd())
						{
							_currentFrameIndex = end;
							UpdateAnimFrame();
							return true;
						}
						IncreaseNextTick();
						return false;
					}

					IncreaseNextTick();
				}

				UpdateAnimFrame();
			}
			else
			{
				// Mirror of the forward branch, with frame 0 as the end.
				if ( _currentFrameIndex < 0)
				{
					return ReachEnd();
				}

				while ( _ticker >= _nextFrameTick)
				{
					_ticker -= _nextFrameTick;
					_currentFrameIndex --;
					if ( _currentFrameIndex < 0)
					{
						if ( ReachEnd())
						{
							_currentFrameIndex = 0;
							UpdateAnimFrame();
							return true;
						}
						IncreaseNextTick();
						return false;
					}

					IncreaseNextTick();
				}

				UpdateAnimFrame();
			}

			return false;
		}

		protected void IncreaseNextTick()
		{
			// This sets rather than adds: the threshold becomes the length of the frame now
			// current, floored at MinFrameTime.
			_nextFrameTick	= Mathr.Max( _currentAnim.GetFrameLength( _currentFrameIndex), MinFrameTime);
		}

		protected void OnLoop()
		{
			// Only positive counts go down; -1 stays endless.
			if ( _loops > 0)
				_loops--;

			switch ( _loopMode)
			{
				// Loop restarts forward at LoopStart, LoopInverse restarts backward at the last
				// frame, and PingPong only flips direction so the next step walks back from where
				// it is.
				case LoopMode.Loop:
					_currentFrameIndex	= _currentAnim.LoopStart;

					_animationDirection	= true;
					UpdateAnimFrame();
					break;
				case LoopMode.LoopInverse:
					_currentFrameIndex	= EndFrameIndex;

					_animationDirection = false;
					UpdateAnimFrame();
					break;
				case LoopMode.PingPong:
					_animationDirection = !_animationDirection;
					break;
				// Once parks on the last frame and returns before OnAnimationLooped is raised.
				case LoopMode.Once:
					_currentFrameIndex	= _currentAnim.FrameCount - 1;
					return;
			}

			if ( Listener != null)
				Listener.OnAnimationLooped( this);
		}

		public void PlayQueued()
		{
			// With nothing queued this behaves like Stop.
			if ( !_hasQueued)
			{
				Stop();
			}
			else
			{
				if ( _queuedAnim.UseFlags)
				{
					// Winding is rebuilt only when the new flags change ClockwiseWinding.
					bool lastCW		= ClockwiseWinding;
					_flags			= _queuedAnim.Flags;
					if ( lastCW != ClockwiseWinding)
						UpdateWinding();
				}
				_queuedAnim.UseFlags = false;

				// PlayAnim applies the animation's own settings, and the queued values then
				// replace them.
				PlayAnim( _queuedAnim.Index);
				_loops					= _queuedAnim.Loops;
				_loopMode				= _queuedAnim.LoopType;
				_animationSpeedScale	= _queuedAnim.SpeedScale;
				_animationDirection		= _queuedAnim.Direction;
				// PlayAnim started at the front; reverse playback starts again from the end.
				if ( !_animationDirection)
					Rewind( _loops, _loopMode);

				_hasQueued				= false;
			}
		}

		protected bool ReachEnd()
		{
			// With a queued animation, a finite loop count still plays out first, but endless (-1)
			// or spent (0) looping gives way to the queue. Example: with _loops at 2, the
			// animation loops twice more before the queue starts.
			if ( _hasQueued)
			{
				if ( _loops != -1 && _loops != 0)
				{
					OnLoop();
					return false;
				}
				else
				{
					PlayQueued();
					return false;
				}
			}

			// Without a queue, both -1 and positive counts loop.
			if ( _loops != 0)
			{
				OnLoop();
				return false;
			}

			if ( _currentAnim.Next != null)
			{
				// Playing by index keeps _currentAnimIndex in step; an animation outside the
				// type's list is played directly.
				int index = _spriteType.Animations.IndexOf( _currentAnim.Next);
				if ( index >= 0)
					PlayAnim( index);
				else
					PlayAnimInternal( _currentAnim.Next);

				return false;
			}

			// Finishes on the last frame, stops stepping and reports the end; this is the only
			// path that returns true.
			_currentFrameIndex		= EndFrameIndex;
			enabled					= false;

			if ( Listener != null)
				Listener.OnAnimationEnd( this);

			return true;
		}


		public override XmlNode ToXml()
		{
			XmlNode node				= base.ToXml();
			node.Name					= "SpriteAnimated"; // overwrite node name to deserialize properly 

			node.CreateAttribute( "AnimationSpeedScale", _animationSpeedScale);

			return node;
		}

		public override void FromXml( XmlNode node)
		{
			base.FromXml( node);

			// Speed defaults to 1 when the attribute is missing. AutoPlay starts an animation by
			// index, but only when a sprite type is already set.
			_animationSpeedScale			= node.TryGetAttributeFloat( "AnimationSpeedScale", 1f);

			if ( _spriteType != null)
			{
				int index					= node.TryGetAttributeInt( "AutoPlay", -1);
				if ( index >= 0)
					PlayAnim( index);
			}
		}
	}
}
