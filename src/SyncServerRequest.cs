/*
 * Refreshes player, social, room and shop state from mobile/sync. SyncServer refuses to run while
 * no serverKey is stored. The answer updates SocialManager flags, rebuilds the rooms when servers
 * is present, registers every package with InnapMng again, and ends with
 * ServerAPIMng.ParsePlayerData. Any exception yields a default failed result.
 */
using System;
using UnityEngine;

public class SyncServerRequest : BaseServerRequest<ServerRequestArgs> {

    public SyncServerRequest(ServerAPIMng serverApiManager) : base(serverApiManager) {

    }

    public void SyncServer(Action<ServerRequestArgs> _callback = null) {
        // An empty serverKey aborts the call after logging an error, and the callback is never
        // called in that case.
        if(string.IsNullOrEmpty(Singleton<AppConfigManager>.Instance.serverKey)) {
            Debug.LogError("Try SyncServerRequest before Login!!!");
            return;
        }

        WWWForm form = GetBaseForm();
        form.AddField("version", Singleton<AppConfigManager>.Instance.AppVersion);
        form.AddField("vkId", PlayerProfile.GetVKUserId());
        form.AddField("vkMobileAccessToken", PlayerProfile.GetVKToken());
        form.AddField("vkMobileAccessSecret", PlayerProfile.GetVKSecret());
        form.AddField("vkCityId", PlayerProfile.GetVKCity());
        SendRequest("mobile/sync", form, _callback);
    }

    protected override void ParceServerAnswer(string jsonResponce) {
        try {
            Debug.Log("### mobile/sync: " + jsonResponce);

            JSONObject responce = new JSONObject(jsonResponce);
            // gotvkbonus is read without a check and always overwrites its flag. gotvkjoingroup
            // updates its flag only when present and otherwise leaves the earlier value.
            Singleton<SocialManager>.Instance.SocialLoginBonusGetted = (int)responce.GetField("gotvkbonus").n == 1;
            if (responce.HasField("gotvkjoingroup"))
            {
                Singleton<SocialManager>.Instance.VKTriggerGroupJoined = (int) responce.GetField("gotvkjoingroup").n == 1;
            }

            if (responce.HasField("servers"))
            {
                JSONObject jServers = responce.GetField("servers");
                Singleton<PlayerModelManager>.Instance.serverRoomsModel.SetupRooms(jServers.Print(false));
            }

            JSONObject jPackages = responce.GetField("packages");
            // Packages are parsed as in the login path: coins is a string parsed to int, and
            // discount_id is optional with an empty default.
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

            // Player data is parsed last, so if anything above throws, the player state is left as
            // it was and the callback reports failure.
            serverApiManager.ParsePlayerData(responce);
            CallCallback(new ServerRequestArgs(true, jsonResponce));
        }
        catch(Exception ex) {
            Debug.LogException(ex);
            CallCallback(new ServerRequestArgs());
        }
    }
}
