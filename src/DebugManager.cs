/*
 * Each fixed step copies _debugShow into the static DebugShowingEnabled. While it is on, the step
 * writes the static FPS text and the Photon ping, sync delays and server address into two labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugManager : Singleton<DebugManager>
{
	public static string DebugFPSInfo;
	public static string DebugServerInfo;

	public Text _debugTextFPS;
	public Text _debugTextServer;
	public bool _debugShow;

	public static bool DebugShowingEnabled;
	/// <summary>
	/// Records whether the labels are shown, so they are toggled only on a change. Starting at true
	/// makes the first step with _debugShow off hide them once.
	/// </summary>
	bool _debugStateEnabled = true;

	void Start ()
	{
	}

	void FixedUpdate ()
	{
		DebugShowingEnabled = _debugShow;

		if (_debugShow)
		{
			if (!_debugStateEnabled)
			{
				_debugTextFPS.gameObject.SetActive(true);
				_debugTextServer.gameObject.SetActive(true);
				_debugStateEnabled = true;
			}

			_debugTextFPS.text = "Performance: " + DebugFPSInfo;
			_debugTextServer.text = string.Format("Ping:{0}  CDelay:{1} ADelay:{2} IP:{3}  ", PhotonNetwork.GetPing(), ServerSyncManager.CustomDelay, ServerSyncManager.Instance.AvarageDelay, PhotonNetwork.ServerAddress);
		}
		else if (_debugStateEnabled)
		{
			_debugTextFPS.gameObject.SetActive(false);
			_debugTextServer.gameObject.SetActive(false);
			_debugStateEnabled = false;
		}
	}
}
