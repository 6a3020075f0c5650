/*
 * Owns one InputManager, creates it in Awake, registers the pointer handler found on AppHandle,
 * and pumps its Update and LateUpdate every frame. Current exposes the latest hub, and quitting
 * clears both the hub and the manager's static state.
 */
using Rapid.Input;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio
{
    public class InputHub : MonoExtended
    {
        public static InputHub Current;

        public GameObject AppHandle;
        private InputManager _inputManager;
        public InputManager Manager { get { return _inputManager; } }

        protected override void Awake()
        {
            base.Awake();
            Current = this;
            _inputManager = new InputManager(false, -1, true);
            // AppHandle must be assigned before Awake, because the handler lookup runs on it.
            _inputManager.Register(AppHandle.GetInheritedType<IPointerHandler>());
        }

        private void Update()
        {
            _inputManager.Update();
        }

        private void LateUpdate()
        {
            _inputManager.LateUpdate();
        }

        private void OnApplicationQuit()
        {
            Current = null;

            InputManager.Dispose(); // destroy old manager since static vars carry over between
            _inputManager = null;
        }
    }
}
