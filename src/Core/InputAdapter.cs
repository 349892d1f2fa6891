using System;
using System.Collections.Generic;
using UnityEngine;


namespace Core {
	
	
	/// <summary>
	/// Интересует реальные нажатия и мнимыми касания для отладки в 
	/// редакторе Unity.
	/// 
	/// Адаптирует треки, которые были на экране устройства
	/// и получаются буфер из некоторого количества последних параметров
	/// реальных тачей экрана.
	/// 
	/// Можно подставлять свои - 
	/// поэтому можно расширить количество мнимых треков.
	/// </summary>
	public sealed class InputAdapter : MonoBehaviour {
		
		
		/// <summary>
		/// Делегат обработки события тача экрана.
		/// </summary>
		public delegate void TouchHandler(TouchInfo modifiedTouch, List<TouchInfo> allTouches);

		
		
		/// <summary>
		/// One multicast delegate. Adding the same handler twice makes it run twice per touch, and
		/// each Unregister removes one copy.
		/// </summary>
		private TouchHandler _touchHandler = null;

		private List<TouchInfo> _activeTouches = new List<TouchInfo>();

		/// <summary>
		/// Fake touches share _activeTouches with real ones and are matched by fingerId. Each
		/// button name must be defined in the Input Manager.
		/// </summary>
		private FakeTouchConfig[] _fakeTouchesConfig = new FakeTouchConfig[] {
			new FakeTouchConfig("FirstTouch", 0, new Vector2(1, 1)),
			new FakeTouchConfig("SecondTouch", 1, new Vector2(-1, -1))
		};

		
		
		
		private InputAdapter() { 
		}


		
		
		
		public IList<TouchInfo> activeTouches {
			get {
				return _activeTouches;
			}
		}

		public void Register(TouchHandler handler) {
			if (_touchHandler == null) {
				_touchHandler = handler;
				return;
			}

			_touchHandler += handler;
		}

		public void Unregister(TouchHandler handler) {
			if (_touchHandler == null) {
				// This only logs. Removing a handler that is not present leaves the delegate
				// unchanged.
				Debug.LogError("_touchHandler must be exists");
			}

			_touchHandler -= handler;
		}

		/// <summary>
		/// Possibilitie to use adapter in simple way via singletone
		/// Use <seealso cref="Register(InputAdapter.TouchHandler)"/> and <seealso cref="Unregister(InputAdapter.TouchHandler)"/>
		/// </summary>
		public static InputAdapter instance {
			get {
				return _instance;
			}
		}

		private void OnEnable() {
			// Points at the most recently enabled adapter and stays set after that adapter is
			// disabled.
			_instance = this;
		}

		private void Start() {
			// Pass
		}

		private void Update() {
			// Simulating two fingers on the touch screen
			DispatchFakeTouches();
			DispatchRealTouches();

			// Handlers run after both sources have updated, so they see fake and real touches from
			// the same frame.
			HandleTouchesByControllers();
		}
		
		private void DispatchRealTouches() {
			foreach (Touch touch in Input.touches) {
				DispatchRealTouch(touch);
			}
		}

		private void DispatchRealTouch(Touch touch) {
			bool isNew = touch.phase == TouchPhase.Began;
			TouchInfo info = null;
			// A Began touch gets a new entry. Any other phase must find the entry that was added
			// at Began.
			if (isNew) { 
				info = new TouchInfo();
				if (_activeTouches.Find(t => t.fingerId == touch.fingerId) != null) {
					Debug.LogError("touch cannot be in _activeTouches when it began");
				}
				_activeTouches.Add(info);
			} else { // уже добавлено
				info = _activeTouches.Find(t => t.fingerId == touch.fingerId);
				if (info == null) {
					Debug.LogError("touch must be in _activeTouches if it already began");
					return;
				}
			}

			info.deltaPosition = touch.deltaPosition;
			info.fingerId = touch.fingerId;
			info.position = touch.position;
			info.deltaPosition = touch.deltaPosition;
			info.deltaTime = touch.deltaTime;
			// Each phase assignment moves the old value into prevPhase, which needHandle compares
			// against.
			info.phase = touch.phase;
		}

