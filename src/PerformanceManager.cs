/*
 * Measures frame rate in two ways and keeps global quality settings as static fields.
 */
using UnityEngine;

public class PerformanceManager : MonoBehaviour {

	public static bool SettingShadowsEnabled = false;
	public static int SettingSpawnMaxFoodPerFrame = 5;
	public static int SettingSpawnMaxBonusPerFrame = 5;

	const float _fpsGammeRate = 4;
	
	public float _fpsGamma = 0;
	public float _fpsDelta = 0;

	float _fpsDeltaTime = 0;
	float _fpsGammaFrameCount = 0;
	float _fpsGammaTime = 0;
	
	void Start () {
		
	}
	
	void Update () {

		_fpsGammaFrameCount = _fpsGammaFrameCount + 1;
		_fpsGammaTime = _fpsGammaTime + Time.deltaTime;

		// Frames are counted over windows of 0.25 s; subtracting 0.25 instead of resetting carries
		// over the extra time into the next window.
		if (_fpsGammaTime > 1 / _fpsGammeRate) {
			_fpsGamma = _fpsGammaFrameCount / _fpsGammaTime;
			_fpsGammaFrameCount = 0;

			_fpsGammaTime = _fpsGammaTime - 1 / _fpsGammeRate;
		}

		// Exponential smoothing with factor 0.1, so the second figure follows frame time slowly.
		_fpsDeltaTime += (Time.deltaTime - _fpsDeltaTime) * 0.1f;
		_fpsDelta = 1.0f / _fpsDeltaTime;	
	}	
}
