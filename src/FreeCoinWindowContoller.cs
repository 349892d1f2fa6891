/*
 * Drives a free-coins window that offers coins for watching a rewarded ad or for inviting friends.
 * Show refreshes both offers before playing the show animation, and Update re-polls ad
 * availability every half second while the object is active. A successful ad grants the current ad
 * price and then counts the view, which lowers later prices. DisableDelayed and
 * LifeCycleFixedUpdate share a flag and timer that deactivate the object 0.3 seconds later, and
 * Enable cancels that.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeCoinWindowContoller : Singleton<FreeCoinWindowContoller>
{
  public static int CoinsForAds = 3;
  public static int CoinsLimitForAds = 2;


  /// <summary>
  /// Reward drops after five counted views: counts 0 through 4 give CoinsForAds (3), and 5 or more
  /// give CoinsLimitForAds (2).
  /// </summary>
  public static int GetAdsPrice()
  {
    if (PlayerProfile.GetFreeCoinsAdsShowdTime() < 5)
    {
      return CoinsForAds;
    }
    return CoinsLimitForAds;
  }

  #region Inspector

  public Animator _animator;

  public Button _buttonAds;
  public Button _buttonInvite;
  public GameObject _adsNotReady;
  public GameObject _inviteNotReady;

  public GameObject _adsPriceObj;
  public GameObject _invitePriceObj;
  public Text _adsPriceText;
  public Text _invitePriceText;

  #endregion

  private int _windowShow = Animator.StringToHash("ShowWindow");
  private int _windowHide = Animator.StringToHash("HideWindow");

  private const float _adsCheckTimeout = 0.5f;
  private float _adsCheckTimer = _adsCheckTimeout;
  
  private const float _iWinActiveTimeout = 0.3f;
  private float _iWinActiveTimeRemaining = _iWinActiveTimeout;
  private bool _iWinActiveActive = true;

  public void HandleCheckInvite()
  {
    bool invite = SocialInviteManager.CanShowInviteCoins();

    _inviteNotReady.SetActive(!invite);
    _buttonInvite.interactable = invite;

    if (SocialInviteManager.VkLimit_FriendsInviteCoins > 0)
    {
      _invitePriceObj.SetActive(true);
      // Shown reward is per-friend coins times 5 times the remaining limit; with 10 per friend and
      // a limit of 2, the label reads +100.
      _invitePriceText.text = string.Format("+{0}", EndGameInviteFriendsController.CoinsForFriend * 5 * SocialInviteManager.VkLimit_FriendsInviteCoins);
    }
    else
    {
      _invitePriceObj.SetActive(false);
    }
  }

  public void HandleCheckAds()
  {
    bool ready = AdsManager.GetIsAvalibleForCoins();
    _adsNotReady.SetActive(!ready);
    _buttonAds.interactable = ready;


    // Resetting here means the Update countdown restarts after every check, including checks
    // triggered by OnShow or an ad callback.
    _adsCheckTimer = _adsCheckTimeout;

    _adsPriceText.text = string.Format("+{0}", GetAdsPrice());
  }

  void Update()
  {
    _adsCheckTimer -= Time.deltaTime;
    if (_adsCheckTimer < 0)
    {
      HandleCheckAds();
    }
  }


  void OnShow()
  {
    HandleCheckInvite();
    HandleCheckAds();
  }


  public void OnInvite()
  {
    Hide();
    if (SocialManager.GetIsSocialAuthed())
    {
      UIManager.Instance.ShowWindow<InviteFriendsWindow>(new BaseWindowOpenArgsInteger((int)InviteFriendsWindow.InviteType.forCoins));
    }
    else
    {
      UIManager.Instance.ShowWindow<NoSocialWindow>();
    }
  }

  public void OnAds()
  {
    AdsManager.Instance.ShowUnityAdsForMoney((bool success) =>
    {
      if (success)
      {
        // Price is read before the view is counted, so the fifth view still pays 3 and only the
        // sixth pays 2.
        SocialInviteManager.HandleAdsCoins(GetAdsPrice());
        UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.freeCoinsAdsAdded, null);
        PlayerProfile.AddFreeCoinsAdsShowdTime();
      }
      else
      {
        UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.freeCoinAdsNotAdeed, null);
      }

      HandleCheckAds();
    });
  }

  public void OnClose()
  {
    Hide();
    UIManager.Instance.ShowWindow<StartGameWindow>();
  }

  #region state

  public void ToInitState()
  {
    // Normalized time 1 jumps straight to the end of the hide animation, so the window starts
    // hidden without visibly animating.
    _animator.Play(_windowHide, 0, 1f);
  }

  public void Show()
  {
    OnShow();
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

  #endregion state

  #region lifecycle

  void FixedUpdate()
  {
    LifeCycleFixedUpdate();
  }

  public void DisableDelayed()
  {
    // Only an active object starts the countdown, because FixedUpdate does not run on an inactive
    // object.
    if (gameObject.GetActive())
    {
      _iWinActiveTimeRemaining = _iWinActiveTimeout;
      _iWinActiveActive = false;
    }
  }

  public void Enable()
  {
    // Setting the flag cancels a pending delayed disable before its timer runs out.
    _iWinActiveActive = true;
    gameObject.SetActive(true);
  }

  private void LifeCycleFixedUpdate()
  {
    if (!_iWinActiveActive)
    {
      _iWinActiveTimeRemaining -= Time.fixedDeltaTime;
      if (_iWinActiveTimeRemaining <= 0)
      {
        gameObject.SetActive(false);
        _iWinActiveActive = true;
      }
    }
  }

  #endregion lifecycle
}
