// Stand-in for the Unity engine (UnityEngine): Component, Behaviour. Only the members the project's code calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		public Component() { _gameObject = Engine._constructingOwner; }

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject == null ? null : _gameObject._transform; } }

		public override string name
		{
			get { return _gameObject == null ? base.name : _gameObject.name; }
			set { if (_gameObject == null) base.name = value; else _gameObject.name = value; }
		}

		public string tag
		{
			get { return _gameObject.tag; }
			set { _gameObject.tag = value; }
		}

		public bool CompareTag(string tag) { return _gameObject.CompareTag(tag); }

		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return _gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
		public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
		public T[] GetComponents<T>() where T : Component { return _gameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type t) { return _gameObject.GetComponentInChildren(t); }
		public T GetComponentInChildren<T>() where T : Component { return _gameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type t) { return _gameObject.GetComponentsInChildren(t); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return _gameObject.GetComponentsInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>() where T : Component { return _gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }

		internal override void DestroyNow() { Engine.DestroyComponent(this); }

		// Called on a component made by Instantiate once its fields are copied.
		internal virtual void AfterClone() { }

		public Renderer renderer { get { return _gameObject.renderer; } }
		public Collider collider { get { return _gameObject.collider; } }
		public AudioSource audio { get { return _gameObject.audio; } }
		public Camera camera { get { return _gameObject.camera; } }
		public Animation animation { get { return _gameObject.animation; } }
		public ParticleEmitter particleEmitter { get { return _gameObject.particleEmitter; } }
		public ParticleSystem particleSystem { get { return _gameObject.particleSystem; } }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null) Engine.RefreshBehaviour(mb);
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; } }
	}
}
