/*
 * Drives the end-of-round friend invite window: Show stores who opened it, ChooseType picks a
 * coins or mass reward, and OnShow switches the matching views and, for VK, starts polling for the
 * friends list. While that poll runs, Update counts the wait timer down and FetchFriends either
 * lays out up to five avatars or shows the error view. OnNext sends the invites through the
 * checked VK avatars or through the FB invite callback, grants the reward, counts the showing and
 * calls OnClose, which hides the window and opens the next one based on the sender.
 * DisableDelayed, Enable and FixedUpdate deactivate the GameObject a short delay after a hide is
 * requested.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndGameInviteFriendsController : Singleton<EndGameInviteFriendsController>
{
    public enum InviteType
    {
        forMass = 0,
        forCoins = 1
    }

    public enum SenderType
    {
        endRoundCoins = 0,
        endRoundMass = 1,
        freeCoins = 2,
        endRoundSimple = 3
    }

    /// <summary>
    /// Seconds the VK path waits for a non-empty friends list before forcing FetchFriends, which
    /// then shows the error view if the list is still empty.
    /// </summary>
    private const double _readyWaitTimeout = 4.0;
    /// <summary>
    /// Seconds between DisableDelayed and the actual SetActive(false) in LifeCycleFixedUpdate.
    /// </summary>
    private const float _iWinActiveTimeout = 0.3f;

    // ui save data
    private SenderType _sender;
    /// <summary>
    /// Recomputed by ChooseType on every OnShow; it picks the visible result view, is passed to
    /// InviteUser and FBInvite, and selects the reward branch in HandleEndVK and HandleEndFB.
    /// </summary>
    private InviteType _type;

    // ui references
    public GameObject _loadingDiv;
    public GameObject _errorDiv;
    public GameObject _avatarDiv;
    public GameObject _fakeAvatars;
    public GameObject _normalAvatars;

    // async load helpers
    private bool _friendsListFetched = false;
    /// <summary>
    /// Decremented only while the VK friends list has not been fetched.
    /// </summary>
    private double _readyWaitTimer = _readyWaitTimeout;

    // res views
    public GameObject _divCoinsCase;
    public GameObject _divMassCase;
    public Text _coinsInfoText;

    // animation
    private int _windowShow = Animator.StringToHash("ShowWindow");
    private int _windowHide = Animator.StringToHash("HideWindow");
    public Animator _animator;

    /// <summary>
    /// The FB callback needs at least this many sent requests; for example, with 2 sent the
    /// notification appears and the window stays open.
    /// </summary>
    public static int MinFBFriendsInvite = 3;
    /// <summary>
    /// The coin text multiplies this by five on VK, so a value of 1 shows "5" there and "1"
    /// elsewhere.
    /// </summary>
    public static int CoinsForFriend = 1;

    private float _iWinActiveTimeRemaining = _iWinActiveTimeout;
    /// <summary>
    /// Cleared by DisableDelayed to start the countdown; set again by Enable or when the countdown
    /// deactivates the object.
    /// </summary>
    private bool _iWinActiveActive = true; //true in case active false in other case

    /// <summary>
    /// The mass reward is offered only while CanStartWithMass400 is false and only to the
    /// endRoundMass sender; every other case invites for coins.
    /// </summary>
    private void ChooseType()
    {
        //we have to invite user for coins because of we started with 400 already
        if (PlayerProfile.CanStartWithMass400)
        {
            _type = InviteType.forCoins;
            return;
        }

        //else we give him mass if he was whipped
        _type = (_sender == SenderType.endRoundMass) ? InviteType.forMass : InviteType.forCoins;
    }

    /// <summary>
    /// Reads _sender through ChooseType, so Show assigns it before calling this.
    /// </summary>
    private void OnShow()
    {
        // change bg & avatar container based on social
        _fakeAvatars.SetActive(SocialManager.IsFacebook());
        _normalAvatars.SetActive(SocialManager.IsVkontakte());

        // coins or mass
        ChooseType();
        _divCoinsCase.SetActive(_type == InviteType.forCoins);
        _divMassCase.SetActive(_type == InviteType.forMass);

        // set coins text price
        LangStorage.Translate("[endGameInviteFriends_freeCoins_descBot_p1]", (s) =>
        {
            if (SocialManager.IsVkontakte())
            {
                _coinsInfoText.text = s.Replace("#r", string.Format("{0}", (CoinsForFriend * 5)));
            }
            else
            {
                _coinsInfoText.text = s.Replace("#r", string.Format("{0}", CoinsForFriend));
            }
        });

        // If neither check is true, friend loading does not start and both avatar containers stay
        // hidden.
        if (SocialManager.IsVkontakte())
        {
            StartLoadingFriends();
        }

        if (SocialManager.IsFacebook())
        {
            ShowFakeFriends();
        }
    }

    public List<FriendInviteAvatar> _avatarObjects = new List<FriendInviteAvatar>();

    private void ShowFakeFriends()
    {
    }

    /// <summary>
    /// Hides every avatar, shows the loading view, clears the fetched flag and restarts the timer,
    /// so HandleTimeoutTimer resumes polling on the next frame.
    /// </summary>
    private void StartLoadingFriends()
    {
        // 1.set no active

        foreach (FriendInviteAvatar avatar in _avatarObjects)
        {
            avatar.ResetAndHideAvatar();
        }

        ShowInfoMsg(false);
        _friendsListFetched = false;
        ResetTimeoutTimer();
    }

    private void ResetTimeoutTimer()
    {
        _readyWaitTimer = _readyWaitTimeout;
    }

    /// <summary>
    /// Called each frame. Before the timeout it fetches only once friends appear; after it, the
    /// fetch is forced. For example, 4.0 seconds at 60 fps gives about 240 polling frames.
    /// </summary>
    private void HandleTimeoutTimer()
    {
        if (SocialManager.IsVkontakte())
        {
            if (!_friendsListFetched)
            {
                _readyWaitTimer -= Time.deltaTime;
                if (_readyWaitTimer > 0)
                {
                    CheckFriendsList();
                }
                else
                {
                    CheckFriendsList(true);
                }
            }
        }
    }

    /// <summary>
    /// With timeout false, nothing happens until the list is non-empty; with timeout true,
    /// FetchFriends runs anyway and shows the error view for an empty list.
    /// </summary>
    private void CheckFriendsList(bool timeout = false)
    {
        if (timeout)
        {
            FetchFriends();
        }
        else
        {
            var fList = SocialManager.GetFriendsToInvite();
            if (fList.Length > 0)
            {
                FetchFriends();
            }
        }
    }

    private void FetchFriends()
    {
        // Set before the result is checked, so polling stops even when the list is empty.
        _friendsListFetched = true;
        var fList = SocialManager.GetFriendsToInvite();
        if (fList.Length > 0)
        {
            HandleAvatars(fList);
            _loadingDiv.SetActive(false);
            _errorDiv.SetActive(false);
        }
        else
        {
            ShowInfoMsg(true);
        }
    }

    /// <summary>
    /// Fills avatars in list order and stops at five, then places the filled ones by count on
    /// symmetric x offsets in steps of 115. For example, 3 friends give 0, -230 and 230, so odd
    /// counts keep the first avatar in the centre.
    /// </summary>
    private void HandleAvatars(SocialManager.FriendInfo[] fi_)
    {
        int c = 0;
        foreach (var item in fi_)
        {
            _avatarObjects[c].SetupAvatar(item);
            ++c;
            if (c >= 5)
                break;
        }

        switch (c)
        {
            case 1:
                {
                    _avatarObjects[0].SetPosition(0);
                }
                break;
            case 2:
                {
                    _avatarObjects[0].SetPosition(-115);
                    _avatarObjects[1].SetPosition(115);
                }
                break;
            case 3:
                {
                    _avatarObjects[0].SetPosition(0);
                    _avatarObjects[1].SetPosition(-230);
                    _avatarObjects[2].SetPosition(230);
                }
                break;
            case 4:
                {
                    _avatarObjects[0].SetPosition(-115);
                    _avatarObjects[1].SetPosition(115);
                    _avatarObjects[2].SetPosition(-345);
                    _avatarObjects[3].SetPosition(345);
                }
                break;
            case 5:
                {
                    _avatarObjects[0].SetPosition(0);
                    _avatarObjects[1].SetPosition(230);
                    _avatarObjects[2].SetPosition(-230);
                    _avatarObjects[3].SetPosition(460);
                    _avatarObjects[4].SetPosition(-460);
                }
                break;
        }
    }

    /// <summary>
    /// true shows the error view and hides the loading view; false does the opposite.
    /// </summary>
    private void ShowInfoMsg(bool error)
    {
        _loadingDiv.SetActive(!error);
        _errorDiv.SetActive(error);
    }

    #region Monobeh staff

    private void Update()
    {
        HandleTimeoutTimer();
    }

    #endregion Monobeh staff

    /// <summary>
    /// End-round senders go to the result window and freeCoins goes to StartGameWindow;
    /// endRoundSimple only hides.
    /// </summary>
    public void OnClose()
    {
        Hide();

        switch (_sender)
        {
            case SenderType.endRoundCoins:
            case SenderType.endRoundMass:
                {
                    Singleton<SocialInviteManager>.Instance.ShowResultWindow();
                    break;
                }
            case SenderType.freeCoins:
                {
                    UIManager.Instance.ShowWindow<StartGameWindow>();
                    break;
                }
        }
    }

    /// <summary>
    /// Does nothing until a fetch has finished. An empty list asks SocialManager for a new list and
    /// restarts polling; otherwise the avatars are laid out again.
    /// </summary>
    public void OnRefresh()
    {
        if (_friendsListFetched)
        {
            var fList = SocialManager.GetFriendsToInvite();
            if (fList.Length <= 0)
            {
                SocialManager.RequestFriendList();
                StartLoadingFriends();
            }
            else
            {
                FetchFriends();
            }
        }
    }

    public void OnNext()
    {
        if (SocialManager.IsVkontakte())
        {
            HandleEndVK();
        }
        else
        {
            HandleEndFB();
        }
    }

    /// <summary>
    /// Bumps the profile counter for coin or mass showings; endRoundSimple counts nothing.
    /// </summary>
    private void HandleShowCounter()
    {
        switch (_sender)
        {
            case SenderType.endRoundCoins:
            case SenderType.freeCoins:
                {
                    PlayerProfile.AddSocialInviteCoinsShowdTime();
                    break;
                }
            case SenderType.endRoundMass:
                {
                    PlayerProfile.AddSocialInviteMassShowdTime();
                    break;
                }
            case SenderType.endRoundSimple:
                {
                    return;
                }
        }
    }

    public void HandleEndVK()
    {
        // Counted before any invite is sent, so it is counted even when no avatar is checked.
        HandleShowCounter();

        int counter = 0;
        foreach (var item in _avatarObjects)
        {
            // Only avatars that are both checked and filled with a user are invited.
            if (item.GetIsChecked() && item._userSetted)
            {
                SocialInviteManager.InviteUser(item._userInfo, _type);
                ++counter;
            }
        }

        switch (_type)
        {
            case InviteType.forMass:
                {
                    // One invite is enough to unlock the mass start.
                    if (counter > 0)
                        PlayerProfile.CanStartWithMass400 = true;

                    break;
                }
            case InviteType.forCoins:
                {
                    // Receives the number of users invited; for example, 3 checked avatars give
                    // HandleCoinsForFriends(3).
                    SocialInviteManager.HandleCoinsForFriends(counter);
                    break;
                }
        }
        OnClose();
    }

    public void HandleEndFB()
    {
        // Coins are granted for the accepted count real. The threshold is checked against all. The
        // show counter and close run only on the success branch.
        Singleton<FBShareMng>.Instance.FBInvite(_type, (all, real) =>
            {
                /*
                            * all             - все отправленные запросы на получение игры
                            * real            - фактические пользователи, которые прняли запрос
                            */
                if (all <= 0)
                {
                    // Nothing was sent, so the window closes without a reward or a counter bump.
                    OnClose();
                }
                else if (all < MinFBFriendsInvite)
                {
                    UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.fbNotEnouthUserInvited);
                }
                else
                {
                    Debug.Log("HandleEndFB real: " + real);
                    switch (_type)
                    {
                        case InviteType.forMass:
                            {
                                PlayerProfile.CanStartWithMass400 = true;
                                break;
                            }
                        case InviteType.forCoins:
                            {
                                SocialInviteManager.HandleCoinsForFriends(real);
                                break;
                            }
                    }

                    HandleShowCounter();
                    OnClose();
                }
            });
    }

    public void ToInitState()
    {
        // Jumps to the end of the hide animation, so the window starts in its hidden pose at once.
        _animator.Play(_windowHide, 0, 1f);
    }

    public void Show(SenderType s_)
    {
        _sender = s_;
        OnShow();
        // Plays the show animation from almost its start after the views have been prepared.
        _animator.Play(_windowShow, 0, 0.00001f);
    }

    public void Hide()
    {
        _animator.Play(_windowHide, 0, 0.00001f);
    }

    public bool IsWinActive()
    {
        return gameObject.activeInHierarchy;
    }

    void FixedUpdate()
    {
        LifeCycleFixedUpdate();
    }

    /// <summary>
    /// Only arms the countdown if the object is active; Enable cancels a pending deactivation.
    /// </summary>
    public void DisableDelayed()
    {
        if (gameObject.GetActive())
        {
            _iWinActiveTimeRemaining = _iWinActiveTimeout;
            _iWinActiveActive = false;
        }
    }

    public void Enable()
    {
        _iWinActiveActive = true;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Once the countdown reaches zero, it deactivates the object and resets the flag, so this
    /// happens once for each DisableDelayed.
    /// </summary>
    void LifeCycleFixedUpdate()
    {
        if (!_iWinActiveActive)
        {
            _iWinActiveTimeRemaining -= Time.fixedDeltaTime;
            if (_iWinActiveTimeRemaining <= 0.0f)
            {
                gameObject.SetActive(false);
                _iWinActiveActive = true;
            }
        }
    }

    public void DebugT1()
    {
        // Opens InviteFriendsWindow with the coin invite type passed as an integer argument.
        UIManager.Instance.ShowWindow<InviteFriendsWindow>(new BaseWindowOpenArgsInteger((int)InviteFriendsWindow.InviteType.forCoins));
    }
}
