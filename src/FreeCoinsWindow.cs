/*
 * Offers free coins for watching an ad, and opens a VK invite or request flow from the gifts
 * button. Update polls ad availability every half second and toggles the ad button and a not-ready
 * overlay. A watched ad leads to a salted add-coins request, and its callback syncs, records the
 * show time, shows a notification and closes the window. When the player is logged in, the gifts
 * button opens SocialRequestWindow in the mode HandleCheckVkRequest chose. When not logged in, it
 * stores itself as a pending action and starts social login, and OnSocialAuthResult refreshes the
 * friend counters and replays it.
 */
using UnityEngine;
using System.Collections.Generic;

public class FreeCoinsWindow : BaseWindow
{
	private const float ADS_CHECK_TIMEOUT = 0.5f;

    [SerializeField] UIButton _btnClose;
    [SerializeField] UIButton _btnAds;
	[SerializeField] UIButton _buttonGifts;
	[SerializeField] UILabel _lblAdsPrize;
	[SerializeField] UILabel _lblRequestBtn;
	[SerializeField] GameObject _divAdsNotReady;
	[SerializeField] List<UITexture> _randomBoosters = new List<UITexture>();

	/// <summary>
	/// Action to replay when the auth callback fires. Only OnButtonGifts sets it, and it is cleared
	/// after running and in OnHide.
	/// </summary>
	private System.Action _pendingOnLoginAction = null;
	
	private float _adsCheckTimer = ADS_CHECK_TIMEOUT;
	/// <summary>
	/// Chosen by HandleCheckVkRequest: true opens the request window with argument 0, false with
	/// argument 1.
	/// </summary>
	private bool _vkRequestInviteCase = false;
	
	protected override void OnShow(BaseWindowOpenArgs args)
	{	
        SubscribeToEvent( _btnClose, _btnClose.onClick, OnButtonClose );
        SubscribeToEvent( _btnAds, _btnAds.onClick, OnButtonAds );
		SubscribeToEvent( _buttonGifts, _buttonGifts.onClick, OnButtonGifts );

		HandleCheckAds();
		HandleRandomBoosters();
		
        // When already logged in, the auth handler runs at once to refresh the counters. Otherwise
        // the window listens for login and sets the button for the logged-out state.
        if( SocialManager.GetIsSocialAuthed() )
        {
            OnSocialAuthResult( true );
        }
        else
        {
            SocialManager.AddSocialAuthListener( OnSocialAuthResult );
            HandleCheckVkRequest();
        }
	}

    protected override void OnHide ()
    {
        UnSubscribeToEvent( _btnClose, _btnClose.onClick, OnButtonClose );
        UnSubscribeToEvent( _btnAds, _btnAds.onClick, OnButtonAds );      
        UnSubscribeToEvent( _buttonGifts, _buttonGifts.onClick, OnButtonGifts );
		
        SocialManager.RemoveSocialAuthListener( OnSocialAuthResult );
        _pendingOnLoginAction = null;
    }

    void OnButtonClose()
    {
        UIManager.Instance.HideWindow<FreeCoinsWindow>(false);
    }

    void OnButtonAds()
    {
        AdsManager.Instance.ShowUnityAdsForMoney( OnAdsShowed );
    }
	
	void OnButtonGifts()
	{
		if( SocialManager.GetIsSocialAuthed() )
        {
            if( _vkRequestInviteCase )
            {
                
				UIManager.Instance.ShowWindowWithCloseWindow<SocialRequestWindow,FreeCoinsWindow>( new BaseWindowOpenArgsInteger( 0 ) );
            }
            else
            {
                
				UIManager.Instance.ShowWindowWithCloseWindow<SocialRequestWindow,FreeCoinsWindow>( new BaseWindowOpenArgsInteger( 1 ) );
            }
        }
        else
        {
            // Not logged in: this handler is stored so OnSocialAuthResult calls it after login,
            // and there it checks the auth state again.
            _pendingOnLoginAction = OnButtonGifts;
            SocialManager.ProcessSocialLogin();
        }
	}

    /// <summary>
    /// Runs for any r_. The friend counters are refreshed with HandleCheckVkRequest as their
    /// callback, then the pending action is called and cleared.
    /// </summary>
    private void OnSocialAuthResult( bool r_ )
    {
        SocialManager.UpdateFriendsRequestCounters( HandleCheckVkRequest );

        if( _pendingOnLoginAction != null )
        {
            _pendingOnLoginAction();
            _pendingOnLoginAction = null;
        }
    }

