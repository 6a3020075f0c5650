/*
 * Keeps static registries of GUI controls and decides which one gets a pointer press. Awake adds
 * each control to AllControls, and OnEnable and OnDisable add or remove it from AllActiveControls
 * through a cached list node. AssignPointer pushes the active, enabled controls on the hit layers
 * into a heap ordered by z and pops them in turn. The first one whose CanRecieveInput accepts its
 * pointer takes the input, and every later one gets OnReservedInput. The taker may pass the input
 * along InputForwarder; the final receiver holds the pointer until Release with the same pointer
 * clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rapid;
using Rapid.Collections;
using RInput = Rapid.Input;

namespace Rapid.Unity.Gui
{
  [AddComponentMenu("Rapid/Gui/Control")]
  public class Control : GuiBehaviour, IInteractiveObject, IObject2D, IComparable<Control>
  {
    public static List<Control> AllControls;
    public static LinkedList<Control> AllActiveControls;
    public static BinaryHeap<Control> SortedControls;

    /// <summary>
    /// Makes sure all static components are initialized
    /// </summary>
    public static void SafeInit()
    {
      if (AllControls == null) AllControls = new List<Control>(256);
      if (AllActiveControls == null) AllActiveControls = new LinkedList<Control>();
      if (SortedControls == null) SortedControls = new BinaryHeap<Control>(64);
    }

    public static ISelectable LastSelectedControl = null;
    public static Control LastHitControl = null;
    public static WorldPointer CreateWorldPointer(RInput.InputPointer pointer)
    {
      return new WorldPointer(pointer, Camera.main);
    }

    /// <summary>
    /// Returns the first pointer whose camera's culling mask includes the given layer, else the
    /// first pointer, so the list must not be empty.
    /// </summary>
    public static WorldPointer GetPointer(IList<WorldPointer> pointers, int layer)
    {
      for (int i = 0; i < pointers.Count; i++)
      {
        int cmask = pointers[i].Camera.cullingMask;
        if (Mask.GetFlagAt(cmask, layer))
          return pointers[i];
      }
      return pointers[0];
    }

    /// <summary>
    /// -1 sets every bit of the mask.
    /// </summary>
    public static int HitMask = -1;

    protected LinkedListNode<Control> _activeListNode;
    protected WorldPointer _assignedInput = new WorldPointer();
    /// <summary>
    /// Returns true when some control accepted the input; LastHitControl then holds it, or null
    /// when none did.
    /// </summary>
    public static bool AssignPointer(IList<WorldPointer> pointers, bool debug)
    {
      SafeInit();
      if (LastSelectedControl != null) LastSelectedControl.Deselect();
      LastSelectedControl = null;
      SortedControls.Clear();

      LinkedListNode<Control> n = AllActiveControls.First;
      Control c = null;
      while (n != null)
      {
        c = n.Value;
        // The next node is read before any continue, so skipping a control cannot stall the walk.
        n = n.Next;

        // Skip inactive or disabled controls
        if (!c.Active || !c.enabled)
        {
          if (debug) Debug.LogWarning("Control " + c.name + " is in active list but is not active/enabled!");
          continue;
        }

        // Controls outside HitMask never enter the heap and get neither the input nor
        // OnReservedInput.
        if (!c.IsInMask(HitMask)) continue;

        SortedControls.Push(c);
      }

      Control hit = null;
      while (SortedControls.Count > 0)
      {
        c = SortedControls.Pop();
        // Each control is tested with the pointer whose camera renders that control's layer.
        WorldPointer input = GetPointer(pointers, c.Layer);

        // Once a control has taken the input, each remaining one only gets OnReservedInput and its
        // bounds are not refreshed.
        if (hit != null)
        {
          c.OnReservedInput(input);
          continue;
        }

        // Bounds are refreshed just before the test so CanRecieveInput uses what the subclass's
        // UpdateBounds computes.
        c.UpdateBounds();
        if (!c.CanRecieveInput(input))
          continue;

        // A null sender marks this control as the one hit directly.
        c.RecieveInput(input, null);

        if (debug) c.DebugDrawBounds(Color.red, 0.5f);
        hit = c;
      }
      LastHitControl = hit;
      return hit != null;
    }

    [SerializeField]
    protected Control _inputForwarder;

    [SerializeField]
    protected GameObject Reciever;
    public GameObject ReciverObject
    {
      get { return Reciever; }
      set
      {
        Reciever = value;
        // Setting either the GameObject or the interface keeps the other in step.
        _reciever = Reciever != null ? Reciever.GetInheritedType<IGuiEventReciever>() : null;
      }
    }
    protected IGuiEventReciever _reciever;
    public IGuiEventReciever EventReciver
    {
      get { return _reciever; }
      set
      {
        _reciever = value;
        Reciever = _reciever != null ? _reciever.gameObject : null;
      }
    }

    public Control InputForwarder
    {
      get { return _inputForwarder; }
      // Forwarding to itself would make RecieveInput recurse without end, so that value is stored
      // as null.
      set { _inputForwarder = value == this ? null : value; }
    }


    [SerializeField]
    protected Vector2 _boundsExtend = Vector2.zero;
    public Vector2 BoundsExtend
    {
      get { return _boundsExtend; }
      set { _boundsExtend = value; }
    }

    public virtual Vector2 Size2
    {
      get { return Bounds3.extents * 2f; }
      set { }
    }

    public float Width
    {
      get { return Bounds3.extents.x * 2f; }
    }

    public float Height
    {
      get { return Bounds3.extents.y * 2f; }
    }

    public virtual Vector2 BoundsMin
    {
      // Bounds are widened on each side by _boundsExtend; for example, x bounds 0 to 1 with an
      // extend of (0.2, 0) become -0.2 to 1.2.
      get { return (Vector2)(Bounds3.min) - _boundsExtend; }
    }

    public virtual Vector2 BoundsMax
    {
      get { return (Vector2)(Bounds3.max) + _boundsExtend; }
    }

    public virtual bool Touches(Vector2 point)
    {
      return VMath.PointInsideRect2(point, BoundsMin, BoundsMax);
    }
    public virtual bool Touches(Vector2 min, Vector2 max)
    {
      return VMath.RectIntersectsRect2(min, max, BoundsMin, BoundsMax);
    }

    public virtual bool Overlaps(Control other)
    {
      return Touches(other.BoundsMin, other.BoundsMax);
    }

    public virtual void UpdateBounds() { }

    public virtual void Flip()
    { }

    public int CompareTo(Control other)
    {
      // Orders controls by world z only, which sets the pop order in AssignPointer; controls with
      // equal z compare as 0 and keep whatever order the heap gives.
      return Position3.z.CompareTo(other.Position3.z);
    }

    public virtual bool CanRecieveInput(WorldPointer d)
    {
      return Touches(d.WorldPosition);
    }

    /// <summary>
    /// Loads input data
    /// </summary>
    public virtual void RecieveInput(WorldPointer d, Control sentFrom)
    {
      // Suppose A is hit directly and forwards to B: B.RecieveInput gets sender A. If B forwards
      // to C, C also gets A, because a non-null sender is passed on unchanged. Only the last
      // control in the chain stores the pointer and runs OnInput, but each link records _sender.
      _sender = sentFrom;
      if (_inputForwarder != null)
      {
        _inputForwarder.RecieveInput(d, sentFrom == null ? this : sentFrom);
        return;
      }

      _assignedInput = d;
      d.Pointer.AssignedObject = this;

      OnInput();
    }

    /// <summary>
    /// Control that forwarded the input to this one, null if the input was received directly.
    /// </summary>
    protected Control _sender;

    public virtual void Release(RInput.InputPointer pointer)
    {
      // Only the pointer this control holds can release it; any other pointer is ignored.
      if (pointer == _assignedInput.Pointer)
      {
        Release(CreateWorldPointer(pointer));
      }
    }

    public virtual void Release(WorldPointer pointer)
    {
      if (pointer.Pointer == _assignedInput.Pointer)
      {
        _assignedInput.Release();
        _sender = null;
      }
    }

    public virtual void OnInput()
    { }

    public virtual void OnReservedInput(WorldPointer d)
    { }


    protected virtual void OnEnable()
    {
      SafeInit();
      UpdateBounds();

      // Attempt to add 
      if (_activeListNode == null)
      {
        _activeListNode = new LinkedListNode<Control>(this);
      }
      if (_activeListNode.List == null)
      {
        AllActiveControls.AddLast(_activeListNode);
      }
    }

    protected virtual void OnDisable()
    {
      // Attempt to remove this control from active list
      if (_activeListNode != null && _activeListNode.List != null)
      {
        // The node is removed only when it belongs to the current static list.
        if (_activeListNode.List == AllActiveControls)
          AllActiveControls.Remove(_activeListNode);
      }

      // if object disabled during touch event, release it
      if (_assignedInput.IsAssigned)
        _assignedInput.Pointer.State = RInput.ActionState.Idle;
      _assignedInput.Release();
    }

    protected override void Awake()
    {
      SafeInit();
      base.Awake();

      AllControls.Add(this);
      _reciever = Reciever != null ? Reciever.GetInheritedType<IGuiEventReciever>() : null;
    }

    /// <summary>
    /// Every control runs this on quit, so the shared statics are cleared once per control;
    /// clearing an already empty list changes nothing.
    /// </summary>
    protected virtual void OnApplicationQuit()
    {
      _activeListNode = null;
      if (AllControls != null) AllControls.Clear();
      if (AllActiveControls != null)
        AllActiveControls.Clear();
      SortedControls.Clear();
      LastHitControl = null;
      LastSelectedControl = null;
    }

    protected virtual void OnDrawGizmosSelected()
    {
      if (!enabled) return;
      DebugDrawBounds(Color.yellow);
    }
    public void DebugDrawBounds(Color c)
    {
      Drawing.DebugDrawBox2(BoundsMin, BoundsMax, c, Position3.z);
    }

    public void DebugDrawBounds(Color c, float duration)
    {
      Drawing.DebugDrawBox2(BoundsMin, BoundsMax, c, Position3.z, duration);
    }
  }
}
