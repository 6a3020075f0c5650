using UnityEngine;
using Rapid.Unity;

namespace Rapid.Sprites {
  /// <summary>
  /// Provides some basic data for the Pixel engine.
  /// </summary>
  public abstract class SpriteBase : ComponentExtended, ISpriteQuad {

#region Static

    /// <summary>
    /// Default flags.
    /// </summary>
    public const SpriteFlags DefaultFlags = SpriteFlags.Default;

    /// <summary>
    /// Convenience flag.
    /// </summary>
    public const SpriteFlags AnchorFlags = SpriteFlags.AnchorImageCenter | SpriteFlags.AnchorTop |
                                           SpriteFlags.AnchorLeft | SpriteFlags.AnchorCenter | 
                                           SpriteFlags.AnchorRight | SpriteFlags.AnchorBottom;

    /// <summary>
    /// Clockwise triangle indicies.
    /// </summary>
    public static readonly int[] ClockwiseQuadTris = new int[] { 0, 3, 1, 
                                                                 3, 2, 1 };
    /// <summary>
    /// Counter Clockwise triangle indicies.
    /// </summary>
    public static readonly int[] CounterClockwiseQuadTris = new int[]{ 3, 0, 2,
                                                                       0, 1, 2 };
    /// <summary>
    /// Simple up, zero, right, one.
    /// </summary>
    public static readonly Vector2[] FullUVs = new Vector2[] { Vector2.up, Vector2.zero, Vector2.right, Vector2.one };

    public static Vector3[] QuadNormals() {
      return new Vector3[] { -Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward };
    }

    /// <summary>
    /// The tris array needs six slots starting at start, and the vertex array needs four vertices
    /// starting at vertexStart.
    /// </summary>
    public static void GenerateQuadTriangles(bool clockWise, int[] tris, int start, int vertexStart) {
      int[] local = clockWise ? ClockwiseQuadTris : CounterClockwiseQuadTris;
      tris[start + 0] = vertexStart + local[0];
      tris[start + 1] = vertexStart + local[1];
      tris[start + 2] = vertexStart + local[2];
      tris[start + 3] = vertexStart + local[3];
      tris[start + 4] = vertexStart + local[4];
      tris[start + 5] = vertexStart + local[5];
    }

    /// <summary>
    /// Obtains an anchor location.
    /// </summary>
    public static void GetAnchorOffset(SpriteFlags flags, Vector2 size, out Vector2 min, out Vector2 max)
    {
      min = max = Vector2.zero;
      // An image-center anchor returns zero-sized min and max, and the side anchors are ignored
      // entirely.
      if ((flags & SpriteFlags.AnchorImageCenter) == SpriteFlags.AnchorImageCenter) { return; }
      
      bool left = ((flags & SpriteFlags.AnchorLeft) == SpriteFlags.AnchorLeft);
      bool right = ((flags & SpriteFlags.AnchorRight) == SpriteFlags.AnchorRight);
      bool top = ((flags & SpriteFlags.AnchorTop) == SpriteFlags.AnchorTop);
      bool bottom = ((flags & SpriteFlags.AnchorBottom) == SpriteFlags.AnchorBottom);
      
      // Left takes precedence over Right, and Top over Bottom, when both bits of a pair are set.
      // With neither set, the span is centered. For a width of 10, Left gives 0..10, Right gives
      // -10..0, and centered gives -5..5.
      min.x = left ? 0f : right ? -size.x : size.x * -0.5f;
      // Top anchoring places the quad below the pivot, from -height up to 0, and Bottom places it
      // above, from 0 to height.
      min.y = top ? -size.y : bottom ? 0f : size.y * -0.5f;
      max.x = left ? size.x : right ? 0f : size.x * 0.5f;
      max.y = top ? 0f : bottom ? size.y : size.y * 0.5f;
    }

