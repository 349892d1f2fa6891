/*
 * Logs the device in and spreads the login answer over the app's shared managers. RequestLoginInfo
 * builds its form from scratch instead of using GetBaseForm. It sends the device id, platform,
 * push token, locale, version and the stored VK credentials, and on iPhone it adds ids from an
 * earlier install. ParceServerAnswer first clears the old-app id and saves the current device id
 * to iCloud. It then feeds the JSON to AppConfigManager, SocialManager, the room model, InnapMng,
 * DefinitionsManager and ServerAPIMng, and reports success only if none of those steps throws.
 */
using System;
using UnityEngine;

public class LoginServerRequest : BaseServerRequest<ServerRequestArgs> {
    
    public LoginServerRequest(ServerAPIMng serverApiManager) : base(serverApiManager) {

    }
    public void RequestLoginInfo(Action<ServerRequestArgs> _callback = null, bool force = false) {
        WWWForm form = new WWWForm();
        form.AddField("deviceId", DeviceId.GetId());
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            string deviceIdOld = DeviceId.GetOldAppDeviceId();
            if(!string.IsNullOrEmpty(deviceIdOld)) {
                Debug.Log("Restore from old app " + deviceIdOld);
                form.AddField("oldDeviceId", deviceIdOld);
            }

            string icloudId = NativeManager.GetICloudID();
            // The iCloud id is used only when it differs from the current device id. When both it
            // and an old-app id exist, the form carries two fields named oldDeviceId, the iCloud
            // one added second.
            if(!string.IsNullOrEmpty(icloudId) && DeviceId.GetId() != icloudId) {
                Debug.Log("Restore from iCloud");
                form.AddField("oldDeviceId", icloudId);
            }

            form.AddField("icloud_id", NativeManager.GetICloudID());
        }
        form.AddField("platform", NativeManager.GetPlatformStringIdentity());
        form.AddField("token", PlayerProfile.GetPushToken());
        form.AddField("locale", Singleton<AppConfigManager>.Instance.GetLocaleString());
        form.AddField("version", Singleton<AppConfigManager>.Instance.AppVersion);

        form.AddField("vkId", PlayerProfile.GetVKUserId());
        form.AddField("vkMobileAccessToken", PlayerProfile.GetVKToken());
        form.AddField("vkMobileAccessSecret", PlayerProfile.GetVKSecret());
        form.AddField("vkCityId", PlayerProfile.GetVKCity());
        SendRequest("mobile/login", form, _callback);
    }

    protected override void ParceServerAnswer(string jsonResponce) {
        Debug.Log(" Login  response received");
        // This runs before parsing, so the old id is deleted and the current id saved even when
        // the answer cannot be read.
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            DeviceId.DeleteOldAppDeviceId();
            NativeManager.SaveICloudID(DeviceId.GetId());
        }
        
        try {            
            JSONObject responce = new JSONObject(jsonResponce);
            Singleton<AppConfigManager>.Instance.SetupRemoteConfigFromJson(jsonResponce);

            bool vkRequests = false;
            string serverKey = string.Empty;
            string supportId = string.Empty;
            if(responce.HasField("vkRequests")) {
                // vkRequests is true only when the value, cast to int, is exactly 1.
                vkRequests = ((int)responce.GetField("vkRequests").n == 1) ? true : false;
            }

            if(responce.HasField("adv")) {
                JSONObject jForceAdv = responce.GetField("adv");
                // ShowForce is only ever set to true here, so an adv of 0 leaves an earlier true
                // in place.
                if((int)jForceAdv.n == 1) {
                    Singleton<AppConfigManager>.Instance.ShowForce = true;
                }
            }

            if(responce.HasField("serverKey")) {
                serverKey = Utils.DecodeUTF(responce.GetField("serverKey").str);
            }

            // These five ad timing fields are read without a HasField check, unlike the optional
            // fields above.
            int advOffset = (int) responce.GetField("adv_offset").n;
            int periodicity = (int) responce.GetField("adv_period_no_review").n;
            int periodicityWithReview = (int) responce.GetField("adv_period_with_review").n;
            int advRest = (int) responce.GetField("adv_rest").n;
            int advAfterRestOffset = (int) responce.GetField("adv_after_rest_offset").n;
            
            Singleton<AppConfigManager>.Instance.ShowOffset = advOffset;
            // The period depends on whether the rate-app window has been shown. Once it has,
            // adv_period_with_review is used; before that, adv_period_no_review is used.
            Singleton<AppConfigManager>.Instance.ShowPeriodicity = (PlayerProfile.GetRateAppWindowShown() ? periodicityWithReview : periodicity);
            Singleton<AppConfigManager>.Instance.MaxInactivityForDelay = advRest;
            Singleton<AppConfigManager>.Instance.InactivityDelay = advAfterRestOffset;

            Singleton<SocialManager>.Instance.SocialLoginBonusGetted = (int)responce.GetField("gotvkbonus").n == 1;
            
            if (responce.HasField("servers"))
            {
                JSONObject jServers = responce.GetField("servers");
                Singleton<PlayerModelManager>.Instance.serverRoomsModel.SetupRooms(jServers.Print(false));
            }
            
            if (responce.HasField("support_id"))
            {
                supportId = responce.GetField("support_id").str;
            }

            JSONObject jPackages = responce.GetField("packages");
            // Each package is passed to InnapMng. coins arrives as a string and is parsed, so one
            // non-integer value fails the whole login.
            foreach(JSONObject jPackage in jPackages.list) {
                string code = jPackage.GetField("code").str;
                int coins = int.Parse(jPackage.GetField("coins").str);
                string profit = jPackage.GetField("profit").str;

                string discountId = string.Empty;
                if(jPackage.HasField("discount_id")) {
                    discountId = jPackage.GetField("discount_id").str;
                }

                InnapMng.OnPurchaseGettedInfo(code, coins, profit, discountId);
            }
            
            // This runs after every field has been read. serverKey and supportId stay empty when
            // the answer lacks them.
            Singleton<AppConfigManager>.Instance.SetupRemoteConfig(serverKey, supportId, vkRequests);
            // The order is configurations first, then player data, then social data.
            ParceConfigs(responce.GetField("configurations"));
            serverApiManager.ParsePlayerData(responce);
            serverApiManager.PaseSocialData(responce);
        }
        catch(Exception ex) {
            Debug.LogException(ex);
            // A parse that threw is reported as a failure.
            CallCallback(new ServerRequestArgs());
            return;
        }

        // This call is outside the try, so an exception thrown by the callback is not caught here
        // and cannot trigger a second, failed callback.
        CallCallback(new ServerRequestArgs(true, jsonResponce));
    }

    /// <summary>
    /// ParceConfigs catches its own exceptions, so a bad configurations block is logged but does
    /// not fail the login. A failure in SetupDefs also skips the staticServer step.
    /// </summary>
    private void ParceConfigs(JSONObject config)
    {
        try
        {
            Singleton<DefinitionsManager>.Instance.SetupDefs(config);
            if (config.HasField("staticServer"))
            {
                Singleton<AppConfigManager>.Instance.SetupStaticServer(config.GetField("staticServer").str);
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }
}
