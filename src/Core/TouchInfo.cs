using UnityEngine;

namespace Core {
	public class TouchInfo {

		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int fingerId { get; set; }
		public Vector2 position { get; set; }

		// Starts apart from Began, so a fresh touch's first phase counts as a new phase.
		private TouchPhase _phase = TouchPhase.Canceled;
		/// <summary>
		/// устанавливает phase - переносит предыдущую фазу в prevPhase
		/// получает текущую фазу
		/// </summary>
		public TouchPhase phase { 
			get {
				return _phase;
			}
			
			// Assigning the same phase twice in a row makes prevPhase equal to phase.
			set {
				_prevPhase = _phase;
				_phase = value;
			}
		}

		public TouchPhase prevPhase {
			get {
				return _prevPhase;
			}
		}

		public bool needHandle {
			// TouchPhase.Moved - узнаем, что коснулись и будем следить
			get { 
				// True on the first frame of each new phase and on every Moved frame. For Began,
				// Stationary, Stationary, the first two frames are handled and the third is
				// skipped.
				return _phase != _prevPhase || _phase == TouchPhase.Moved;
			}
		} 
		
		
		
		private TouchPhase _prevPhase;
	}
}