		private void DispatchFakeTouches() {
			for (int i = 0, l = _fakeTouchesConfig.Length; i < l; ++i) { 
				// Passed by ref so the previousMouseRealPosition stored in the array element
				// persists to the next frame. A struct copy would lose it.
				DispatchFakeTouch(ref _fakeTouchesConfig[i]);
			}
		}

		/// <summary>
		/// Create new mock touch, if we get new mouse button command, or mouse button is up
		/// </summary>
		/// <param name="config">Config construction params</param>
		private void DispatchFakeTouch(ref FakeTouchConfig config) {
			
			// if there are more fake touches than we have
			if (_activeTouches.Count > _fakeTouchesConfig.Length) {
				Debug.LogError("Too many fake touches");
			}

			TouchInfo touch = null;
			if (_activeTouches.Count > 0) { 
				int findWithFingerId = config.fingerId;
				touch = _activeTouches.Find(arrayItem => arrayItem.fingerId == findWithFingerId);
			}
			
			if (touch != null) {
				Vector2 realMouseDelta = (Vector2)Input.mousePosition - 
				                                config.previousMouseRealPosition;

				// moveModifier maps mouse movement to finger movement. The two configs use
				// modifiers of opposite sign.
				touch.deltaPosition = Math.Multiply(config.moveModifier, realMouseDelta);
				touch.position += touch.deltaPosition;
				touch.deltaTime = Time.deltaTime;
				
				// A squared length above 1 means the touch moved more than one unit. For example,
				// (1,1) gives 2 and counts as Moved, while (0.5,0.5) gives 0.5 and stays
				// Stationary.
				touch.phase = touch.deltaPosition.sqrMagnitude > 1f ? TouchPhase.Moved : TouchPhase.Stationary;
				
				config.previousMouseRealPosition = Input.mousePosition;
			}

			// A press starts a fake touch at the unscaled mouse position, but only if no touch
			// with that fingerId exists yet.
			if (touch == null && Input.GetButtonDown(config.buttonName)) {
				config.previousMouseRealPosition = Input.mousePosition;
				
				touch = new TouchInfo();
				touch.fingerId = config.fingerId; 
				touch.position = config.previousMouseRealPosition;
				touch.deltaTime = Time.deltaTime;
				touch.phase = TouchPhase.Began;
				_activeTouches.Add(touch);
			} else if (touch != null && Input.GetButtonUp(config.buttonName)) {
				if (_activeTouches.Count == 0) {
					Debug.LogError("any touch must be in _activeTouches");
				}
				
				Vector2 realMouseDelta = (Vector2)Input.mousePosition - 
				                     config.previousMouseRealPosition;
				
				touch.deltaPosition = Math.Multiply(config.moveModifier, realMouseDelta);
				touch.position += touch.deltaPosition;
				touch.deltaTime = Time.deltaTime;
				touch.phase = TouchPhase.Ended;
			}
		}

		
		/// <summary>
		/// Хотим чтобы контроллеры сами принимали решения хендлить
		/// и как.
		/// </summary>
		private void HandleTouchesByControllers() { 
			// Ended and Canceled entries are removed only here, after the handlers run, whether or
			// not a handler is registered.
			if (_touchHandler != null && _activeTouches.Count > 0) {
				foreach (var modified in _activeTouches) {
					if (modified.needHandle) {
						// Handlers receive the list being iterated. Adding or removing entries
						// from inside a handler would throw InvalidOperationException.
						_touchHandler(modified, _activeTouches);
					}
				}
			}
			
			_activeTouches.RemoveAll(touch => TouchPhase.Ended == touch.phase 
			                              || TouchPhase.Canceled == touch.phase);
		}
		
		
		
		private static InputAdapter _instance;

		
		
		
		private struct FakeTouchConfig {
			public FakeTouchConfig(string _buttonName, 
			                       int _fingerId, 
			                       Vector2 _moveModifier) : this() {
				buttonName = _buttonName; 
				fingerId = _fingerId; 
				moveModifier = _moveModifier;
			}

			public string buttonName { get; private set; }
			public int fingerId { get; private set; }
			public Vector2 moveModifier { get; private set; }

			public Vector2 previousMouseRealPosition { get; set; }
		}
	}
}
