/*
 * Holds one handler's subscription to InputAdapter.instance. _isRegistered stops Register or
 * Unregister from adding or removing the same handler twice. touchHandler must be set before
 * Register, and the finalizer calls Unregister as a fallback.
 */
using UnityEngine;

namespace Core {
	public sealed class InputController {
		
		
		public InputAdapter.TouchHandler touchHandler { private get; set; }

		~InputController() {               
			Unregister();                  
		}

		public void Register() {
			if (touchHandler == null) {
				Debug.LogError("Set touchHandler before");
			}

			if (!_isRegistered && touchHandler != null) {
				InputAdapter.instance.Register(touchHandler);
				_isRegistered = true;
			}
		}

		public void Unregister() {
			if (touchHandler == null) {
				Debug.LogError("Set touchHandler before");
			}

			if (_isRegistered && touchHandler != null) { 
				InputAdapter.instance.Unregister(touchHandler);
				_isRegistered = false;
			}
		}

	
		private bool _isRegistered = false;
	}
}
