/*
 * Shows a hidden button only inside a fixed UTC time window and only while the profile's skin flag
 * is unset. Ten presses set that flag, show a notification and deactivate the button, so a later
 * Start hides it at once.
 */
using System;
using UnityEngine;

public class PikabuButtonController : MonoBehaviour {

	private int _pikabuCounter;

	void Start() {
		DateTime tresholdStart = new DateTime (2015, 7, 2, 0, 0, 0, DateTimeKind.Utc);
		DateTime tresholdEnd = new DateTime (2015, 7, 11, 0, 0, 0, DateTimeKind.Utc);
		DateTime cur = DateTime.UtcNow;
		var valid = cur > tresholdStart && cur < tresholdEnd;

		if (!valid || PlayerProfile.GetIsActivatedPikabuSkin ()) {
			gameObject.SetActive (false);
			return;
		}
	}

	public void OnPikabuButtonPressed() {
		_pikabuCounter++;

		if (_pikabuCounter >= 10) {
			PlayerProfile.SetIsActivatedPikabuSkin ();
			UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.pikabuActivated);
			gameObject.SetActive (false);
			return;
		}
	}
}
