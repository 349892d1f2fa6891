/*
 * Shows and hides a discount purchase window, limits how often it appears, and fills its purchase
 * items from the app config's innap list. Show records which screen opened it, stamps the matching
 * shown-time in the player profile, and then fills prices either straight away or after a login
 * info request when innap info is not yet loaded. Purchase results reach it through the static
 * callbacks, which act only while the window's object is active. OnClose uses the stored sender to
 * choose the next window. DisableDelayed and the fixed-step countdown deactivate the object
 * shortly after a hide starts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DiscountWindowController : Singleton<DiscountWindowController>
{
    /// <summary>
    /// Set by Show before OnShow runs; both OnShow and OnClose branch on it.
    /// </summary>
    private ShopWindowController.SenderType _sender;
    public Animator _animator;

    private int _windowShow = Animator.StringToHash("ShowWindow");
    private int _windowHide = Animator.StringToHash("HideWindow");

    public List<ShopWindowController.InnapObjectPair> _innaps = new List<ShopWindowController.InnapObjectPair>();

    /// <summary>
    /// 24*60*60 = 86400, compared against differences of the profile's time values.
    /// </summary>
    const int day = 24 * 60 * 60;

    /// <summary>
    /// Both cooldown checks below also require this shared static flag, so a false value blocks the
    /// window from every source.
    /// </summary>
    public static bool CanShow = false;
    public static bool CanShowAfterRound()
    {
        // After-round and shop openings keep separate timestamps, so showing from one source does
        // not start the other's cooldown.
        return CanShow && PlayerProfile.GetCurrentTime() - PlayerProfile.GetDiscountShownTimeRound() >= day;
    }

    public static bool CanShowBeforeShop()
    {
        return CanShow && PlayerProfile.GetCurrentTime() - PlayerProfile.GetDiscountShownTimeShop() >= day;
    }

    public static void OnPurchaseSucceded()
    {
        if (Singleton<DiscountWindowController>.Instance.IsWinActive())
        {
            UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapSucceded, null);
            // Passing true routes OnClose to the sender's follow-up window instead of back to the
            // shop.
            Singleton<DiscountWindowController>.Instance.OnClose(true);
        }
    }

    public static void OnPurchaseFailed()
    {
        if (Singleton<DiscountWindowController>.Instance.IsWinActive())
        {
            UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapFailed, null);
        }
    }

    public void OnInnap(ShopWindowController.VisualInnapType t_)
    {
        // Casts the visual type straight to the SKU type, so the two enums must share numeric
        // values.
        InnapMng.ProcessBuy((InnapMng.InnapSKUType)t_);
    }

    void OnShow()
    {
        switch (_sender)
        {
            case ShopWindowController.SenderType.afterRound:
                PlayerProfile.SetDiscountShownTimeRound();
                break;
            default:
                PlayerProfile.SetDiscountShownTimeShop();
                break;
        }

        // Clears every item before refilling, so items with no matching config entry stay reset.
        ResetInnapInfo();

        if (!InnapMng.InnapInfoGetted)
        {
            // The callback ignores its success flag and fills from whatever AppConfigManager.Innaps holds.
            ServerAPIMng.Instance.loginRequest.RequestLoginInfo((ServerRequestArgs v) =>
            {
                FillInnapInfo();
            });
        }
        else
        {
            FillInnapInfo();
        }
    }

    public void ResetInnapInfo()
    {
        foreach (ShopWindowController.InnapObjectPair pair in _innaps)
        {
            pair._item.Reset();           
        }
    }


    public void FillInnapInfo()
    {
        foreach (var pair in Singleton<AppConfigManager>.Instance.Innaps)
        {
            foreach (var item in _innaps)
            {
                // Types from two enums are compared by integer value; the break means only the
                // first item with a given type is filled.
                if((int)item._type == (int)pair._type)
                {
                    item._item.SetupInfo(pair._coins, pair._benefit, pair._price);
                    // An old price is shown only when the config entry names a discount id.
                    if(pair._discountId.Length > 0)
                    {
                        item._item.SetupOldPrice(InnapMng.GetInnapPrice(pair._discountId));
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// After-round always goes to the result window. Other senders go back to the shop on close,
    /// and to their own screen on a buy. A buy from any sender not listed below opens nothing after
    /// the hide.
    /// </summary>
    public void OnClose(bool onBuy = false)
    {
        Hide();
        if (_sender == ShopWindowController.SenderType.afterRound)
        {
            Singleton<SocialInviteManager>.Instance.ShowResultWindow();
        }
        else
        {
            if (onBuy)
            {
                if (_sender == ShopWindowController.SenderType.mainMenu)
                {
                    UIManager.Instance.ShowWindow<StartGameWindow>();
                }
                if (_sender == ShopWindowController.SenderType.buyAvatars)
                {
                    UIManager.Instance.ShowWindow<InventoryWindow>(new InventoryWindowOpenArgs(InventoryWindow.InventoryWindowShowState.Avatars));
                }
                if (_sender == ShopWindowController.SenderType.buyVip)
                {
                    UIManager.Instance.ShowWindow<VipWindow>();
                }
            }
            else
            {
                UIManager.Instance.ShowWindow<ShopWindow>();
            }
        }
    }

    public void ToInitState()
    {
        // Normalized time 1 jumps to the end of the hide clip, putting the window in its hidden
        // pose without playing the animation.
        _animator.Play(_windowHide, 0, 1);
    }

    public void Show(ShopWindowController.SenderType t_)
    {
        _sender = t_;
        OnShow();
        // Starts the clip at its very beginning; Show sets the sender first so OnShow stamps the
        // right timestamp.
        _animator.Play(_windowShow, 0, 0.00001f);
    }

    public void Hide()
    {
        _animator.Play(_windowHide, 0, 0.00001f);
    }

    const float _iWinActiveTimeout = .3f;
    float _iWinActiveTimeRemaining = _iWinActiveTimeout;
    bool _iWinActiveActive = true;

    public bool IsWinActive()
    {
        return gameObject.activeInHierarchy;
    }

    void FixedUpdate()
    {
        LifeCycleFixedUpdate();
    }

    /// <summary>
    /// Only arms the countdown if the object is active; a later Enable cancels it.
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

    void LifeCycleFixedUpdate()
    {
        if (!_iWinActiveActive)
        {
            _iWinActiveTimeRemaining -= Time.fixedDeltaTime;
            // With the 0.3 timeout and a fixed step of 0.02, this fires on the 15th fixed update.
            if (_iWinActiveTimeRemaining <= 0)
            {
                gameObject.SetActive(false);
                _iWinActiveActive = true;
            }
        }
    }

    public void DebugT1()
    {
        UIManager.Instance.ShowWindow<DiscountWindow>();
    }
}
