// Stand-in for the Unity engine (UnityEngine): Engine, the stand-in's own entry point (no Unity counterpart). It keeps the scene and runs the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		internal static GameObject _constructingOwner;
		static readonly List<GameObject> _gameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static readonly List<Camera> _cameras = new List<Camera>();
		static readonly List<Collider> _colliders = new List<Collider>();
		static readonly List<ScriptableObject> _scriptables = new List<ScriptableObject>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();
		static GameObject _mouseOver, _mousePressed;
		static float _fixedAccumulator;

		class InvokeEntry
		{
			public MonoBehaviour Target;
			public string Method;
			public float Time;
		}

		public static string RequestedLevel { get; set; }
		public static bool QuitRequested { get; set; }

		public static void Step() { Step(1f / 60f); }

		public static void Step(float deltaTime)
		{
			Time.BeginFrame(deltaTime);
			Input.BeginFrame();
			RunStarts();
			if (Time.fixedDeltaTime > 0f)
			{
				_fixedAccumulator += Time.deltaTime;
				while (_fixedAccumulator >= Time.fixedDeltaTime)
				{
					_fixedAccumulator -= Time.fixedDeltaTime;
					Time.BeginFixed();
					try
					{
						Broadcast("FixedUpdate");
						RunCoroutines(2);
					}
					finally { Time.EndFixed(); }
				}
			}
			MouseEvents();
			RunStarts();
			Broadcast("Update");
			RunInvokes();
			RunCoroutines(0);
			Broadcast("LateUpdate");
			GUI.BeginFrame();
			Broadcast("OnGUI");
			RunCoroutines(1);
			RunDestroyQueue();
			Input.EndFrame();
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++) Step();
		}

		public static void Reset()
		{
			foreach (GameObject go in _gameObjects.ToArray())
				if (!go._destroyed && go._transform._parent == null) DestroyGameObject(go);
			foreach (ScriptableObject so in _scriptables.ToArray()) DestroyScriptableObject(so);
			_gameObjects.Clear();
			_behaviours.Clear();
			_cameras.Clear();
			_colliders.Clear();
			_scriptables.Clear();
			_coroutines.Clear();
			_invokes.Clear();
			_destroyQueue.Clear();
			_mouseOver = _mousePressed = null;
			_fixedAccumulator = 0f;
			RequestedLevel = null;
			QuitRequested = false;
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			Application.Reachability = null;
		}

		public static void Quit()
		{
			foreach (MonoBehaviour mb in _behaviours.ToArray())
				if (!mb._destroyed && mb._gameObject.activeInHierarchy) Call(mb, "OnApplicationQuit");
			QuitRequested = true;
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in _behaviours.ToArray())
				if (!mb._destroyed && mb._gameObject.activeInHierarchy) Call(mb, "OnApplicationPause", paused);
		}

		// Scene bookkeeping

		internal static void RegisterGameObject(GameObject go) { _gameObjects.Add(go); }

		internal static List<GameObject> SceneObjects() { return _gameObjects; }

		internal static void RegisterComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) _behaviours.Add(mb);
			Camera cam = c as Camera;
			if (cam != null) _cameras.Add(cam);
			Collider col = c as Collider;
			if (col != null) _colliders.Add(col);
		}

		internal static List<Camera> Cameras() { return _cameras; }
		internal static List<Collider> Colliders() { return _colliders; }

		internal static void RegisterScriptableObject(ScriptableObject so)
		{
			_scriptables.Add(so);
			Call(so, "Awake");
			Call(so, "OnEnable");
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && c._gameObject.activeInHierarchy) RefreshBehaviour(mb);
		}

		internal static void RefreshActive(GameObject go)
		{
			if (go == null || go._destroyed) return;
			bool active = go.activeInHierarchy;
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb._destroyed) continue;
				if (!active) StopCoroutines(mb, null, null);
				RefreshBehaviour(mb);
			}
			foreach (Transform t in go._transform._children.ToArray()) RefreshActive(t.gameObject);
		}

		internal static void RefreshBehaviour(MonoBehaviour mb)
		{
			if (mb._destroyed || mb._gameObject == null) return;
			bool active = mb._gameObject.activeInHierarchy;
			if (active && !mb._awoken)
			{
				mb._awoken = true;
				Call(mb, "Awake");
				if (mb._destroyed) return;
				active = mb._gameObject.activeInHierarchy;
			}
			bool should = active && mb._enabled;
			if (should && !mb._onEnabled)
			{
				mb._onEnabled = true;
				Call(mb, "OnEnable");
			}
			else if (!should && mb._onEnabled)
			{
				mb._onEnabled = false;
				Call(mb, "OnDisable");
			}
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			if (obj._destroyQueued && t <= 0f)
			{
				for (int i = 0; i < _destroyQueue.Count; i++)
					if (ReferenceEquals(_destroyQueue[i].Key, obj))
						_destroyQueue[i] = new KeyValuePair<Object, float>(obj, Mathf.Min(_destroyQueue[i].Value, Time.time));
				return;
			}
			obj._destroyQueued = true;
			_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Mathf.Max(0f, t)));
		}

		static void RunDestroyQueue()
		{
			float now = Time.time;
			List<Object> due = new List<Object>();
			for (int i = 0; i < _destroyQueue.Count; i++)
				if (_destroyQueue[i].Value <= now)
				{
					due.Add(_destroyQueue[i].Key);
					_destroyQueue.RemoveAt(i--);
				}
			foreach (Object o in due)
				if (!o._destroyed) o.DestroyNow();
		}

		internal static void DestroyGameObject(GameObject go)
		{
			if (go._destroyed) return;
			foreach (Transform t in go._transform._children.ToArray()) DestroyGameObject(t.gameObject);
			foreach (Component c in go._components.ToArray()) EndComponent(c);
			go._destroyed = true;
			Transform tr = go._transform;
			if (tr._parent != null) tr._parent._children.Remove(tr);
			tr._parent = null;
			_gameObjects.Remove(go);
			if (_mouseOver == go) _mouseOver = null;
			if (_mousePressed == go) _mousePressed = null;
		}

		internal static void DestroyComponent(Component c)
		{
			if (c._destroyed) return;
			if (c is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				return;
			}
			EndComponent(c);
			if (c._gameObject != null) c._gameObject._components.Remove(c);
		}

		static void EndComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb._onEnabled)
				{
					mb._onEnabled = false;
					Call(mb, "OnDisable");
				}
				if (mb._awoken) Call(mb, "OnDestroy");
				StopCoroutines(mb, null, null);
				CancelInvoke(mb, null);
				_behaviours.Remove(mb);
			}
			if (c is Camera) _cameras.Remove((Camera)c);
			if (c is Collider) _colliders.Remove((Collider)c);
			c._destroyed = true;
		}

		internal static void DestroyScriptableObject(ScriptableObject so)
		{
			if (so._destroyed) return;
			Call(so, "OnDisable");
			Call(so, "OnDestroy");
			so._destroyed = true;
			_scriptables.Remove(so);
		}

		internal static Object[] FindObjects(Type type, bool includeInactive)
		{
			List<Object> r = new List<Object>();
			if (type == null) return r.ToArray();
			foreach (GameObject go in _gameObjects)
			{
				if (go._destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) r.Add(go);
				foreach (Component c in go._components)
					if (!c._destroyed && type.IsInstanceOfType(c)) r.Add(c);
			}
			foreach (ScriptableObject so in _scriptables)
				if (!so._destroyed && type.IsInstanceOfType(so)) r.Add(so);
			return r.ToArray();
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && (t.Name == name || t.FullName == name)) return t;
			}
			return null;
		}

		internal static T[] CastArray<T>(Object[] items)
		{
			T[] r = new T[items.Length];
			for (int i = 0; i < items.Length; i++) r[i] = (T)(object)items[i];
			return r;
		}

		// Messages

		static MethodInfo[] Methods(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo[] found;
			if (_methods.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
			found = list.ToArray();
			_methods[key] = found;
			return found;
		}

		static MethodInfo Pick(Object target, string name, object[] args, bool allowFewer)
		{
			MethodInfo fewer = null;
			foreach (MethodInfo m in Methods(target.GetType(), name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == args.Length)
				{
					if (ps.Length == 0) return m;
					object a = args[0];
					if (a == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(a)) return m;
				}
				else if (ps.Length == 0 && allowFewer && fewer == null) fewer = m;
			}
			return fewer;
		}

		static object Invoke(Object target, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
				IEnumerator e = r as IEnumerator;
				MonoBehaviour mb = target as MonoBehaviour;
				if (e != null && mb != null) StartCoroutine(mb, e, m.Name);
				return r;
			}
			catch (TargetInvocationException ex)
			{
				Debug.LogException(ex.InnerException ?? ex);
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
			return null;
		}

		internal static bool Call(Object target, string name, params object[] args)
		{
			MethodInfo m = Pick(target, name, args, false);
			if (m == null) return false;
			Invoke(target, m, args);
			return true;
		}

		internal static bool SendMessageTo(GameObject go, string name, object value)
		{
			bool got = false;
			object[] args = value == null ? new object[] { null } : new object[] { value };
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb._destroyed) continue;
				MethodInfo m = Pick(mb, name, args, true);
				if (m == null) continue;
				got = true;
				Invoke(mb, m, args);
			}
			return got;
		}

		internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = Pick(mb, name, new object[] { value }, true);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + name + "' couldn't be started!");
				return null;
			}
			try { return (IEnumerator)m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { value }); }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
			return null;
		}

		static void Broadcast(string name)
		{
			foreach (MonoBehaviour mb in _behaviours.ToArray())
			{
				if (mb._destroyed || !mb._started || !mb._onEnabled) continue;
				Call(mb, name);
			}
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in _behaviours.ToArray())
			{
				if (mb._destroyed || mb._started || !mb._onEnabled) continue;
				mb._started = true;
				Call(mb, "Start");
			}
		}

		static void MouseEvents()
		{
			Camera cam = Camera.main;
			GameObject over = null;
			if (cam != null)
			{
				RaycastHit hit;
				if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, float.PositiveInfinity, cam.cullingMask & ~(1 << 2)))
					over = hit.collider.gameObject;
			}
			if (_mouseOver != over)
			{
				if (_mouseOver != null) SendMouse(_mouseOver, "OnMouseExit");
				_mouseOver = over;
				if (over != null) SendMouse(over, "OnMouseEnter");
			}
			else if (over != null) SendMouse(over, "OnMouseOver");
			if (Input.GetMouseButtonDown(0) && over != null)
			{
				_mousePressed = over;
				SendMouse(over, "OnMouseDown");
			}
			if (_mousePressed != null && Input.GetMouseButton(0)) SendMouse(_mousePressed, "OnMouseDrag");
			if (_mousePressed != null && Input.GetMouseButtonUp(0))
			{
				GameObject pressed = _mousePressed;
				_mousePressed = null;
				SendMouse(pressed, "OnMouseUp");
				if (pressed == over) SendMouse(pressed, "OnMouseUpAsButton");
			}
		}

		static void SendMouse(GameObject go, string name)
		{
			if (go._destroyed) return;
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb._destroyed && mb._onEnabled) Call(mb, name);
			}
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (owner._gameObject == null || !owner._gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { _owner = owner, _methodName = name, _routine = routine };
			c._stack.Push(routine);
			Advance(c);
			if (!c._done) _coroutines.Add(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (!c._done)
			{
				IEnumerator top = c._stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex)
				{
					Debug.LogException(ex);
					c._done = true;
					return;
				}
				if (c._done) return;
				if (!more)
				{
					c._stack.Pop();
					if (c._stack.Count == 0) c._done = true;
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					c._stack.Push(nested);
					continue;
				}
				c._wait = y;
				c._frame = Time.frameCount;
				WaitForSeconds ws = y as WaitForSeconds;
				if (ws != null) c._waitUntil = Time.time + ws._seconds;
				return;
			}
		}

		// phase: 0 after Update, 1 end of frame, 2 after FixedUpdate
		static bool Ready(Coroutine c, int phase)
		{
			object w = c._wait;
			if (w is WaitForFixedUpdate) return phase == 2;
			if (w is WaitForEndOfFrame) return phase == 1;
			if (phase != 0) return false;
			if (w is Coroutine) return ((Coroutine)w)._done;
			if (c._frame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= c._waitUntil;
			IEngineWait ew = w as IEngineWait;
			if (ew != null) return ew.IsDone;
			return true;
		}

		static void RunCoroutines(int phase)
		{
			foreach (Coroutine c in _coroutines.ToArray())
			{
				if (c._done || c._owner._destroyed) continue;
				if (Ready(c, phase)) Advance(c);
			}
			// A coroutine waiting on one that has just finished goes on in the same frame.
			for (int round = 0, again = phase == 0 ? 1 : 0; again > 0 && round < 100; round++)
			{
				again = 0;
				foreach (Coroutine c in _coroutines.ToArray())
				{
					Coroutine w = c._wait as Coroutine;
					if (c._done || c._owner._destroyed || w == null || !w._done) continue;
					Advance(c);
					again = 1;
				}
			}
			_coroutines.RemoveAll(c => c._done || c._owner._destroyed);
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name, IEnumerator routine)
		{
			foreach (Coroutine c in _coroutines)
				if (c._owner == owner && (name == null || c._methodName == name) && (routine == null || c._routine == routine))
					c._done = true;
		}

		// Invoke timers

		internal static void AddInvoke(MonoBehaviour target, string method, float time)
		{
			_invokes.Add(new InvokeEntry { Target = target, Method = method, Time = Time.time + time });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			_invokes.RemoveAll(e => e.Target == target && (method == null || e.Method == method));
		}

		static void RunInvokes()
		{
			float now = Time.time;
			foreach (InvokeEntry e in _invokes.ToArray())
			{
				if (!_invokes.Contains(e) || e.Time > now) continue;
				if (e.Target._destroyed)
				{
					_invokes.Remove(e);
					continue;
				}
				_invokes.Remove(e);
				if (!Call(e.Target, e.Method)) Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called.");
			}
		}

		// Instantiate

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			ScriptableObject sourceSo = original as ScriptableObject;
			if (sourceSo != null)
			{
				ScriptableObject so = (ScriptableObject)Activator.CreateInstance(original.GetType(), true);
				CopyFields(sourceSo, so, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
				so.name = original.name + "(Clone)";
				RegisterScriptableObject(so);
				return so;
			}
			if (go == null && comp == null)
			{
				Object copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject src = go ?? comp._gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneTree(src, map, pairs);
			clone.name = src.name + "(Clone)";
			Transform ct = clone._transform, st = src._transform;
			ct.localPosition = position ?? st.position;
			ct.localRotation = rotation ?? st.rotation;
			ct.localScale = st.localScale;
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			foreach (KeyValuePair<Component, Component> p in pairs) p.Value.AfterClone();
			RefreshActive(clone);
			return comp != null ? map[comp] : clone;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name);
			go._activeSelf = src._activeSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			go.hideFlags = src.hideFlags;
			map[src] = go;
			map[src._transform] = go._transform;
			go._transform.localPosition = src._transform.localPosition;
			go._transform.localRotation = src._transform.localRotation;
			go._transform.localScale = src._transform.localScale;
			foreach (Component c in src._components)
			{
				if (c is Transform || c._destroyed) continue;
				Component n = go.AddComponentRaw(c.GetType());
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src._transform._children)
			{
				if (child._gameObject._destroyed) continue;
				GameObject cc = CloneTree(child._gameObject, map, pairs);
				cc._transform._parent = go._transform;
				go._transform._children.Add(cc._transform);
			}
			return go;
		}

		static readonly Assembly _standIn = typeof(Engine).Assembly;

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			Behaviour b = from as Behaviour;
			if (b != null) ((Behaviour)to)._enabled = b._enabled;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				bool engineType = t.Assembly == _standIn;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && !engineType) continue;
					if (!engineType && !Serialized(f)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map, engineType, 0));
				}
			}
		}

		internal static bool Serialized(FieldInfo f)
		{
			if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return SerializableType(f.FieldType);
		}

		static bool SerializableType(Type t)
		{
			// Accepts every struct type; Unity's serializer keeps only its built-in structs and
			// custom structs marked [Serializable], so a field of any other struct is copied into
			// a clone here but would not be by Unity.
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			// Jagged arrays and arrays or lists of lists pass here through the recursive check;
			// Unity's serializer does not handle nested containers, so such fields are copied into
			// a clone here but left out by Unity.
			if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
			return t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, bool shallow, int depth)
		{
			if (v == null) return null;
			Object o = v as Object;
			if (o != null)
			{
				Object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			Type t = v.GetType();
			if (t.IsValueType || t == typeof(string)) return v;
			if (t.IsArray && t.GetArrayRank() == 1)
			{
				Array a = (Array)v;
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, shallow, depth), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)v;
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in l) n.Add(CopyValue(e, map, shallow, depth));
				return n;
			}
			if (shallow && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return Activator.CreateInstance(t, v);
			if (shallow || depth >= 7 || typeof(Delegate).IsAssignableFrom(t)) return v;
			object copy;
			try { copy = Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && Serialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map, false, depth + 1));
			return copy;
		}
	}
}