    public static void GetAnchorOffset(SpriteFlags flags, Vector2 size, Rect scissor, out Vector2 min, out Vector2 max) {
      min = max = Vector2.zero;
      if ((flags & SpriteFlags.AnchorImageCenter) == SpriteFlags.AnchorImageCenter) { return; }
      
      bool left = ((flags & SpriteFlags.AnchorLeft) == SpriteFlags.AnchorLeft);
      bool right = ((flags & SpriteFlags.AnchorRight) == SpriteFlags.AnchorRight);
      bool top = ((flags & SpriteFlags.AnchorTop) == SpriteFlags.AnchorTop);
      bool bottom = ((flags & SpriteFlags.AnchorBottom) == SpriteFlags.AnchorBottom);
      
      min.x = left ? 0f : right ? -size.x : size.x * -0.5f;
      min.y = top ? -size.y : bottom ? 0f : size.y * -0.5f;
      max.x = left ? size.x : right ? 0f : size.x * 0.5f;
      max.y = top ? 0f : bottom ? size.y : size.y * 0.5f;

      VMath.Scissor(ref min, ref max, scissor);
    }

    /// <summary>
    /// Calculates the vertex positions in the aggregate array.
    /// </summary>
    public static void CalculateVertices(Vector3[] verts, int start, 
                                         SpriteFrameReference frame, SpriteFlags flags, 
                                         Vector3 offset, Vector2 size) {
      
      Vector2 min, max;

      frame.Sheet.Frames.CalculateEdges(frame.Index, size, out min, out max);
      AssignVertices(verts, offset, ref min, ref max, start);
    }

    public static void AssignVertices(Vector3[] verts, Vector3 offset, ref Vector2 min, ref Vector2 max, int index) {
      float l = offset.x + min.x, r = offset.x + max.x,
            b = offset.y + min.y, t = offset.y + max.y;

      // Vertices follow the order top-left, bottom-left, bottom-right, top-right. The winding
      // index tables and FullUVs depend on this order.
      verts[index]     = new Vector3(l, t, offset.z);      
      verts[index + 1] = new Vector3(l, b, offset.z);      
      verts[index + 2] = new Vector3(r, b, offset.z);      
      verts[index + 3] = new Vector3(r, t, offset.z);      
    }

    public static void AssignVertices(Vector3[] verts, Vector3 offset, ref Vector2 min, ref Vector2 max, float zTilt) {
      float l = offset.x + min.x, b = offset.y + min.y,
            r = offset.x + max.x, t = offset.y + max.y;

      // The top edge is tilted by t and the bottom edge by b, so the left and right vertices share
      // a z value per row rather than per column. This overload always writes to indices 0 to 3.
      float zLeft = (t * zTilt) + offset.z;
      float zRight = (b * zTilt) + offset.z;
      verts[0] = new Vector3(l, t, zLeft);      
      verts[1] = new Vector3(l, b, zRight);      
      verts[2] = new Vector3(r, b, zRight);      
      verts[3] = new Vector3(r, t, zLeft);
    }

#endregion

    /// <summary>
    /// The backing size, prior to any modification.
    /// </summary>
    protected Vector2 _size = Vector2.one;

    /// <summary>
    /// The offset to apply to the general vertices, allowing for wiggling.
    /// </summary>
    [HideInInspector][SerializeField]
    protected Vector3 _offset = Vector3.zero;

    /// <summary>
    /// All modulation, display, and simulation flags.
    /// </summary>
    [HideInInspector][SerializeField]
    protected SpriteFlags _flags = DefaultFlags;

    /// <summary>
    /// The layer this sprite is set to display to.
    /// <remarks> This will update the GameObject layer instantly.</remarks>
    /// </summary>
    public override int Layer {
      get { return gameObject.layer; }
      set {
        // Assigning the same layer returns early, so no quad rebuild happens.
        if (gameObject.layer == value) return;
        gameObject.layer = value;
        UpdateQuad();
      }
    }

    #region Presentation

     /// <summary>
     /// Fully bounding rectangle in world units.
     /// </summary>
     public override Bounds Bounds3 {
       // Renderer bounds are preferred, then collider bounds. Without either, a zero-size box at
       // the position is returned.
       get { return renderer != null ? renderer.bounds : collider != null ? collider.bounds : new Bounds(Position3, Vector3.zero); }
     }

     /// <summary>
     /// Attempts to retrieve a Renderer component. 
     /// </summary>
     public virtual Renderer renderer { get { return gameObject.GetComponent<Renderer>(); } }

     /// <summary>
     /// Sets the size of the sprite.
     /// </summary>
     public float Width {
       get { return Size2.x; }
       set { SetSize(value, Height); }
     }
     
     /// <summary>
     /// Sets the size of the sprite.
     /// </summary>
     public float Height {
       get { return Size2.y; }
       set { SetSize(Width, value); }
     }

