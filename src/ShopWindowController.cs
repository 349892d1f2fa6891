/*
 * Drives the in-app purchase shop window. Show records which screen opened it, clears every listed
 * item view and fills each from the app config; if purchase info hasn't been fetched yet, it first
 * requests login info from the server and fills the views in that callback, then plays the show
 * animation. A purchase request is passed to InnapMng. The static success and failure callbacks
 * react only while the window is active, and success also closes it. Closing plays the hide
 * animation and reopens the screen recorded as sender. DisableDelayed and FixedUpdate share a
 * countdown that turns the GameObject off 0.3 seconds later, and Enable cancels it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopWindowController : Singleton<ShopWindowController>
{
    private const float _iWinActiveTimeout = 0.3f;

    /// <summary>
    /// Inspector pairing of a visual pack type with the item view that displays it; FillInnapInfo
    /// matches entries by the type's integer value.
    /// </summary>
    [System.Serializable]
    public struct InnapObjectPair
    {
        public VisualInnapType _type;
        public InnapVisualIten _item;
    }

    public enum VisualInnapType
    {
        coin_pack_0,
        coin_pack_1,
        coin_pack_2,
        coin_pack_3,
        coin_pack_4,
        coin_pack_5,
        discount_pack_0,
        discount_pack_1,

        vip_forever
    }

    public enum SenderType
    {
        none,
        mainMenu,
        buyAvatars,
        buyVip,
        afterRound
    }

    public Animator _animator;
    int _windowShow = Animator.StringToHash("ShowWindow");
    int _windowHide = Animator.StringToHash("HideWindow");

    public List<InnapObjectPair> _innaps = new List<InnapObjectPair>();

    // Window active toggle timeout values
    float _iWinActiveTimeRemaining = _iWinActiveTimeout;
    /// <summary>
    /// False while a delayed deactivation is counting down; set back to true once the GameObject is
    /// turned off or Enable runs.
    /// </summary>
    bool _iWinActiveActive = true;
    SenderType _sender = SenderType.none;

    public static void OnPurchaseSucceded() {
        if (Singleton<ShopWindowController>.Instance.IsWinActive()) {
            UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapSucceded);
            // Closing also reopens the window recorded in _sender, so a successful purchase
            // returns the player to where the shop was opened from.
            Singleton<ShopWindowController>.Instance.OnClose();
        }
    }

    public static void OnPurchaseFailed() {
        if (Singleton<ShopWindowController>.Instance.IsWinActive()) {
            UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapFailed);
        }
    }

    public void OnInnap(VisualInnapType t_) {
        // The cast goes by underlying integer, so VisualInnapType must list its members in the
        // same order as InnapMng.InnapSKUType; coin_pack_0 becomes SKU value 0.
        InnapMng.ProcessBuy((InnapMng.InnapSKUType)t_);
    }

    private void OnShow() {
        ResetInnapInfo();
        if (InnapMng.InnapInfoGetted == false) {
            ServerAPIMng.Instance.loginRequest.RequestLoginInfo((v) => {
                FillInnapInfo();
            });
        }
        else {
            FillInnapInfo();
        }
    }

    public void ResetInnapInfo() {
        foreach (var pair__ in _innaps) {
            pair__._item.Reset();
        }
    }

    public void FillInnapInfo() {
        foreach (var inn__ in Singleton<AppConfigManager>.Instance.Innaps) {
            foreach (var pair__ in _innaps) {
                // Config entries with no matching item view are skipped, and break stops at the
                // first view for a type, so a second pair with the same type is never filled.
                if ((int)pair__._type == (int)inn__._type) {
                    pair__._item.SetupInfo(
                        inn__._coins, inn__._benefit, inn__._price);
                    break;
                }
            }
        }
    }

    public void OnClose() {
        Hide();
        // afterRound and none only hide the window and open nothing else.
        if (_sender == SenderType.mainMenu) {
            UIManager.Instance.ShowWindow<StartGameWindow>();
        }
        if (_sender == SenderType.buyAvatars) {
            UIManager.Instance.ShowWindow<InventoryWindow>(new InventoryWindowOpenArgs(InventoryWindow.InventoryWindowShowState.Avatars));
        }
        if (_sender == SenderType.buyVip) {
            UIManager.Instance.ShowWindow<VipWindow>();
        }
    }

    public void ToInitState() {
        // Normalized time 1 jumps to the end of the hide clip, so the window starts in its hidden
        // pose without animating.
        _animator.Play(_windowHide, 0, 1f);
    }

    public void Show(SenderType t_) {
        _sender = t_;
        OnShow();
        // A start offset just above 0 plays the clip from its beginning.
        _animator.Play(_windowShow, 0, 0.00001f);
    }

    public void Hide() {
        _animator.Play(_windowHide, 0, 0.00001f);
    }

    public bool IsWinActive()
    {
        return gameObject.activeInHierarchy;
    }

    private void FixedUpdate()
    {
        LifeCycleFixedUpdate();
    }

    public void DisableDelayed()
    {
        if(gameObject.GetActive())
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

    private void LifeCycleFixedUpdate()
    {
        if (_iWinActiveActive == false)
        {
            // Example: with a fixed step of 0.02 seconds, the 0.3-second timeout runs out after
            // about 15 fixed updates.
            _iWinActiveTimeRemaining -= Time.fixedDeltaTime;
            if (_iWinActiveTimeRemaining <= 0)
            {
                gameObject.SetActive(false);
                _iWinActiveActive = true;
            }
        }
    }

    public void DebugT1()
    {
    }
}
