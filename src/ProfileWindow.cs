/*
 * Displays the player's social profile: nickname, avatar, two group icons and a join-group offer
 * with a coin prize. OnShow subscribes the three buttons and calls ConfigureWindow.
 * ConfigureWindow resets the join UI, then updates it from an asynchronous group-membership check
 * and, when the player is authed, from an avatar lookup. Joining requests membership in two
 * groups, flags the join in SocialManager, refreshes social data and starts a coin grant that
 * keeps a loading popup up until a server sync completes. Exiting logs out of the social network
 * through the native layer and closes the window.
 */
using UnityEngine;

/// <summary>
/// Social profile window
/// </summary>
public class ProfileWindow : BaseWindow {

    [SerializeField]
    private GameObject _divJoinPrize;

    [SerializeField]
    private GameObject _divJoinCheck;

    [SerializeField]
    private UILabel _textJoinPrize;

    [SerializeField]
    private UILabel _nickname;

    [SerializeField]
    private UITexture _avatar;

    [SerializeField]
    private UIButton _btnJoin;

    [SerializeField]
    private UIButton _btnExit;

    [SerializeField]
    private UIButton _btnClose;

    [SerializeField]
    private UITexture _group1;

    [SerializeField]
    private UITexture _group2;

    //----------------------config-------------------------
    protected override void OnShow(BaseWindowOpenArgs args) {
        SubscribeToEvent(_btnJoin, _btnJoin.onClick, OnButtonJoin);
        SubscribeToEvent(_btnExit, _btnExit.onClick, OnButtonExit);
        SubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);

        ConfigureWindow();
    }

    protected override void OnHide() {
        UnSubscribeToEvent(_btnJoin, _btnJoin.onClick, OnButtonJoin);
        UnSubscribeToEvent(_btnExit, _btnExit.onClick, OnButtonExit);
        UnSubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
    }

    
    //----------------UI--------------
    
    private void OnButtonClose() {
        UIManager.Instance.HideWindow<ProfileWindow>(false);
    }

    private void OnButtonJoin() {
        // Both the main and the extra group are joined, but ConfigureWindow checks membership only
        // for the main group.
        NativeManager.vkJoinGroup(AppConfigManager.Instance.VKGroupId);
        NativeManager.vkJoinGroup(AppConfigManager.Instance.VKGroupIdExtra);
        UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.socialJoinedGroup);

        _btnJoin.SetInteractabale(false);
        _divJoinCheck.SetActive(true);

        // The flag must be set before HandleJoin, which reads it to hide the prize row.
        SocialManager.Instance.VKTriggerGroupJoined = true;
        HandleJoin();

        ServerAPIMng.Instance.getSocalVKRequest.GetAndHandleSocalVK(null, true);

        AddCoinsForJoin();

        _group1.mainTexture = null;
        _group2.mainTexture = null;

    }

    private void AddCoinsForJoin() {
        UIManager.Instance.ShowPopup<LoadingWindow>();
        // The salt is fetched first because RequestAddCoins takes it. The grant and the sync then
        // run as chained callbacks, and only the sync callback hides the loading popup.
        ServerAPIMng.Instance.getSaltRequest.GetSalt((salt) => {

            ServerAPIMng.Instance.addCoinsRequest.RequestAddCoins(AppConfigManager.Instance.remoteConfig.coins_join_group_vk, "group_join_vk", salt.salt, OnAddCoinsRequestDone);
        });
    }

    private void OnAddCoinsRequestDone(ServerRequestArgs args) {
        Debug.Log("Profile:OnAddCoinsRequestDone:" + args.jsonAnswer);

        ServerAPIMng.Instance.syncServerRequest.SyncServer(OnServerSyncRequestDone);
    }

    private void OnServerSyncRequestDone(ServerRequestArgs args) {
        UIManager.Instance.HidePopup<LoadingWindow>();
    }

    private void OnButtonExit() {
        NativeManager.vkExit();

        UIManager.Instance.HideWindow<ProfileWindow>(false);
    }

    private void HandleJoin() {
        _textJoinPrize.text = string.Format("+{0}", AppConfigManager.Instance.remoteConfig.coins_join_group_vk);
        // The prize text is always refreshed, but the row shows only while no join has been
        // flagged.
        _divJoinPrize.SetActive(!SocialManager.Instance.VKTriggerGroupJoined);
    }

    private void ConfigureWindow() {
        HandleJoin();

        _group1.mainTexture = null;
        _group2.mainTexture = null;

        // These defaults assume the player is not a member; the membership callback corrects them
        // once it returns.
        _btnJoin.SetInteractabale(true);
        _divJoinCheck.SetActive(false);

        _nickname.text = PlayerProfile.GetSocialPlayerName();

        NativeManager.vkCheckMemberGroup(AppConfigManager.Instance.VKGroupId, (r) => {
            _btnJoin.SetInteractabale(!r);
            _divJoinCheck.SetActive(r);

            // The prize stays hidden if the player is already a member or has joined through this
            // window.
            _divJoinPrize.SetActive(!r && !SocialManager.Instance.VKTriggerGroupJoined);

            var groups = AppConfigManager.Instance.remoteConfig.vkGroupsIcons;
            // The icons list may hold fewer than two entries. Each slot loads only if its index
            // exists, and a missing one keeps the null texture set above.
            if(groups.Count > 0) {
                SpriteRemoteManager.SetupRemoteSprite(groups[0], OnGroupImageLoded_1);
            }
            if(groups.Count > 1) {
                SpriteRemoteManager.SetupRemoteSprite(groups[1], OnGroupImageLoded_2);
            }
        });

        if(SocialManager.GetIsSocialAuthed()) {
            //load avatar
            HTTP.Request request = new HTTP.Request("get", string.Format("https://api.vkontakte.ru/method/getProfiles?uid={0}&fields=photo_medium", PlayerProfile.GetVKUserId()));
            request.Send(OnVkAvatarRequest);
        }
    }

    //-------------------------------Avatar load--------------------------
    private System.Collections.IEnumerator LoadPlayerAvatarVkontakte(string url) {
        // The photo URL comes from a JSON string value and is decoded before it is loaded.
        url = Utils.DecodeUTF(url);

        WWW www = new WWW(url);
        yield return www;
        _avatar.mainTexture = www.texture;
        _avatar.gameObject.SetActive(true);
    }

    private void OnGroupImageLoded_1(Sprite s, string url) {
        _group1.mainTexture = s.texture;
    }

    private void OnGroupImageLoded_2(Sprite s, string url) {
        _group2.mainTexture = s.texture;
    }

    private void OnVkAvatarRequest(HTTP.Request request) {
        if(request != null) {
            if(request.response != null) {
                try {
                    JSONObject obj = new JSONObject(request.response.Text);

                    JSONObject res = obj.GetField("response");
                    // Only the first entry of the response list is used; the break stops after one
                    // avatar coroutine starts. Any parse error is logged, and no avatar is loaded.
                    foreach(JSONObject ob in res.list) {
                        StartCoroutine(LoadPlayerAvatarVkontakte(ob.GetField("photo_medium").str));
                        break;
                    }
                } catch(System.Exception e) {
                    Debug.LogException(e);
                }
            }
        }
    }

}
