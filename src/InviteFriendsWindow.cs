/*
 * Lets the player invite up to five social friends, either for a mass bonus or for coins, as
 * chosen by the integer open argument. Awake spawns five item slots once. Each show resets them
 * and shows a loading state, while Update polls SocialManager and fills the slots once friends
 * appear or after a four-second timeout. Next invites every filled slot. In the coin case it then
 * requests a salt, adds coins per invited friend, syncs with the server and closes; in the mass
 * case it sets a profile flag and closes.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Invite friends window
/// </summary>
public class InviteFriendsWindow : BaseWindow
{
    public enum InviteType
    {
        forMass = 0,
        forCoins = 1,
    }

    /// <summary>
    /// Seconds Update waits for a friend list before showing whatever is available.
    /// </summary>
    private const double WAIT_TIMEOUT = 4.0;

    [SerializeField] GameObject _itemPrefab;
    [SerializeField] UIGrid _itemGrid;
    [SerializeField] UIButton _closeButton;
    [SerializeField] UIButton _refreshButton;
    [SerializeField] UIButton _nextButton;
    [SerializeField] UILabel _coinsPrize;

    [SerializeField] GameObject _divCoinsCase;
    [SerializeField] GameObject _divMassCase;

    [SerializeField] GameObject _errorDiv;
    [SerializeField] GameObject _loadingDiv;

    InviteType _type;

    bool _friendsListFetched;
    List<InviteFriendsWindowItem> _avatars = new List<InviteFriendsWindowItem>();

    double _readyWaitTimer = WAIT_TIMEOUT;

    /// <summary>
    /// The slots are created before base.Awake runs, and the count of five matches the cap in
    /// HandleAvatars.
    /// </summary>
    public override void Awake()
    {
        for (int i = 0; i < 5; i++)
        {
            var o = _itemPrefab.Spawn(_itemGrid.transform);
            o.transform.localScale = new Vector3(1, 1, 1);
            var c = o.GetComponent<InviteFriendsWindowItem>();
            c.Reset();
            _avatars.Add(c);
        }
        _itemGrid.enabled = true;
        base.Awake();
    }

	protected override void OnShow(BaseWindowOpenArgs args)
	{
	    SubscribeToEvent(_closeButton, _closeButton.onClick, OnButtonClose);
	    SubscribeToEvent(_refreshButton, _refreshButton.onClick, OnButtonRefresh);
	    SubscribeToEvent(_nextButton, _nextButton.onClick, OnButtonNext);

	    {
	        InviteType t;
	        // Missing arguments or any other args type fall back to the coins case and log an
	        // error; an integer 0 means mass and 1 means coins.
	        if (args == null || args.GetType() != typeof(BaseWindowOpenArgsInteger))
	        {
	            t = InviteType.forCoins;
	            Debug.LogError("InviteFriendsWindow invalid args type");
	        }
	        else
	        {
	            t = (InviteType)(((BaseWindowOpenArgsInteger)args).IntParam);
	        }

	        _type = t;

	        _divCoinsCase.SetActive(_type == InviteType.forCoins);
	        _divMassCase.SetActive(_type == InviteType.forMass);

	        // Shows the coin prize for five invites; for example, 20 coins per invite shows 100.
	        _coinsPrize.text =
	            string.Format("{0}", AppConfigManager.Instance.remoteConfig.coins_for_invite*5);
	    }

	    StartLoadingFriends();

		HandleShowCounter();
	}

	/// <summary>
	/// Puts the window back into its waiting state. Clearing _friendsListFetched makes
	/// HandleTimeoutTimer poll again on each Update with a fresh four-second timer.
	/// </summary>
	void StartLoadingFriends()
	{
	    for (int i = 0; i < _avatars.Count; i++)
	    {
	        _avatars[i].Reset();
	    }
        NGUITools.SetActive(_loadingDiv, true);
	    NGUITools.SetActive(_nextButton.gameObject, false);
	    NGUITools.SetActive(_refreshButton.gameObject, false);

	    ShowErrorMsg(false);

	    ResetTimeoutTimer(); 
	    _friendsListFetched = false;
	}

	protected override void OnHide()
	{
	    UnSubscribeToEvent(_closeButton, _closeButton.onClick, OnButtonClose);
	    UnSubscribeToEvent(_refreshButton, _refreshButton.onClick, OnButtonRefresh);
	    UnSubscribeToEvent(_nextButton, _nextButton.onClick, OnButtonNext);
	}

    /// <summary>
    /// Fills slots in list order and stops after five; with fewer friends, the remaining slots stay
    /// reset and Next skips them.
    /// </summary>
    void HandleAvatars(SocialManager.FriendInfo[] fi_)
    {
        int q = 0;
        foreach (var f in fi_)
        {
            _avatars[q].SetupAvatar(f);
            q++;
            if (q >= 5)
                break;
        }
    }
    void ResetTimeoutTimer()
    {
        _readyWaitTimer = WAIT_TIMEOUT;
    }

    void OnButtonClose()
    {
        UIManager.Instance.HideWindow<InviteFriendsWindow>();
    }

    /// <summary>
    /// Does nothing while the list is still loading. If friends are already available it fills the
    /// slots at once; otherwise it asks SocialManager for a new list and starts waiting again.
    /// </summary>
    void OnButtonRefresh()
    {
        if(_friendsListFetched)
        {
            if(SocialManager.GetFriendsToInvite(false).Length > 0)
            {
                FetchFriends();
            }
            else
            {
                SocialManager.RequestFriendList();
                StartLoadingFriends();
            }
        }
    }

    void OnButtonNext()
    {
        int invitedCount = 0;
        foreach(var a in _avatars)
        {
            if (a.UserSeted)
            {
                InviteUser(a.UserInfo, _type);
                invitedCount++;
            }
        }

		// The notification is shown even when no slot was filled.
		UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.socialInvited, null);

        switch(_type)
        {
            case InviteType.forMass:
                // With no invites, the mass window stays open and the profile flag is left
                // unchanged.
                if(invitedCount > 0)
                {
                    PlayerProfile.CanStartWithMass400 = true;
                    OnButtonClose();
                }
                break;
            case InviteType.forCoins:
                HandleCoinsForFriends(invitedCount);
                break;
        }
    }

	void HandleShowCounter()
	{
		switch(_type)
		{
			case InviteType.forCoins:
				PlayerProfile.AddSocialInviteCoinsShowdTime();
				break;
			case InviteType.forMass:
				PlayerProfile.AddSocialInviteMassShowdTime();
				break;
		}
	}

    /// <summary>
    /// Called each frame from Update. Once a list has been fetched, the timer stops counting until
    /// StartLoadingFriends clears the flag.
    /// </summary>
    void HandleTimeoutTimer()
    {
        if(_friendsListFetched == false)
        {
            _readyWaitTimer -= Time.deltaTime;
            if(_readyWaitTimer > 0)
            {
                CheckFriendsList();
            }
            else
            {
                CheckFriendsList(true);
            }
        }
    }

    /// <summary>
    /// Перевіряємо дані
    /// timeout - якщо таймаут час, то просто беремо дані та показуємо їх
    /// у протилежному випадку чекаємо на прийом даних
    /// якщо вони прийшли - показуємо їх
    /// </summary>
    /// <param name="timeout"></param>
    void CheckFriendsList(bool timeout = false)
    {
        // On timeout it fetches whatever the list holds, and an empty list shows the error panel.
        if (timeout)
        {
            FetchFriends();
            return;
        }

        if(SocialManager.GetFriendsToInvite(false).Length > 0)
        {
            FetchFriends();
        }
    }

    /// <summary>
    /// Leaves the loading state and shows Next and Refresh whether or not any friends were found.
    /// </summary>
    void FetchFriends()
    {
        NGUITools.SetActive(_loadingDiv, false);
        NGUITools.SetActive(_nextButton.gameObject, true);
        NGUITools.SetActive(_refreshButton.gameObject, true);

        _friendsListFetched = true;
        var f = SocialManager.GetFriendsToInvite(false);
        if (f.Length > 0)
        {
            HandleAvatars(f);
            _errorDiv.SetActive(false);
        }
        else
        {
            ShowErrorMsg(true);
        }
    }

    void ShowErrorMsg(bool error)
    {
        _itemGrid.gameObject.SetActive(!error);
        _errorDiv.SetActive(error);
    }

    void Update()
    {
        HandleTimeoutTimer();
    }

    /// <summary>
    /// Coins added equal the invited count times coins_for_invite; for example, 3 friends at 20
    /// gives 60. The loading popup stays up until the later sync completes, which hides it and
    /// closes the window.
    /// </summary>
    void HandleCoinsForFriends(int friendsCouns_)
    {
        UIManager.Instance.ShowPopup<LoadingWindow>();

        int coinsForFriend = AppConfigManager.Instance.remoteConfig.coins_for_invite;

        ServerAPIMng.Instance.getSaltRequest.GetSalt(
            delegate(GetSaltServerRequestArgs salt)
            {
                    ServerAPIMng.Instance.addCoinsRequest.RequestAddCoins(friendsCouns_ * coinsForFriend, "invite", salt.salt, OnAddCoinsRequestDone);
            }
            );
    }

    void OnAddCoinsRequestDone(ServerRequestArgs args)
    {
        Debug.Log("Invite:OnAddCoinsRequestDone:" + args.jsonAnswer);
        ServerAPIMng.Instance.syncServerRequest.SyncServer(this.OnServerSyncRequestDone);
    }

    void OnServerSyncRequestDone(ServerRequestArgs args)
    {
        UIManager.Instance.HidePopup<LoadingWindow>();

        OnButtonClose();
    }

    /// <summary>
    /// If the VK social info has not been parsed yet, a server sync runs first and its callback
    /// sends the invite; otherwise the invite is sent at once.
    /// </summary>
    void InviteUser(SocialManager.FriendInfo i_, InviteType t_)
    {

        if (!VKShareMng.VkSocialInfoParsed)
        {
            ServerAPIMng.Instance.syncServerRequest.SyncServer(v => { VKShareMng.HandleInviteVKUser(i_, t_); });
        }

        else
        {
            VKShareMng.HandleInviteVKUser(i_, t_);
        }
    }
}
