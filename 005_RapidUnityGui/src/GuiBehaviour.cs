/*
 * Base for the GUI behaviours. It wraps the GameObject's layer, name, active flag, transform and
 * pose as properties, and routes component lookups through a ComponentCache added to the same
 * object. Awake fills the transform and cache references through CacheComponents, and the getters
 * fill them on first use if they are read earlier. Bounds come from the renderer, else the
 * collider, else a zero-size box at the position. The clone, spawn and XML members are empty
 * defaults for subclasses, except LoadReferences, which throws.
 */
using UnityEngine;
using Rapid;
using Rapid.Xml;

namespace Rapid.Unity.Gui
{
  public abstract class GuiBehaviour : MonoBehaviour, IBehaviour
  {
    public int Layer
    {
      get
      {
        return gameObject.layer;
      }
      set
      {
        gameObject.layer = value;
      }
    }

    [System.NonSerialized]
    protected UnityEngine.Transform _transform;

    /// <summary>
    /// Gets the transform. This is wrapper for unity components, which unity provides,
    /// but we restate, as we want to use IComponent interface from the homemade game framework.
    /// </summary>
    public UnityEngine.Transform transform
    {
      get
      {
        // Fetched on first use, so this works even before Awake has run.
        if (_transform == null) _transform = gameObject.GetComponent<UnityEngine.Transform>();
        return _transform;
      }
    }

    [System.NonSerialized]
    protected ComponentCache _cache;
    public IComponentCache ComponentCache
    {
      get
      {
        // The cache component is added to the GameObject if it is missing, so reading this
        // property can change the object.
        if (_cache == null) _cache = gameObject.GetOrAddComponent<ComponentCache>();
        return _cache;
      }
    }
    public bool Active
    {
      get { return gameObject.activeInHierarchy; }
      set { SetActive(value); }
    }

    public string Name
    {
      get { return gameObject.name; }
      set
      {
        gameObject.name = value;
      }
    }

    public string UniqueName
    {
      // The instance ID is appended to the name; for example, the name Play with ID -1234 gives
      // Play-1234.
      get { return Name + GetInstanceID(); }
    }

    public Vector2 Position2
    {
      get { return transform.position; }
      // Only x and y change; z, which Control uses for ordering, is kept.
      set { Vector3 p = transform.position; p.x = value.x; p.y = value.y; transform.position = p; }
    }

    public float RotationZ
    {
      get { return transform.eulerAngles.z; }
      set { Vector3 p = transform.eulerAngles; p.z = value; transform.eulerAngles = p; }
    }

    public Vector3 Position3
    {
      get { return transform.position; }
      set { transform.position = value; }
    }

    public Quaternion Rotation
    {
      get { return transform.rotation; }
      set { transform.rotation = value; }
    }

    public virtual Vector2 Center2
    {
      get { return Bounds2.Center; }
    }

    public virtual Vector3 Center3
    {
      get { return Bounds3.center; }
    }

    public virtual Aabb2 Bounds2
    {
      get { return Bounds3.Bounds2(); }
    }

    public virtual Bounds Bounds3
    {
      get 
      {
        // Renderer bounds take priority over collider bounds. With neither, a zero-size box at the
        // position makes Width and Height 0, so a hit test succeeds only at that point, plus any
        // BoundsExtend.
        Renderer r = renderer;
        if (r != null) return r.bounds;
        Collider c = collider;
        if (c != null) return c.bounds;

        return new Bounds(Position3, Vector3.zero);
      }
    }

    public bool IsInMask(int mask)
    {
      return gameObject.LayerInMask(mask);
    }

    public virtual void SetActive(bool active)
    {
      gameObject.SetActive(active);
    }

    Renderer IBehaviour.renderer
    {
      get { return renderer; }
    }

    GameObject IComponent.gameObject
    {
      get { return gameObject; }
    }

    public virtual void CacheComponents()
    {
      _cache = gameObject.GetOrAddComponent<ComponentCache>();
      // This goes through this class's GetComponent, so it uses the cache created on the line
      // before.
      _transform = GetComponent<Transform>();
    }

    protected virtual void Awake()
    {
      CacheComponents();
    }

    /// <summary>
    /// Hides Component.GetComponent, so calls made through this type use the cache.
    /// </summary>
    public T GetComponent<T>() where T : Component
    {
      return ComponentCache.GetComponent<T>();
    }

    public T GetOrAddComponent<T>() where T : Component
    {
      return ComponentCache.GetOrAddComponent<T>();
    }

    public T GetInterface<T>() where T : class
    {
      return ComponentCache.GetInterface<T>();
    }

    public virtual void OnCreated(ICloneable source)
    { }
    public virtual void Clone(ICloneable other)
    { }
    public virtual void OnCloned()
    { }
    public virtual void OnSpawn()
    { }
    /// <summary>
    /// Unlike the other lifecycle hooks, this throws unless a subclass overrides it.
    /// </summary>
    public virtual void LoadReferences(object sender)
    {
      throw new System.NotSupportedException();
    }
    public virtual void UnloadReferences()
    { }
    public virtual void Deserialized()
    { }

    public virtual XmlNode ToXml()
    {
      return new XmlNode(GetType().ToString());
    }
    public virtual void FromXml(XmlNode node)
    { }
    public virtual XmlNode SaveStateXml()
    {
      return new XmlNode(GetType().ToString());
    }
    public virtual void LoadStateXml(XmlNode node)
    { }
  }
}
