/*
 * Gives lazy access to the Camera component on this singleton's object.
 */
using UnityEngine;
using Core;

public class MainUICamera : Singleton<MainUICamera> {

	private Camera _camera;

	public Camera Camera
	{
		get {
			if (_camera == null) {
					_camera = GetComponent<Camera> ();
			}

			return _camera;
		}
	}
}
