/*
 * Lists social friends in invite or request mode. On show it reads the mode and resets its state,
 * then asks the native layer for the friend list. Friends whose ids are stored as already
 * requested are dropped, and the remaining ids are sent to the server. On success it merges
 * per-friend data from the player models, drops friends the server returned nothing for and shows
 * them five per page. Update closes the window if this has not finished within three seconds. In
 * request mode, a progress bar counts requests toward a reward, and each item reports sends
 * through IncrementProgressRequest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SocialRequestWindow : BaseWindow {
	#region Constants
    /// <summary>
    /// TIMEOUT is in seconds and is counted by Update from ConfigurateWindow onward; ONPAGE is the
    /// number of friend items per page.
    /// </summary>
    private const float TIMEOUT = 3f;
    private const int ONPAGE    = 5;
	#endregion
	
	#region Types and enums
	public enum RequestType {
		invite,
		request,
	}
    public enum SocialRequestGiftType {
        booster,
        coin,
        diamond,
    }
    /// <summary>
    /// One friend from the native list; Setted is set once server data for that id has been merged,
    /// and friends without it are removed before display.
    /// </summary>
    public class SocialRequestFriendData {
        public string                   Id;
        public string                   Name;
        public string                   Avatar;
        public int                      Level;
        public int                      GiftCount;
        public bool                     Invited;
        public SocialRequestGiftType    GiftType;
        public string                   Booster;
        public int                      Count;
        public bool                     Setted;
        public SocialRequestFriendData ( string id_, string name_, string avatar_ ) {
            Id      = id_;
            Name    = name_;
            Avatar  = avatar_;
        }
    }
	#endregion
	
	#region Variables
    [SerializeField]
    private SocialRequestWindowProgress _progressItem;
    [SerializeField]
    private GameObject  _divScrollRequest;
    [SerializeField]
    private GameObject  _divScrollInvite;
    [SerializeField]
    private GameObject  _titleRequest;
    [SerializeField]
    private GameObject  _titleInvite;
    [SerializeField]
    private GameObject  _divRequestProgress;
    [SerializeField]
    private UIButton    _buttonRefreshRequest;
    [SerializeField]
    private UIButton    _buttonRefreshInvite;
    [SerializeField]
    private UIButton    _buttonTakePrize;
    [SerializeField]
    private UIButton    _buttonClose;
    [SerializeField]
    private UIGrid      _itemGridInvite;
    [SerializeField]
    private UIGrid      _itemGridRequest;
	[SerializeField]
    private GameObject  _prefabItem;
    [SerializeField]
    private GameObject _loadingRequest;
    [SerializeField]
    private GameObject _loadingInvite;

    /// <summary>
    /// Keeps the previous mode when the open args carry no integer; on the first show it defaults
    /// to invite, the enum's zero value.
    /// </summary>
    private RequestType                         _type;
    /// <summary>
    /// _initialisingFlag is true while waiting for friend and server data. Closing, failure and
    /// completion clear it, and a late server answer then returns early.
    /// </summary>
    private bool                                _initialisingFlag;
    /// <summary>
    /// _initialisingDone becomes true only after the server data has been merged.
    /// </summary>
    private bool                                _initialisingDone;
    private float                               _initialisingTimer;
    private int                                 _currentPage;
    private List<SocialRequestFriendData>       _friends        = new List<SocialRequestFriendData> ();
    private List <SocialRequestWindowItem>      _items          = new List <SocialRequestWindowItem> ();
	#endregion
	
	#region Properties
    [HideInInspector]
    public int ProgressRequestCurrent { get; private set; }
    [HideInInspector]
    public int ProgressRequestMax { get; private set; }
	#endregion
	
	#region Unity lifecycle
	#endregion
	
	#region Public methods
	#endregion

	#region Private methods
	protected override void OnShow ( BaseWindowOpenArgs args ) {
        // The exact type must match; the integer is cast to the mode, so 0 means invite and 1
        // means request.
        if ( args != null && args.GetType () == typeof ( BaseWindowOpenArgsInteger ) ) {
            _type = ( RequestType )( args as BaseWindowOpenArgsInteger ).IntParam;
        }

        // These subscriptions are paired with the unsubscriptions in OnHide.
        SubscribeToEvent(_buttonClose, _buttonClose.onClick, OnButtonClose);
        SubscribeToEvent(_buttonRefreshInvite, _buttonRefreshInvite.onClick, OnButtonRefresh);
        SubscribeToEvent(_buttonRefreshRequest, _buttonRefreshRequest.onClick, OnButtonRefresh);
        SubscribeToEvent(_buttonTakePrize, _buttonTakePrize.onClick, OnButtonTakePrize);
        
        ConfigurateWindow();
	}
    protected override void OnHide () {
        UnSubscribeToEvent(_buttonClose, _buttonClose.onClick, OnButtonClose);
        UnSubscribeToEvent(_buttonRefreshInvite, _buttonRefreshInvite.onClick, OnButtonRefresh);
        UnSubscribeToEvent(_buttonRefreshRequest, _buttonRefreshRequest.onClick, OnButtonRefresh);
        UnSubscribeToEvent(_buttonTakePrize, _buttonTakePrize.onClick, OnButtonTakePrize);
    }

	private void OnButtonClose() {
        // Clearing the flag stops the Update timeout and makes a pending OnServerRequestDone
        // return without building the list.
        _initialisingFlag = false;
        SetLoadingVisible ( false );
        UIManager.Instance.HideWindow<SocialRequestWindow> ( false );
    }
    private void OnButtonTakePrize () {
        UIManager.Instance.ShowPopup<LoadingWindow> ();
        ServerAPIMng.Instance.vkSocialOnTakeProgressGiftRequest.RequestVKSocialOnTakeProgressGift ( OnRequestVKSocialOnTakeProgressGift );
    }
    private void OnRequestVKSocialOnTakeProgressGift ( ServerRequestArgs args_ ) {
        UIManager.Instance.HidePopup<LoadingWindow> ();
        // The prize window opens only on success and when a prize model exists.
        if ( args_.isSuccess && PlayerModelManager.Instance.friendRequestPrizeModel != null ) {
            UIManager.Instance.ShowWindow<SocialRequestPrizeWindow> ();
        }
    }
    private void OnButtonRefresh () {
        // SetupScroll wraps the page back to 0 once it passes the last friend.
        _currentPage++;
        SetupScroll ();
    }
    private void ConfigurateWindow () {
        _friends.Clear ();
        _currentPage = 0;
        RecycleAllItems ();

        SetLoadingVisible ( true );

        // Every list and the progress block stay hidden until server data arrives; only the title
        // for the current mode is shown.
        NGUITools.SetActive ( _divScrollRequest, false );
        NGUITools.SetActive ( _divScrollInvite, false );
        NGUITools.SetActive ( _divRequestProgress, false );

        NGUITools.SetActive ( _titleRequest, _type == RequestType.request );
        NGUITools.SetActive ( _titleInvite, _type == RequestType.invite );
        
        // The timeout clock starts before the native request, so the whole round trip must finish
        // within TIMEOUT.
        _initialisingFlag = true;
        _initialisingDone = false;
        _initialisingTimer = 0f;
        
        StartServerRequest ();
    }
    private void RecycleAllItems () {
        for ( int i = 0; i < _items.Count; i++ ) {
            if ( _items[ i ] != null ) {
                // Each item is returned to the pool and its list slot is nulled before the list is
                // cleared.
                _items[ i ].Recycle ();
                _items[ i ] = null;
            }
        }
        _items.Clear ();
    }
    private void IncrementProgressRequest () {
        // Progress is capped at the maximum: with 4 of 5, one send gives 5 of 5, and further sends
        // stay at 5.
        ProgressRequestCurrent++;
        ProgressRequestCurrent = Mathf.Min( ProgressRequestCurrent, ProgressRequestMax);
        _progressItem.Setup ( ProgressRequestCurrent, ProgressRequestMax );

        CheckScrollState ();
    }
    private void CheckScrollState () {
        // In request mode the friend list hides once progress is full and shows again otherwise.
        // The invite list is active only in invite mode.
        if ( _type == RequestType.request && ProgressRequestCurrent == ProgressRequestMax )
        {
            NGUITools.SetActive ( _divScrollRequest, false );
        }
        if ( _type == RequestType.request && ProgressRequestCurrent != ProgressRequestMax )
        {
            NGUITools.SetActive ( _divScrollRequest, true );
        }
        _divScrollInvite.SetActive ( _type == RequestType.invite );
    }
    private int GetPageOffset ( int page ) {
        // Returns how many friends remain from the start of a page to the end. With 12 friends,
        // page 2 gives 2 and page 3 gives -3.
        return _friends.Count - (page * ONPAGE);
    }
    private void StartServerRequest () {
        // Any type other than invite is sent as "request".
        NativeManager.vkGetRequestFriends ( _type == RequestType.invite ? "invite" : "request", OnVkGetRequestFriends );
    }

    private void OnVkGetRequestFriends ( bool result, string json ) {
        // A failed native call is handled like no connection: the window closes and a notification
        // is shown.
        if ( !result ) {
            _initialisingFlag = false;
            OnButtonClose();
            UIManager.Instance.ShowInGameNotification (InGameNotificationWindow.InGameWindowType.noInternet);
            return;
        }

        string alreadyRequested = PlayerProfile.GetVKRequestedFriend ();
        JSONObject js = new JSONObject( json );
        if ( js.HasField( "items" ) ) {
            JSONObject items = js.GetField ("items");
            foreach ( JSONObject f in items.list ) {
                // The id is read as a 64-bit number and turned into a string, so it can be
                // compared with the stored ids and the server's keys.
                string id           = f.GetField ( "id" ).i64.ToString ();
                string first_name   = f.GetField ( "first_name" ).str;
                // The avatar is empty when the entry has no photo_100 field.
                string avatar       = Utils.DecodeUTF ( ( f.HasField ( "photo_100" ) ? f.GetField ( "photo_100" ).str : string.Empty ) );

                // The stored ids are joined by '|', so each is matched whole.
                if ( !alreadyRequested.Split( '|' ).Contains( id ) ) {
                    SocialRequestFriendData friend = new SocialRequestFriendData ( id, first_name, avatar );
                    _friends.Add( friend );
                }
            }
        }

        // An empty list, which happens when the list has no items or every friend was already
        // requested, closes the window with the same no-internet notification.
        if ( _friends.Count == 0 ) {
            _initialisingFlag = false;
            OnButtonClose ();
            UIManager.Instance.ShowInGameNotification ( InGameNotificationWindow.InGameWindowType.noInternet);
            return;
        }

        List <string> tmp = new List<string> ();
        for ( int i = 0; i < _friends.Count; i++ ) {
            tmp.Add(_friends[ i ].Id);
        }
        // The remaining ids are sent as a JSON array together with the mode.
        ServerAPIMng.Instance.vkSocialInviteRequest.RequestVKSocialInvite ( _type, Utils.FromListToJsonArray ( tmp ), OnRequestVKSocialInvite );
    }
    private void OnRequestVKSocialInvite ( ServerRequestArgs args_ ) {
        if ( args_.isSuccess ) {
            OnServerRequestDone ( args_.jsonAnswer );
        } else {
            _initialisingFlag = false;
            OnButtonClose ();
            UIManager.Instance.ShowInGameNotification ( InGameNotificationWindow.InGameWindowType.noInternet );
            return;
        }
    }
    /// <summary>
    /// Builds one page. With 12 friends, page 0 shows items 0–4, page 1 shows 5–9, and page 2 shows
    /// 10–11. Page 3 gives -3, which resets to page 0. Refresh buttons appear only when there are
    /// more than five friends.
    /// </summary>
    private void SetupScroll () {
        RecycleAllItems ();

        bool grid = _friends.Count > ONPAGE;
        if ( GetPageOffset ( _currentPage ) <= 0 ) {
            _currentPage = 0;
        }

        int nextPageOffset = GetPageOffset ( _currentPage );
        if ( nextPageOffset > ONPAGE ) {
            nextPageOffset = ONPAGE;
        }

        if ( nextPageOffset < 0 ) {
            _currentPage = 0;
        }

        CheckScrollState ();
        int offset = _currentPage * ONPAGE;
        for ( int i = 0; i < nextPageOffset; i++ ) {
            GameObject item = _prefabItem.Spawn( _type == RequestType.invite ?  _itemGridInvite.transform : _itemGridRequest.transform );
            item.transform.localScale = new Vector3 ( 1f, 1f, 1f );
            SocialRequestWindowItem itemComponent = item.GetComponent<SocialRequestWindowItem> ();
            // Each item gets IncrementProgressRequest as a callback, so its sends advance the
            // progress bar.
            itemComponent.Setup(_type, _friends[ offset + i ], IncrementProgressRequest);
            _items.Add ( itemComponent );
        }
        
        NGUITools.SetActive ( _buttonRefreshRequest.gameObject, ( grid && _type == RequestType.request ) );
        NGUITools.SetActive ( _buttonRefreshInvite.gameObject, ( grid && _type == RequestType.invite ) );
        
        // Both grids are enabled after spawning so the active one lays out its new items.
        _itemGridInvite.enabled = true;
        _itemGridRequest.enabled = true;
    }
    private void OnServerRequestDone ( string json ) {
        // The loader is hidden even when the window was already closed or timed out, before the
        // flag check discards the answer.
        SetLoadingVisible ( false );
        if ( _initialisingFlag == false ) {
            return;
        }
        if ( _type == RequestType.request )
        {
            FriendRequestModel tmp = PlayerModelManager.Instance.friendRequestModel;
            // Request mode takes its progress values and per-friend data from the friend request
            // model.
            ProgressRequestCurrent = tmp.requests;
            ProgressRequestMax = tmp.requestsForReward;
            
            NGUITools.SetActive ( _divRequestProgress, true );
            _progressItem.Setup ( ProgressRequestCurrent, ProgressRequestMax );

            CheckScrollState ();
            for ( int i = 0; i < tmp.vkIds.Count; i++ ) {
                string id = tmp.vkIds.Keys.ElementAt(i);
                foreach ( SocialRequestFriendData friend in _friends ) {
                    if ( friend.Id == id ) {
                        // Invited is true when the entry's balloon value is 0.
                        friend.Invited = ( tmp.vkIds[ id ].balloon == 0 );
                        friend.Level = tmp.vkIds[ id ].level;
                        friend.Setted = true;
                    }
                }
            }
        }

        if ( _type == RequestType.invite )
        {
            FriendInviteModel tmp = PlayerModelManager.Instance.friendInviteModel;
            // Invite mode chooses each friend's gift in this order: coins first, then diamonds,
            // then the first booster. If none applies, GiftType keeps its default of booster and
            // Count stays 0.
            for ( int i = 0; i < tmp.reward.Count; i++ ) {
                string id = tmp.reward.Keys.ElementAt ( i );
                foreach ( SocialRequestFriendData friend in _friends ) {
                    if ( friend.Id == id ) {
                        friend.Setted = true;
                        FriendInviteModelReward reward = tmp.reward[ id ];
                        if ( reward.resources != null && reward.resources.coins > 0 ) {
                            friend.Count        = reward.resources.coins;
                            friend.GiftType     = SocialRequestGiftType.coin;
                        } else if ( reward.resources != null && reward.resources.diamonds > 0 ) {
                            friend.Count        = reward.resources.diamonds;
                            friend.GiftType     = SocialRequestGiftType.diamond;
                        } else if ( reward.boosters.Count > 0 ) {
                            friend.GiftType     = SocialRequestGiftType.booster;
                            friend.Booster      = reward.boosters.Keys.ElementAt ( 0 );
                            friend.Count        = reward.boosters.Values.ElementAt ( 0 );
                        }
                    }
                }
            }
        }
        
        // The flags are set before the list is built, which stops the Update timeout.
        _initialisingFlag = false;
        _initialisingDone = true;

        List <SocialRequestFriendData> removeList = new List<SocialRequestFriendData> ();
        // Friends are collected first and removed afterwards, because removing from _friends
        // inside its own foreach would throw.
        foreach ( SocialRequestFriendData friend in _friends ) {
            if ( !friend.Setted ) {
                removeList.Add ( friend );
            }
        }
        foreach ( SocialRequestFriendData friend in removeList ) {
            _friends.Remove(friend);
        }

        SetupScroll (   );
    }
    private void SetLoadingVisible ( bool v ) {
        // Only the loader for the current mode can be visible.
        NGUITools.SetActive ( _loadingInvite, ( _type == RequestType.invite ) && v );
        NGUITools.SetActive ( _loadingRequest, ( _type == RequestType.request ) && v );
    }
    private void Update () {
        if (_initialisingFlag) {
            _initialisingTimer += Time.deltaTime;
            // For example, once the frame times add up past 3 s without the server data being
            // merged, the window closes and shows the no-internet notification.
            if (_initialisingTimer > TIMEOUT && _initialisingDone == false) {
                _initialisingFlag = false;
                OnButtonClose();
                UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.noInternet);
            }
        }
    }
	#endregion
}