     /// <summary>
     /// The size of the sprite.  Assigning it marks the size as fixed.
     /// </summary>
     public virtual Vector2 Size2 {
       get { return _size; }
       set {
         _size = value;
         // Any assignment, including one through Width, Height or SetSize, marks the size as
         // user-controlled.
         SetFlags(SpriteFlags.FixedSize, true);
         UpdateQuad();
       }
     }

     /// <summary>
     /// The rotation of the sprite.
     /// </summary>
     public float Rotation2 {
       get { return transform.rotation.eulerAngles.z; }
       set { transform.rotation = Radians2.EulerDegreesZ(value); }
     }

     /// <summary>
     /// The translation of the vertices on the X, Y (and unsupported Z) axes.
     /// </summary>
     public Vector3 Offset {
       get { return _offset; }
       set {
         _offset = value;
         UpdateQuad();
       }
     }
     
     /// <summary>
     /// The tint color.
     /// </summary>
     abstract public Color32 Tint { get; set; }
     
     /// <summary>
     /// The alpha of the sprite.
     /// </summary>
     abstract public byte Opacity { get; set; }
     
     /// <summary>
     /// The opacity percentage between one and zero.
     /// </summary>
     public float OpacityPercent {
       // The factor is 1/255, so 255 maps to 1.0 and 128 maps to about 0.502.
       get { return Opacity * 0.003921569f; }
       set { Opacity = Mathr.PercentToByte(value); }
     }

     /// <summary>
     /// Assigns the red, green, and blue of this objects tint without effecting the alpha.
     /// </summary>
     public void SetRgb(Color32 rgb) {
       // The current tint alpha is copied onto the incoming color so that the assignment changes
       // only red, green and blue.
       rgb.a = Tint.a;
       Tint = rgb;
     }

     /// <summary>
     /// The volume object describing the current frame.
     /// </summary>
     abstract public SpriteFrameReference Frame { get; set; }

     /// <summary>
     /// All flags.
     /// </summary>
     public SpriteFlags Flags {
       get { return _flags; }
       set {
         // The winding is captured before the flags are replaced so that the triangle order is
         // rebuilt only when the ClockwiseWinding bit actually changes.
         bool winding = ClockwiseWinding;
         _flags = value;
         UpdateQuad();
         if (winding != ClockwiseWinding)
           UpdateWinding();
       }
     }

     /// <summary>
     /// Anchor flags only.
     /// </summary>
     public SpriteFlags Anchors {
       get { return _flags & AnchorFlags; }
       set {
         // All anchor bits are cleared first so that the new value cannot combine with a stale
         // horizontal or vertical anchor. Any non-anchor bits in value are also switched on.
         SetFlags(AnchorFlags, false);
         SetFlags(value, true);
         UpdateQuad();
       }
     }

     /// <summary>
     /// Clockwise or Counter Clockwise vertex winding order.
     /// </summary>
     public bool ClockwiseWinding {
       get { return GetFlags(SpriteFlags.ClockwiseWinding); }
       set {
         bool prev = ClockwiseWinding;
         SetFlags(SpriteFlags.ClockwiseWinding, value);
         UpdateQuad();
         if (prev != value) UpdateWinding();
       }
     }

     /// <summary>
     /// Enables or Disables the scissors cutting effect across the four vertices of the sprite.
     /// </summary>
     public bool UseScissors {
       get { return GetFlags(SpriteFlags.UseScissors); }
       set { 
         SetFlags(SpriteFlags.UseScissors, value);
         UpdateQuad();
       }
     }

     /// <summary>
     /// Reads the current flag.  This flag is used to specify that the user maintains direct controll over the
     /// size of this sprite.
     /// </summary>
     public bool FixedSize {
       get { return GetFlags(SpriteFlags.FixedSize); }
       set {
         SetFlags(SpriteFlags.FixedSize, value);
       }
     }

     #region Flag Accessors

     /// <summary>
     /// Reads the corresponding bit.
     /// </summary>
     public bool GetFlags(SpriteFlags flags) {
       return (_flags & flags) == flags;
     }

     /// <summary>
     /// Sets corresponding bitmask on or off within <see cref="Flags"/>.
     /// </summary>
     public void SetFlags(SpriteFlags flags, bool on) {
       _flags = on ? _flags | flags : _flags & ~flags;
     }

