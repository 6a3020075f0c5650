/*
 * Scrolls a row or column of child controls along one axis by moving this object's local x or y. A
 * pointer assigned through OnInput is followed each frame by Drag, which turns pointer movement
 * into _scrollPos and _scrollVelocity. After release, Update damps the velocity and pulls any
 * overshoot back inside the scroll bound. It can also snap to a multiple of Spacing and report the
 * snap to the receiver. With LoopContent, LoopWrapAll rotates _loopPosition and rewinds
 * _scrollPos, so SetPosition reassigns element slots and the list repeats. Start calls
 * UpdateBounds first because every out-of-bounds test depends on the scroll bound it computes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Rapid;
using Rapid.Input;
using Rapid.Unity;

namespace Rapid.Unity.Gui
{
	[AddComponentMenu("Rapid/Gui/Scroll List")]
	public class ScrollList : Control, IDragable
	{
		[SerializeField]
		protected bool _horizontal;

		[SerializeField]
		protected bool _invertDirection;

		[SerializeField]
		protected Vector2 _min;
		
		[SerializeField]
		protected Vector2 _max;

		public float ScrollDamping = 10f;

		public float ScrollScaleWhenOutOfBounds = 0.5f;

		public float ScrollBack = 0.1f;

		public float ScrollBackAcceleration = 10.0f;

		public float ScrollInertia = 0.1f;

		public float SnapAcceleration = 5f;

		public float SnapThreshold = 0.1f;

		/// <summary>
		/// Above this speed, and at most SnapThreshold, a snap moves one extra element in the
		/// direction of travel.
		/// </summary>
		public float SnapLowThreshold = 0.05f;

		/// <summary>
		/// Accumulated pointer movement needed before a press becomes a drag; also the floor for
		/// AbsVelocity and for the out-of-bounds pull.
		/// </summary>
		public float MinimumDragThreshold = 0.1f;

		public float ScrollBoundExtend;

		public bool SimpleFlick;

		public bool Snap;

		[SerializeField]
		protected Vector2 _elementSize = Vector2.one;

		[SerializeField]
		protected Vector2 _offset;
		
		public bool LoopContent;
		
		public float LoopOffset;

		/// <summary>
		/// Number of slots the looped content has been rotated by.
		/// </summary>
		private int _loopPosition;

		public bool ScaleElementsFromCenter;

		public bool ScaleElementsInverse;

		public float ScrollScaleOffset;

		public float ScaleElementsAmount = 0.25f;

		public float MinElementScale = 0.5f;
		
		protected Vector2 _boundsMin = Vector2.zero;
		
		protected Vector2 _boundsMax = Vector2.zero;


		private float _scrollBound;

		protected float _scrollVelocity;

		protected float _scrollPos;

		/// <summary>
		/// Pointer movement along the scroll axis summed since StartDrag; decides when a press
		/// turns into a drag or flick.
		/// </summary>
		protected float _measuredDelta;

		/// <summary>
		/// Snap state: 0 idle, 1 released after a drag, 2 seeking _snapNearest, 3 pulled back from
		/// out of bounds with OnSnap still to report.
		/// </summary>
		private byte _snapping;

		private float _snapNearest;

		/// <summary>
		/// Set once a press turns into a drag; Release then keeps the release away from the
		/// contained controls.
		/// </summary>
		private bool _moved;
		
		private float _startDragPos;


		[SerializeField]
		protected List<Control> _containedControls = new List<Control>();


		#region Properties
		/// <summary>
		/// Get/Set if the list is horizontal or vertical
		/// </summary>
		public bool Horizontal { get { return _horizontal; } set { _horizontal = value; UpdatePosition(); } }

		/// <summary>
		/// True whenever a pointer is assigned, including a press that has not yet moved past
		/// MinimumDragThreshold.
		/// </summary>
		public bool IsDragging { get { return _assignedInput.IsAssigned; } }
		
		public float Spacing { get { return _horizontal ? _elementSize.x : _elementSize.y; } }
		public float Offset { get { return _horizontal ? _offset.x : _offset.y; } }
		
		/// <summary>
		/// Overshoot is only partly shown: with the default 0.5 and _scrollPos 2 past the 0 edge,
		/// the content sits at 1.
		/// </summary>
		private float ScrollPosition { get { return _scrollPos - (GetOutOfBounds() * ScrollScaleWhenOutOfBounds); } }
		
		public float ScrollVelocity { get { return _scrollVelocity; } }

		/// <summary>
		/// Gets the real position of the content, used to reposition elements.
		/// </summary>
		public float RealPosition { get { return ScrollPosition + GetPos(_min) + Offset; } }
		
		/// <summary>
		/// Get absolute velocity
		/// </summary>
		private float AbsVelocity { get { return Mathr.Max(Mathr.Abs(_scrollVelocity), MinimumDragThreshold); } }
		
		/// <summary>
		/// Gets a value indicating whether this instance is out of bounds.
		/// </summary>
		/// <value><c>true</c> if this instance is out of bounds; otherwise, <c>false</c>.</value>
		public bool IsOutOfBounds { get { return Mathr.Abs(GetOutOfBounds()) > 0f; } }
		
		/// <summary>
		/// Gets the Scroll bound including an extension.
		/// </summary>
		public float ScrollBound { get { return _scrollBound + ScrollBoundExtend; } }
		
		private float ScrollDelta { get { return _horizontal ? _assignedInput.Delta.x : _assignedInput.Delta.y; } }
		
		/// <summary>
		/// Magnitude of the covered fraction: RealPosition -2 against ScrollBound -4 gives 0.5.
		/// </summary>
		private float ScrollPercent { get { return Mathr.Abs(RealPosition / ScrollBound); } }

		public Vector2 ScrollBound2 { get { return GetPos2(ScrollBound); } }
		public Vector2 AbsolutePosition2 { get { return GetPos2(RealPosition); } }
		public Vector2 ScrollPosition2 { get { return GetPos2(ScrollPosition); } }
		public Vector2 OutOfBounds2 { get { return GetPos2(GetOutOfBounds()); } }
		
		/// <summary>
		/// Signed overshoot past the scroll range, 0 inside it. Normally the range runs from
		/// ScrollBound (zero or negative) up to 0: with ScrollBound -3, _scrollPos 2 gives 2, -1
		/// gives 0 and -4 gives -1.
		/// </summary>
		public float GetOutOfBounds()
		{
			// Inverted lists use 0 to -ScrollBound: with ScrollBound -3, _scrollPos -1 gives -1
			// and 4 gives 1.
			if(_invertDirection)
			{
				if(_scrollPos < 0f) return _scrollPos;
				if(_scrollPos < -ScrollBound) return 0f;
				
				return Mathr.Abs(_scrollPos + ScrollBound);
			}
			
			if(_scrollPos > 0f) return _scrollPos;
			if(_scrollPos > ScrollBound) return 0f;
			
			return -Mathr.Abs(ScrollBound - _scrollPos);
		}
		

		/// <summary>
		/// Maps a point through the parent's TransformPoint; without a parent it is returned
		/// unchanged.
		/// </summary>
		internal Vector2 TransformLocal(Vector2 p)
		{
			if(transform.parent != null)
				return transform.parent.TransformPoint(p);
			else
				return p;
		}
		
		public Vector2 GetPos2(float pos)
		{
			return new Vector2(_horizontal ? pos : 0f, _horizontal ? 0f : pos);
		}

		public float GetPos(Vector2 pos)
		{
			return _horizontal ? pos.x : pos.y;
		}
		
		public float GetInverted(float v)
		{
			return _invertDirection ? -v : v;
		}
		
		/// <summary>
		/// The size of the bounds.
		/// </summary>
		public float BoundSize { get { return GetPos(_boundsMax - _boundsMin); } }
		public override Vector2 BoundsMin { get { return _boundsMin; } }
		public override Vector2 BoundsMax { get { return _boundsMax; } }
		
		/// <summary>
		/// Index of the element nearest to the middle of the list
		/// </summary>
		public int SnappedIndex
		{
			get
			{
				// An empty list gives -1 and a single element gives 0.
				if(_containedControls.Count == 0) return -1;
				if(_containedControls.Count == 1) return 0;
				
				if(LoopContent)
				{
					// Looped lists return the first element whose local axis position lies within
					// half a spacing of 0, else the last index.
					float hspace = Spacing * 0.5f;
					for(int i=0; i<_containedControls.Count; i++)
					{
						Control c = _containedControls[i];
						float pos = GetPos(c.Position2);
						if(Mathr.Abs(pos) <= hspace)
							return i;
					}
					
					return _containedControls.Count - 1;
				}
				else
				{
					int maxIndex = _containedControls.Count - 1;
					// Non-looped lists map the scroll fraction to an index plus the loop rotation:
					// 5 elements at 50% give round(0.5 * 4) = 2.
					int pos = Mathr.RoundInt(Mathr.Clamp01(ScrollPercent) * maxIndex) + _loopPosition;
					Mathr.CircularWrap(ref pos, 0, maxIndex);
					return pos;
				}
			}
		}
		
		/// <summary>
		/// The element nearest to the middle of the list.
		/// </summary>
		public Control SnappedElement
		{
			get
			{
				if(_containedControls.Count <= 0) return null;
				if(_containedControls.Count == 1) return _containedControls[0];

				int i = SnappedIndex;
				return _containedControls[i];
			}
		}
		#endregion


		protected virtual void Start()
		{
			// OnAdd parents each serialized control here and forwards its input to this list
			// before the controls are placed.
			UpdateBounds();
			
			foreach (Control c in _containedControls)
			{
				OnAdd(c);
			}
			
			if(LoopContent) LoopWrapAll();
			RepositionControls();
		}

		protected virtual void Update()
		{
			// A zero or negative frame time skips the frame, so scrolling stops while time is
			// stopped.
			float dt = RTime.SmoothDelta;
			if(dt <= 0f) return;

			Mathr.SeekLinear(ref _scrollVelocity, 0f, ScrollDamping * dt);

			if(_assignedInput.IsAssigned)
			{
				// Rescaling is repeated each frame because elements move relative to the center.
				Drag();
				if(LoopContent) LoopWrapAll();
				if(ScaleElementsFromCenter) RepositionControls();
			}
			else
			{
				float outOfBounds = GetOutOfBounds();
				float absOut = Mathr.Abs(outOfBounds);
				// The overshoot, kept at least MinimumDragThreshold in size, sets a target
				// velocity pointing back into range. Without that floor the pull would fade near
				// the edge. State 3 lets the snap branch fire OnSnap once the list is back in
				// range.
				if(!LoopContent && absOut > 0f)
				{
					float outOfBoundsThres = outOfBounds >  0f ? 
						Mathr.Max(outOfBounds, MinimumDragThreshold) : 
						Mathr.Min(outOfBounds, -MinimumDragThreshold);
					float outOfBoundsTarget = -outOfBoundsThres * ScrollBack * dt;
					Mathr.SeekLinear(ref _scrollVelocity, outOfBoundsTarget, ScrollBackAcceleration * AbsVelocity * dt);
					_snapping = (byte)3;
				}
				else if(Snap)
				{
					// Once the released list slows to SnapThreshold, it targets Snap(Spacing) of
					// the position. Above SnapLowThreshold it targets the next element instead:
					// Spacing 1, a snapped -2 and velocity -0.08 give -3.
					if(_snapping == 1)
					{
						float sv = Mathr.Abs(_scrollVelocity);
						if(sv <= SnapThreshold)
						{
							_snapping = (byte)2;
							_snapNearest = _scrollPos.Snap(Spacing);
							
							if(sv > SnapLowThreshold)
							{
								_snapNearest += Spacing * Mathr.Sign(_scrollVelocity);
							}
						}
					}
					
					if(_snapping == 2)
					{
						// The target velocity shrinks with the remaining distance, so the approach
						// slows near the target.
						float snapTarget = (_snapNearest - _scrollPos) * ScrollBack * dt;
						Mathr.SeekLinear(ref _scrollVelocity, snapTarget, SnapAcceleration * AbsVelocity * dt);
						
						// Within SnapThreshold the position is set exactly and the receiver is
						// told before velocity is zeroed.
						if(Mathr.Approximately(_scrollPos, _snapNearest, SnapThreshold))
						{
							_scrollPos = _snapNearest;
							UpdatePosition();
							_snapping = 0;
							
							if(_reciever != null)
							{
								_reciever.OnSnap(this);
							}
							
							_scrollVelocity = 0f;
						}
					}
					else if(_snapping == 3)
					{
						// Follows an out-of-bounds return; it only reports the snap.
						_snapping = 0;
						
						if(_reciever != null)
						{
							_reciever.OnSnap(this);
						}
					}
				}

				// Velocity is a per-frame displacement added to _scrollPos without scaling by dt.
				if(!Mathr.IsZero(_scrollVelocity))
				{
					_scrollPos += _scrollVelocity;
					if(LoopContent) LoopWrapAll();
					UpdatePosition();
					if(ScaleElementsFromCenter) RepositionControls();
				}
			}
		}
		
		public virtual void Drag()
		{
			if(!_assignedInput.IsActive)
			{
				Release(_assignedInput);
				return;
			}
			
			// Refreshes the world position so Delta holds only this frame's movement.
			_assignedInput.Update();
			
			float scrollDelta = ScrollDelta;
			_measuredDelta += scrollDelta;
			
			// Flick mode: past the threshold, the target is one Spacing from the start slot in the
			// drag direction, and velocity gets a 5% kick. The pointer is then marked Activated
			// and detached, so the next Update runs the release path with state 2 already set.
			if(SimpleFlick && Snap)
			{
				if(Mathr.Abs(_measuredDelta) > MinimumDragThreshold)
				{
					_snapping = (byte)2;
					float signedDrag = _measuredDelta > 0f ? _startDragPos + Spacing : _startDragPos - Spacing;
					_snapNearest = signedDrag;
					
					_scrollVelocity += (_snapNearest - _startDragPos) * 0.05f;
				
					_assignedInput.Pointer.AssignedObject = null;
					_assignedInput.Pointer.State = (byte)ActionState.Activated;
					_assignedInput.Pointer = null;
					_assignedInput.Reset();
				}
			}
			else
			{
				// Movement below the threshold does not scroll, so a tap can still reach the
				// contained controls.
				if(!_assignedInput.IsDragging)
				{
					if(Mathr.Abs(_measuredDelta) > MinimumDragThreshold)
					{
						_assignedInput.SetState((byte)ActionState.Dragging);
						_moved = true;
					}
					else
					{
						return;
					}
				}
				
				float absDrag = Mathr.Abs(scrollDelta);
				// A faster pointer sets velocity outright; slower movement blends toward the delta
				// using ScrollInertia and frame time, keeping momentum for release.
				if(absDrag > Mathr.Abs(_scrollVelocity))
				{
					_scrollVelocity = scrollDelta;
				}
				else
				{
					_scrollVelocity = Mathr.Lerp(ScrollInertia * RTime.SmoothDelta, _scrollVelocity, scrollDelta);
				}
				
				if(LoopContent)
				{
					_scrollPos += scrollDelta;
				}
				else
				{
					// Outside the range only part of the movement applies, giving rubber-band
					// resistance.
					_scrollPos += IsOutOfBounds ? scrollDelta * ScrollScaleWhenOutOfBounds : scrollDelta;
				}
				
				UpdatePosition();
				_snapping = (byte)1;
			}
		}

		public override void UpdateBounds()
		{
			_boundsMin = TransformLocal(_min);
			_boundsMax = TransformLocal(_max);
			UpdateScrollBound();
		}
		
		public virtual void UpdateScrollBound()
		{
			// Negated excess of content (element count plus one, times Spacing) over the visible
			// size: Spacing 1, 5 elements and BoundSize 4 give -2; content that fits gives 0.
			_scrollBound = -Mathr.Max(Mathr.Abs(Spacing * (_containedControls.Count + 1)) - Mathr.Abs(BoundSize), 0f);
		}
		
		private void UpdatePosition()
		{
			Vector3 pos = transform.localPosition;
			float realPos = RealPosition;
		
			if(_horizontal)
			{
				pos.x = realPos;
			}
			else
			{
				pos.y = realPos;
			}
			
			if(UnityEngine.Application.isEditor)
			{
			Drawing.DebugDrawCircle2(OutOfBounds2, BoundSize * 0.03f, Color.magenta, 0f, 12);
			Drawing.DebugDrawCircle2(ScrollBound2, BoundSize * 0.025f, Color.blue, 0f, 12);
			Drawing.DebugDrawCircle2(pos, BoundSize * 0.02f, Color.cyan, 0f, 12);
			}
		
			transform.localPosition = pos;
		}
		
		public override void Release(Rapid.Input.InputPointer pointer)
		{
			// The argument is ignored; the assigned world pointer is released.
			Release(_assignedInput);
		}

		public override void Release(WorldPointer pointer)
		{
			// A press that never became a drag counts as a tap: the pointer is set to Pressed and
			// the release goes to each contained control.
			if(!_moved)
			{
				pointer.SetState((byte)ActionState.Pressed);
				foreach(Rapid.Unity.Gui.Control con in _containedControls)
				{
					con.Release(pointer);
				}
			}
			
			_moved = false;
			base.Release(pointer);
			_assignedInput.Reset();
		}

		public override void OnInput()
		{
			_moved = false;
			// Clears the delta so the first Drag excludes movement from before the press.
			_assignedInput.ResetDelta();
			StartDrag();
			base.OnInput();
		}
		
		public virtual void StartDrag()
		{
			_startDragPos = _scrollPos.Snap(Spacing);
			_scrollVelocity = 0f;
			_measuredDelta = 0f;
			_assignedInput.SetState((byte)ActionState.Pressed);
		}
		
		public virtual void ReleaseDrag()
		{
			Release(_assignedInput);
		}

		public virtual void Clear()
		{
			// Controls only leave the list; their transforms and parents are untouched.
			_containedControls.Clear();
			_scrollBound = 0f;
		}
		
		public virtual void Add(Control control)
		{
			_containedControls.Add(control);
			int c = _containedControls.Count;
			SetPosition (control.transform, c - 1);
			UpdateScrollBound ();
		}
		
		protected virtual void OnAdd(Control control)
		{
			control.InputForwarder = this;
			control.transform.parent = transform;
		}

		public virtual void Remove(Control control)
		{
			// Removes the first match and re-places every remaining element at its index. After
			// RemoveAt, i steps back so the element that slid into the gap comes next: removing B
			// from A, B, C places A at 0 and C at 1.
			bool isRemoved = false;
			Control nextControl = null;
			
			for(int i=0; i<_containedControls.Count; i++)
			{
				nextControl = _containedControls[i];
				if(!isRemoved && control == nextControl)
				{
					_containedControls.RemoveAt(i);
					i--;
					
					isRemoved = true;
					if(i < 0 || i >= _containedControls.Count)
						continue;
					
					nextControl = _containedControls[i];
				}

				SetPosition(nextControl.transform, i);
			}
			
			UpdateScrollBound();
		}

		private void SetPosition(Transform t, int index)
		{
			Vector3 pos = t.localPosition;
			// Looped slots rotate by _loopPosition modulo the count: 4 elements, _loopPosition 3
			// and index 2 give slot 1.
			int realIndex = LoopContent ? WrapLooped(index + _loopPosition) : index;
			
			if(_horizontal)
			{
				pos.x = _elementSize.x * realIndex;
			}
			else
			{
				pos.y = _elementSize.y * realIndex;
			}
			
			t.localPosition = pos;
		}
		
		private int WrapLooped(int index)
		{
			return index % _containedControls.Count;
		}
		
		public void LoopWrapAll()
		{
			// Whole spacings drifted: Spacing 1 and a sum of 1.6 give 2 steps.
			float outOfBounds = _scrollPos + Offset + LoopOffset;
			int steps = Mathr.RoundInt(outOfBounds / Spacing);
			if(steps == 0)
				return;
			
			_loopPosition += steps;
			
			int itemCount = _containedControls.Count;
			Mathr.CircularWrap(ref _loopPosition, 0, itemCount);
			
			// The content moves back by the same distance the slots rotated, so nothing visibly
			// jumps. 1.6 becomes -0.4, and a running snap keeps its element.
			float newPos = steps * Spacing;
			_scrollPos -= newPos;
			_snapNearest -= newPos;
			
			UpdatePosition();
			RepositionControls();
		}

		public float GetDistanceCenter(float worldPosition)
		{
			return Mathr.Abs(worldPosition - GetOutOfBounds());
		}
		
		public void RepositionControls()
		{
			// Reciprocal of half the bounds extent, normalizing distances from the center.
			float bSize = 1f / GetPos((BoundsMax - BoundsMin) * 0.5f);
			float outOfBounds = GetOutOfBounds() + ScrollScaleOffset;
			
			for(int i=0; i< _containedControls.Count; i++)
			{
				Transform el = _containedControls[i].transform;
				// Placement first, so scaling reads the updated world position.
				SetPosition (el, i);
				if(ScaleElementsFromCenter)
				{
					float distCenter = GetPos(el.position);
					// Half-extent 2, element at 2 and reference 0 give 0.5 * 2 * 0.25 = 0.25 with
					// the default amount.
					float dist = bSize * Mathr.Abs(outOfBounds - distCenter);
					
					dist = Mathr.Clamp01(dist * ScaleElementsAmount);
					
					float uscale = ScaleElementsInverse ? Mathr.Lerp(dist, MinElementScale, 1f) : Mathr.Lerp(dist, 1f, MinElementScale);
					el.localScale = new Vector3(uscale, uscale, 1f);
				}
			}
		}

		protected override void OnDrawGizmosSelected()
		{
			base.OnDrawGizmosSelected();
			// Recomputes bounds so the gizmo follows editor changes.
			UpdateBounds();
			
			Drawing.DebugDrawCircle2(ScrollBound2, BoundSize * 0.04f, Color.red, 0f, 12);
		}
	}
}
