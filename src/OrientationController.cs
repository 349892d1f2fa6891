/*
 * Keeps one of two CanvasScalers enabled, one for landscape and one for portrait. Awake starts
 * with the horizontal one. Each Use...Layout method swaps the pair only when the cached state
 * differs.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrientationController : MonoBehaviour
{
	#region InspectorProperties

	[SerializeField]
	public CanvasScaler _horizontalScaler;

	[SerializeField]
	public CanvasScaler _verticalScaler;

	#endregion

	#region PrivateProperties

	enum State
	{
		undef,
		portait,
		landscape
	}

	/// <summary>
	/// Starts as undef, so the first layout call always applies, even if it matches what Awake set.
	/// </summary>
	State _lastState;

	#endregion

	

	#region UnityLyfecycle

	void Awake()
	{
		_horizontalScaler.enabled = true;
		_verticalScaler.enabled = false;
	}

	#endregion

	#region Private

	void UseLandscapeLayout()
	{
		if (_lastState == State.landscape)
			return;
		_lastState = State.landscape;

		_verticalScaler.enabled = false;
		_horizontalScaler.enabled = true;
	}

	void UsePortraitLayout()
	{
		if (_lastState == State.portait)
			return;
		_lastState = State.portait;

		_horizontalScaler.enabled = false;
		_verticalScaler.enabled = true;
	}

	#endregion

	void Update()
	{
	}

}