     /// <summary>
     /// Toggles all the flags in the set.
     /// </summary>
     public void ToggleFlag(SpriteFlags flag) {
       _flags ^= flag;
     }

     /// <summary>
     /// Tests whether the flags in position are set the same way here as in the given flags.
     /// </summary>
     public bool CompareFlag(SpriteFlags flags, SpriteFlags position) {
       return GetFlags(position) == ((flags & position) == position);
     }

     /// <summary>
     /// Erases all anchor flags and assigns the destination flag.
     /// </summary>
     public void OverwriteAnchorFlag(SpriteFlags flag) {
       SetFlags(AnchorFlags, false);
       SetFlags(flag, true);
     }
    #endregion

  #endregion
    #region Messages

     protected override void Awake() {
       base.Awake();
       Setup();
     }

     /// <summary>
     /// Sets the size of the Sprite.
     /// </summary>
     public void SetSize(float width, float height) { Size2 = new Vector2(width, height); }


     /// <summary>
     /// Moves the actual pivot point while preserving the visual location of the object.
     /// </summary>
     public void CenterPivot(Vector2 offset) {
       // The old center is sampled before the anchor changes and the new center after it. The
       // difference shifts the transform so the sprite stays visually in place.
       Vector2 current = Bounds2.Center;
       Anchors = SpriteFlags.AnchorCenter;
       Vector2 diff = current - Bounds2.Center;
       transform.localPosition += new Vector3(diff.x + offset.x, diff.y + offset.y, 0f);
     }

     public Vector2 GetAnchoredPosition(RectangleAnchor2 anchor) {
       return Center2 + VMath.GetOffset(anchor, Size2 * 0.5f);
     }

     /// <summary>
     /// Inverts / figures maximal and anchoring position for a vector.
     /// </summary>
     public void AnchorRelative(ref Vector2 vector) {
       // The vector is moved by half the size toward the center for side anchors, and centered
       // axes are left unchanged.
       if (GetFlags(SpriteFlags.AnchorLeft)) vector.x += Size2.x * 0.5f;
       else if (GetFlags(SpriteFlags.AnchorRight)) vector.x -= Size2.x * 0.5f;
       if (GetFlags(SpriteFlags.AnchorTop)) vector.y -= Size2.y * 0.5f;
       else if (GetFlags(SpriteFlags.AnchorBottom)) vector.y += Size2.y * 0.5f;
     }

     /// <summary>
     /// Alters winding order and flag properly.
     /// </summary>
     public void FlipWinding() {
       SetFlags(SpriteFlags.ClockwiseWinding, !ClockwiseWinding);
       UpdateWinding();
     }

     /// <summary>
     /// Flips the offset.
     /// </summary>
     public void FlipOffset() {
       _offset.x = -_offset.x;
       UpdateQuad();
     }

     /// <summary>
     /// Flips local position.
     /// </summary>
     public void FlipLocalPosition() {
       Vector3 pos = transform.localPosition;
       pos.x = -pos.x;
       transform.localPosition = pos;
     }

     /// <summary>
     /// Flips Left and Right anchor, winding order, offset, and localPosition if there is a parent object.
     /// </summary>
     virtual public void Flip() {
       // The flag is set directly and UpdateWinding is then called explicitly, because SetFlags
       // alone does not rebuild the triangles.
       bool winding = !ClockwiseWinding;
       SetFlags(SpriteFlags.ClockwiseWinding, winding);
       UpdateWinding();

       FlipAnchorInternal();
       
       _offset.x = -_offset.x;
       // The local position is mirrored only under a parent. For a root object, mirroring would
       // move it across the world origin.
       if (transform.parent != null) 
         FlipLocalPosition();

       UpdateQuad();
     }

     /// <summary>
     /// Flips the Anchor.
     /// </summary>
     public void FlipAnchor() {
       FlipAnchorInternal();

       UpdateQuad();
     }

     /// <summary>
     /// Flips the Anchor.
     /// </summary>
     internal void FlipAnchorInternal() {
       // Only left and right are swapped. Top, bottom and center anchors are unchanged.
       if (GetFlags(SpriteFlags.AnchorLeft)) {
         SetFlags(SpriteFlags.AnchorLeft, false);
         SetFlags(SpriteFlags.AnchorRight, true);
       } else if (GetFlags(SpriteFlags.AnchorRight)) {
         SetFlags(SpriteFlags.AnchorRight, false);
         SetFlags(SpriteFlags.AnchorLeft, true);
       }
     }
     #region Serialization

