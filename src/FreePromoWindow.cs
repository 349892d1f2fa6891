/*
 * Offers coins for watching an ad, with a Pass button that only closes the window. Update rechecks
 * ad availability every half second. A watched ad leads to a salted add-coins request whose
 * callback syncs, records the show time, shows a notification and closes the window. A skipped ad
 * only shows a notification and rechecks.
 */
using UnityEngine;

public class FreePromoWindow : BaseWindow
{
    private const float ADS_CHECK_TIMEOUT = 0.5f;

    [SerializeField] UIButton _btnClose;
    [SerializeField] UIButton _btnAds;
    [SerializeField] UIButton _btnPass;
    [SerializeField] UILabel _lblAdsPrize;
    [SerializeField] GameObject _divAdsNotReady;

    private float _adsCheckTimer = ADS_CHECK_TIMEOUT;

    protected override void OnShow (BaseWindowOpenArgs args)
    {
        // Sets the ad button state and prize label before the first Update poll.
        HandleCheckAds();
        
        SubscribeToEvent( _btnClose, _btnClose.onClick, OnButtonClose );
        SubscribeToEvent( _btnAds, _btnAds.onClick, OnButtonAds );
        SubscribeToEvent( _btnPass, _btnPass.onClick, OnButtonPass );
    }
    
    protected override void OnHide ()
    {
        UnSubscribeToEvent( _btnClose, _btnClose.onClick, OnButtonClose );
        UnSubscribeToEvent( _btnAds, _btnAds.onClick, OnButtonAds );
        UnSubscribeToEvent( _btnPass, _btnPass.onClick, OnButtonPass );
    }
    
    void OnButtonClose()
    {
        UIManager.Instance.HideWindow<FreePromoWindow>(false);
    }
    
    void OnButtonAds()
    {
        AdsManager.Instance.ShowUnityAdsForMoney( OnAdsShowed );
    }

    void OnButtonPass()
    {
        OnButtonClose();
    }

    /// <summary>
    /// When r_ is false, a not-added notification appears and the window stays open.
    /// </summary>
    private void OnAdsShowed( bool r_ )
    {
        if( r_ )
        {
            AddCoinsServerRequest();
        }
        else
        {
            UIManager.Instance.ShowInGameNotification( InGameNotificationWindow.InGameWindowType.freeCoinAdsNotAdeed, null );
            HandleCheckAds();
        }
    }
    
    /// <summary>
    /// The salt is fetched first, and the "adv" add-coins request is sent from its callback.
    /// </summary>
    private void AddCoinsServerRequest()
    {
        UIManager.Instance.ShowPopup<LoadingWindow>( null );
        
        int coins = AppConfigManager.Instance.FreeCoinsWinPrizeForAds();
        
        ServerAPIMng.Instance.getSaltRequest.GetSalt( salt =>
            {
                ServerAPIMng.Instance.addCoinsRequest.RequestAddCoins( coins, "adv", salt.salt, OnServerCoinsAdded );
            }
        );
    }

    /// <summary>
    /// Hides the loading popup shown by AddCoinsServerRequest and closes the window whatever
    /// args.isSuccess is. That flag only picks the notification.
    /// </summary>
    private void OnServerCoinsAdded( ServerRequestArgs args )
    {
        Debug.Log( "OnServerCoinsAdded: " + args.jsonAnswer );
        
        ServerAPIMng.Instance.syncServerRequest.SyncServer( null );
        
        PlayerProfile.AddFreeCoinsAdsShowdTime();
        
        HandleCheckAds();
        
        UIManager.Instance.ShowInGameNotification( args.isSuccess ? InGameNotificationWindow.InGameWindowType.freeCoinsAdsAdded : InGameNotificationWindow.InGameWindowType.someWrong, null );
        
        UIManager.Instance.HidePopup<LoadingWindow>();
        OnButtonClose();
    }
    
    /// <summary>
    /// Resets the poll timer, so Update checks again half a second after any call.
    /// </summary>
    private void HandleCheckAds()
    {
        bool adsIsOn = AdsManager.GetIsAvalibleForCoins();
        
        NGUITools.SetActive( _divAdsNotReady, !adsIsOn );
        _btnAds.SetInteractabale( adsIsOn );
        
        _adsCheckTimer = ADS_CHECK_TIMEOUT;

        _lblAdsPrize.text = string.Format( "+{0}", AppConfigManager.Instance.FreeCoinsWinPrizeForAds() );
    }

    void Update()
    {
        _adsCheckTimer -= UnityEngine.Time.deltaTime;
        if( _adsCheckTimer < 0 )
        {
            HandleCheckAds();
        }
    }
}
