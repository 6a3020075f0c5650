// Stand-in for the Unity engine (UnityEngine): MonoBehaviour. Only the members the project's code calls.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;
		internal bool _onEnabled;
		internal bool _started;

		public bool useGUILayout { get; set; } = true;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator e = Engine.CallForEnumerator(this, methodName, value);
			return e == null ? null : Engine.StartCoroutine(this, e, methodName);
		}

		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName, null); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, null, routine); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine._done = true; }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, null, null); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
		public void CancelInvoke() { Engine.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
	}

	public class ScriptableObject : Object
	{
		public ScriptableObject() { }

		public static ScriptableObject CreateInstance(System.Type type)
		{
			ScriptableObject so = (ScriptableObject)System.Activator.CreateInstance(type, true);
			GameObject.FillSerialized(so);
			Engine.RegisterScriptableObject(so);
			return so;
		}

		public static ScriptableObject CreateInstance(string className) { return CreateInstance(Engine.FindType(className)); }

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		internal override void DestroyNow() { Engine.DestroyScriptableObject(this); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal string _methodName;
		internal IEnumerator _routine;
		internal readonly System.Collections.Generic.Stack<IEnumerator> _stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal object _wait;
		internal float _waitUntil;
		internal int _frame;
		internal bool _done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	// Anything a coroutine can wait on until it is done (WWW, AsyncOperation...).
	internal interface IEngineWait
	{
		bool IsDone { get; }
	}

}