      public override void OnCreated(ICloneable source) {
        base.OnCreated(source);
        Setup();
        if (source == null) return;
        ISprite sprite = source as ISprite;
        if (sprite != null) CloneProperties(sprite);
      }

      public override void Clone(ICloneable other) {
        ISprite sprite = other as ISprite;
        if (sprite != null) CloneProperties(sprite);
        // OnCloned is called on the object passed in, not on this one.
        other.OnCloned();
      }
      public override void OnCloned() {
      }

      public virtual void CloneProperties(ISprite other) {
        gameObject.layer = other.Layer;
        // Flags are read before the tint so that this sprite's AssignColors bit comes from the
        // source. Flags are then assigned again after the size.
        _flags = other.Flags;
        _offset = other.Offset;
        if (GetFlags(SpriteFlags.AssignColors))
          Tint = other.Tint;

        // The size is written to the field directly, which bypasses Size2 and therefore neither
        // sets FixedSize nor calls UpdateQuad.
        _size = other.Size2;
        _flags = other.Flags;
      }
      public override Xml.XmlNode ToXml() {
        return SaveBaseSettings();
      }

      public override void FromXml(Xml.XmlNode node) {
        ReadBaseSettings(node);
      }
      public override Xml.XmlNode SaveStateXml() {
        return ToXml();
      }

      public override void LoadStateXml(Xml.XmlNode node) {
        FromXml(node);
      }

      protected Xml.XmlNode SaveBaseSettings() {
        Xml.XmlNode node = new Xml.XmlNode("SpriteBase");
        node.CreateAttribute("Offset").SetVector3(_offset);
        // The size is saved only when FixedSize is set, so a size that is otherwise derived is
        // recalculated on load instead of being restored.
        if (GetFlags(SpriteFlags.FixedSize))
          node.CreateAttribute("Size").SetVector2(Size2);
        if (GetFlags(SpriteFlags.AssignColors)) {
          node.CreateAttribute("Tint").SetColorRGB(Tint);
          node.CreateAttribute("Opacity", Opacity);
        }
        node.CreateAttribute("Flags", _flags);
        return node;
      }

      protected void ReadBaseSettings(Xml.XmlNode node) {
        Xml.XmlAttribute attribute = node.TryGetAttribute("Flags");
        // A missing Flags attribute resets the flags to the defaults rather than keeping the
        // current ones.
        _flags = attribute != null ? Enum<SpriteFlags>.Parse(attribute.Value) : DefaultFlags;

        attribute = node.TryGetAttribute("Offset");
        if (attribute != null)
          _offset = attribute.GetVector3();

        // Setup runs after the flags and offset are restored but before the size and colors.
        // Assigning Size2 afterwards sets FixedSize again and rebuilds the quad.
        Setup();

        attribute = node.TryGetAttribute("Size");
        if (attribute != null)
          Size2 = attribute.GetVector2();

        attribute = node.TryGetAttribute("Tint");
        if (attribute != null)
          Tint = attribute.GetColor32();

        attribute = node.TryGetAttribute("Opacity");
        if (attribute != null)
          Opacity = attribute.ValueByte;
      }
      #endregion
  #endregion
    #region Abstract

     /// <summary>
     /// Needed more as a public maintenance function.
     /// </summary>
     abstract public void UpdateWinding();
     
     /// <summary>
     /// Should be called after all properties are set.
     /// </summary>
     abstract public void UpdateQuad();

     /// <summary>
     /// Automatically called on Awake()
     /// </summary>
     virtual public void Setup() { }

     /// <summary>
     /// Called to setup mesh, if required.
     /// </summary>
     abstract public bool TryInitialize();

     /// <summary>
     /// Called delayed.
     /// </summary>
     abstract public void EditorInitialize();

     /// <summary>
     /// Whether or not this sprite is renderable.
     /// </summary>
     abstract public bool IsVisible { get; }

     /// <summary>
     /// The adjustable switch to enable or disable the graphic side of this unit.
     /// </summary>
     abstract public bool RenderEnabled { get; set; }

     /// <summary>
     /// If any mesh component was generated, it will be returned here.
     /// </summary>
     abstract public Mesh Mesh { get; }

   #endregion
  }}
