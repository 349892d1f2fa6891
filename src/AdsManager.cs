/*
 * Decides whether a general ad may be shown and shows it through Unity Ads, plus a separate
 * rewarded path keyed by a fixed zone id. HandleAdsShow stores the caller's callback and runs the
 * VIP, force, inactivity and first-launch checks, then hands off to ShowUnityAds, which also
 * enforces the minimum interval since the last show. Every path of the general flow ends by firing
 * the stored callback with true, either at once or from the ad's result callback.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager : Singleton<AdsManager> {
	const string _coinZoneId = "motiveAds";
	/// <summary>
	/// Static and overwritten by each HandleAdsShow call, so only the latest caller is notified.
	/// </summary>
	private static Action<bool> _callback = null; 
	/// <summary>
	/// Seeded with Time.time in Start, so the periodicity gap is counted from startup as well as
	/// from each shown ad.
	/// </summary>
	private float _lastShownTime = 0;
	/// <summary>
	/// Fires the pending callback with true whatever the outcome, then clears it so later calls do
	/// nothing until a new request stores one.
	/// </summary>
	private void HandleCallback() {
		if (_callback != null) {
			_callback (true);
			_callback = null;
		}
	}

	void Start () {
		Advertisement.allowPrecache = true;
		Advertisement.Initialize (Singleton<AppConfigManager>.Instance._unityAdsIdAndroid);
		Advertisement.debugLevel = Advertisement.DebugLevel.Info;
		_lastShownTime = Time.time;
	}

	/// <summary>
	/// Uses the same VIP and first-launch gates as HandleAdsShow and adds the periodicity gap; e.g.
	/// with ShowPeriodicity 60 and the last show at Time.time 100, it returns false until Time.time
	/// reaches 160.
	/// </summary>
	public bool CanShowNormalAds() {
		if (Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipForefer ()) {
			return false;
		}
		if (PlayerProfile.GetCurrentTime () - PlayerProfile.GetFirstLaunchTime () < Singleton<AppConfigManager>.Instance.ShowOffset) {
			return false;
		}
		if (Time.time - _lastShownTime < Singleton<AppConfigManager>.Instance.ShowPeriodicity) {
			return false;
		}
		return Advertisement.IsReady ();
	}

	public void HandleAdsShow(Action<bool> call_) {
		_callback = call_;
		if (Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipForefer ()) {
			Debug.Log ("HandleAdsShow:VIP_FORVER");
			HandleCallback ();
			return;
		}
		if (Singleton<AppConfigManager>.Instance.ShowForce) {
			Debug.Log ("HandleAdsShow:FORCE");
			ShowUnityAds ();
			return;
		}
		// The inactivity wait applies only when both settings are positive and a last launch time
		// exists; if the time since the last launch exceeds MaxInactivityForDelay, ads are skipped
		// until Time.time passes InactivityDelay.
		if (Singleton<AppConfigManager>.Instance.MaxInactivityForDelay > 0 &&
		    Singleton<AppConfigManager>.Instance.InactivityDelay > 0 && PlayerProfile.GetLastLaunchTime() > 0) {
			double totalOffline = (PlayerProfile.GetCurrentTime () - PlayerProfile.GetLastLaunchTime ());
			if (totalOffline > Singleton<AppConfigManager>.Instance.MaxInactivityForDelay &&
				Time.time < Singleton<AppConfigManager>.Instance.InactivityDelay) {
				
					Debug.Log ("HandleAdsShow:Wait Inactivity Handler");
					HandleCallback ();
					return;
				
			}
		}

		Debug.Log ("HandleAdsShow:Handle");
		if (PlayerProfile.GetCurrentTime () - PlayerProfile.GetFirstLaunchTime () < Singleton<AppConfigManager>.Instance.ShowOffset) {
			Debug.Log ("Wait time after first launch");
			HandleCallback ();
			return;
		}
		ShowUnityAds ();
	}

	public void ShowUnityAds() {
		if (Advertisement.IsReady ()) {
			Debug.Log ("Advertisement.IsReady");
			// A _lastShownTime of 0 bypasses the interval check.
			if (Time.time - _lastShownTime >= Singleton<AppConfigManager>.Instance.ShowPeriodicity || _lastShownTime == 0) {
				Debug.Log ("Advertisement.Show");
				// Stamped before Show, so the interval counts from when the ad is requested, not
				// from when it closes.
				_lastShownTime = Time.time;
				ShowOptions so = new ShowOptions ();
				so.resultCallback = (result) => {
					HandleCallback();
				};
				Advertisement.Show (null, so);
			} else {
				HandleCallback ();
			}
		} else {
			HandleCallback ();
		}
	}


	/// <summary>
	/// For coins
	/// </summary>
	/// <returns><c>true</c> if this instance can show video; otherwise, <c>false</c>.</returns>

	public static bool GetIsAvalibleForCoins() {

		return Advertisement.IsReady(_coinZoneId);
	}

	/// <summary>
	/// Independent of the general callback field and of periodicity; the caller gets true only for
	/// ShowResult.Finished, and false for any other result or when the zone is not ready.
	/// </summary>
	public void ShowUnityAdsForMoney(Action<bool> callback) {
		if (Advertisement.IsReady (_coinZoneId)) {
			ShowOptions so = new ShowOptions ();
			so.resultCallback = (result) => {
				if (result == ShowResult.Finished) {
					callback(true);

				} else {
					callback(false);
				}
			};
			Advertisement.Show (_coinZoneId, so);
		} else {
			Debug.Log("Advertisement.ForCoins.NOT.Ready");
			callback (false);
		}
	}

}