    /// <summary>
    /// The loading popup shown here is hidden in OnServerCoinsAdded. The salt is fetched before the
    /// add-coins request tagged "adv" is sent.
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
    /// Runs whether or not the server call succeeded; args.isSuccess only picks the notification
    /// type.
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
	/// Also resets the poll timer, so any call, not only one from Update, restarts the half-second
	/// countdown.
	/// </summary>
	private void HandleCheckAds()
	{
		bool adsIsOn = AdsManager.GetIsAvalibleForCoins();
		
		NGUITools.SetActive( _divAdsNotReady, !adsIsOn );
		_btnAds.SetInteractabale( adsIsOn );

		_adsCheckTimer = ADS_CHECK_TIMEOUT;
		
		_lblAdsPrize.text = string.Format( "+{0}", AppConfigManager.Instance.FreeCoinsWinPrizeForAds() );
	}

	/// <summary>
	/// Counts down by frame time. Once the timer drops below zero, HandleCheckAds refreshes the ad
	/// state and rearms it.
	/// </summary>
	void Update()
	{
		_adsCheckTimer -= UnityEngine.Time.deltaTime;
		if( _adsCheckTimer < 0 )
		{
			HandleCheckAds();
		}
	}


    /// <summary>
    /// Fills each booster slot with an active bonus image, starting at a random index and wrapping
    /// around. For example, 3 active configs, a start of 2 and 4 slots give indices 2, 0, 1, 2.
    /// With no active configs the loop does not run.
    /// </summary>
    private void HandleRandomBoosters()
    {
        if( BonusConfigMng.Instance.BonusConfigs.Count > 0 )
        {
            List<BonusConfigMng.BonusConfigType> _activeConfigKeys = BonusConfigMng.Instance.GetActiveBonusConfigs();
            int from = Random.Range( 0, _activeConfigKeys.Count );
            
            for(int i = 0; i < _randomBoosters.Count && _activeConfigKeys.Count > 0; i++ )
            {
                // Copied on each iteration so each sprite callback writes to its own slot rather
                // than to the final loop value.
                int _currIndex = i;
                int _boosterIndex = from + i;
                
                if( _boosterIndex >= _activeConfigKeys.Count )
                {
                    _boosterIndex = _boosterIndex % _activeConfigKeys.Count;
                }
                
                string url = _activeConfigKeys[_boosterIndex].imageUrl;
                
                SpriteRemoteManager.SetupRemoteSprite( url, (v,s) => { SettupRandomBooster( _currIndex, v.texture ); } );
            }
        }
    }

    private void SettupRandomBooster( int index, Texture t )
    {
        _randomBoosters[index].mainTexture = t;
    }
	
	/// <summary>
	/// Sets the gifts button's label and interactivity. When VK requests are disabled in config,
	/// the button is just made non-interactable.
	/// </summary>
	private void HandleCheckVkRequest()
    {
        if( !AppConfigManager.Instance.vkRequestEnabled )
        {
            _buttonGifts.SetInteractabale( false );
        }
        else
        {
            if( SocialManager.GetIsSocialAuthed() )
            {
                // Random.Range(0, 100) yields 0 to 99, so 59 of the 100 values pick invite mode.
                _vkRequestInviteCase = Random.Range( 0, 100 ) > 40;
                
                // Falls back to the mode that has something to send. When both counts are zero,
                // invite becomes request and then invite again, so it ends in invite mode with the
                // button disabled.
                if( _vkRequestInviteCase && SocialManager.FriendsRequestCountInvites == 0 )
                {
                    _vkRequestInviteCase = false;
                }
                if( !_vkRequestInviteCase && SocialManager.FriendsRequestCountRequest == 0 )
                {
                    _vkRequestInviteCase = true;
                }
                
                if( _vkRequestInviteCase )
                {
                     LangStorage.Translate( "[freeCoins_vkInviteBtn]", (v) => { _lblRequestBtn.text = v; } );
                    _buttonGifts.SetInteractabale( SocialManager.FriendsRequestCountInvites > 0 );
                }
                if( !_vkRequestInviteCase )
                {
                     LangStorage.Translate( "[freeCoins_vkRequestBtn]", (v) => { _lblRequestBtn.text = v; } );
                    _buttonGifts.SetInteractabale( SocialManager.FriendsRequestCountRequest > 0 );
                }
            }
            else
            {
                // Logged out: the request label shows and the button stays clickable so it can
                // start login.
                LangStorage.Translate( "[freeCoins_vkRequestBtn]", (v) => { _lblRequestBtn.text = v; } );
                _buttonGifts.SetInteractabale( true );
            }
        }
    }
}
