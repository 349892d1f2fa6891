/*
 * Opens and closes the game's UI windows. Each window is created from a prefab under Resources/UI
 * on first request, and one instance per type is cached in windows. Three roles share that cache:
 * one current screen, one current window whose predecessors are kept as a stack of types and
 * restored on hide, and a list of open popups. Every show and hide passes the window to open or
 * close handlers that callers register per owner. UIWindowToPrefabMap supplies each type's
 * resource name and whether it is parented under the lobby root or the round root. Start must run
 * before any show call, because it creates the cache, the map and the stack.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class UIManager : Singleton<UIManager> {
    public enum YesNoType { none, interruptRound }

    /// <summary>
    /// Scene objects switched on by EnableRoundWindows, assigned in the Inspector together with
    /// uiWindowsGORound.
    /// </summary>
    [SerializeField]
    private List<GameObject> uiWindowsGOLobby;

    [SerializeField]
    private List<GameObject> uiWindowsGORound;

    /// <summary>
    /// Created in Start and consulted only the first time each window type is created.
    /// </summary>
    private UIWindowToPrefabMap uiMap;


    [SerializeField]
    private GameObject lobbyRoot;

    [SerializeField]
    private GameObject roundRoot;

    [SerializeField]
    private UIRoot uiRoot;

    public UIRoot UIRoot {
        get {
            return this.uiRoot;
        }
    }

    /// <summary>
    /// Holds one instance per window type, shared by screens, windows and popups. Entries are never
    /// removed, so each type is instantiated at most once, and whatever GetComponent returned is
    /// kept.
    /// </summary>
    private Dictionary<Type, BaseWindow> windows;

    /// <summary>
    /// The single screen shown by ShowScreen, or null when none is shown.
    /// </summary>
    public BaseWindow curOpenedScreen { get; private set; }

    /// <summary>
    /// The single window shown by ShowWindow; the window it covered, if any, sits on
    /// lastShowedWindowsQueue.
    /// </summary>
    public BaseWindow curOpenedWindow { get; private set; }

    /// <summary>
    /// Despite the name, this is a stack: ShowWindow pushes the type it covers and HideWindow pops
    /// it to reopen that window, newest first. Example: showing A, then B, then C leaves [A, B]
    /// with C current; hiding C reopens B and leaves [A].
    /// </summary>
    private Stack<Type> lastShowedWindowsQueue;

    /// <summary>
    /// Popups in the order they were opened. Several can be open at once, but ShowPopup keeps each
    /// type in the list at most once.
    /// </summary>
    private List<BaseWindow>    opendedPopups       = new List<BaseWindow>();

    /// <summary>
    /// Close handlers are keyed by the owner's hash code and open handlers by the owner itself;
    /// each key holds one handler.
    /// </summary>
    private Dictionary<object,Action<BaseWindow>> windowsCloseEvents = new Dictionary<object,Action<BaseWindow>>();
    private Dictionary<object,Action<BaseWindow>> windowsOpenEvents  = new Dictionary<object,Action<BaseWindow>>();

	/// <summary>
	/// Clears the current screen and window and creates the map, the cache and the stack; those
	/// collections start out null until this runs.
	/// </summary>
	public void Start () {
        Debug.Log("Start UIManager");
        this.curOpenedScreen = null;
        this.curOpenedWindow = null;
        this.uiMap = new UIWindowToPrefabMap();
        this.windows = new Dictionary<Type, BaseWindow>();
        this.lastShowedWindowsQueue = new Stack<Type>();
	}

    /// <summary>
    /// Sets every object in both lists active; a null lobby entry is logged and skipped.
    /// </summary>
    public void EnableRoundWindows( ) {
        for (int i = 0; i < uiWindowsGOLobby.Count; i++ )
        {
            if ( uiWindowsGOLobby[i] == null )
            {
                Debug.LogError( "WindowReference" );
                continue;
            }

            uiWindowsGOLobby[i].SetActive( true );
        }
        
        for ( int i = 0; i < this.uiWindowsGORound.Count; i++ )
        {
            this.uiWindowsGORound[i].SetActive( true );
        }
    }

    #region Methods

        /// <summary>
        /// Opens popup T. A non-ReInitable popup that is already open is refused with an error, and
        /// an open ReInitable one gets ShowWindow again with the new args. Otherwise the cached or
        /// newly built instance is shown, added to the list and announced.
        /// </summary>
        public void ShowPopup<T>(BaseWindowOpenArgs args = null) where T : BaseWindow {

            for ( int i = 0; i < this.opendedPopups.Count; i++ )
            {
                if ( opendedPopups[i].GetType() == typeof( T ) && !this.opendedPopups[i].ReInitable )
                {
                    Debug.LogError( "Popup window allready opened " + typeof(T).ToString() );
                    return;
                }
                if( opendedPopups[i].GetType() == typeof( T ) && this.opendedPopups[i].ReInitable)
                {
                    var popup = this.opendedPopups[i];
                    popup.ShowWindow( args );
                    // Shown again, unless these args made it hide itself
                    if( this.opendedPopups.Contains( popup ) )
                        this.HandleOnWindowOpenEvent( popup );
                    return;
                }
            }

            T window = null;

            // On first request, looks up the prefab data (a type missing from the map throws),
            // loads UI/<resourceName>, adds it as a child of the lobby or round root and caches
            // its T component.
            if( !this.windows.ContainsKey( typeof(T) ) ) {
                var prData          = this.uiMap.UIPrefab[typeof(T)];
                var prefab          = Resources.Load<GameObject>("UI/" + prData.resourceName);
                var win             = NGUITools.AddChild(prData.isLobby ? this.lobbyRoot : this.roundRoot,prefab);
                window              = win.GetComponent<T>();
                this.windows.Add(typeof(T),window);
            } else {
                window              = this.windows[typeof(T)] as T;
            }
            // When the prefab has no T component, an error is logged and nothing is listed or
            // announced.
            if( window != null ) {
                window.ShowWindow(args);
                this.opendedPopups.Add( window );
                this.HandleOnWindowOpenEvent( window );
            } else {
                Debug.LogError("ShowPopup not found: " + typeof(T).ToString() + " / In stack:" + this.windows.ContainsKey(typeof(T)) );
            }
        }

        /// <summary>
        /// Finds the first open popup of exactly type T, because GetType is compared for equality
        /// and subclasses don't match.
        /// </summary>
        public void HidePopup<T>() where T : BaseWindow {
            int i = 0;

            for( ; i < this.opendedPopups.Count; i++ ) {
                if( this.opendedPopups[i].GetType() == typeof(T) ) break;
            }

            if( i != this.opendedPopups.Count ) {
                var popupsRef       = this.opendedPopups[i];
                // Removed from the list before HideWindow and the close handlers run, so they
                // already see the popup as closed.
                this.opendedPopups.RemoveAt(i);
                popupsRef.HideWindow();

                //Handle
                this.HandleOnWindowCloseEvent( popupsRef );

                return;
            }

            //Error
            if( typeof(T) != typeof(LoadingWindow) ) {
                // Reached for every type except LoadingWindow, which is passed over without a log
                // when it isn't open.
                Debug.LogError("Try to close unshowed popup window " + typeof(T).ToString());
            }
        }

        #region Screen controller methods

        /// <summary>
        /// Show screen and hide prev
        /// </summary>
        public void ShowScreen<T>(BaseWindowOpenArgs args = null) where T : BaseWindow {
            // Asking for the screen that is already shown logs an error and changes nothing.
            if( this.curOpenedScreen != null && this.curOpenedScreen.GetType() == typeof(T) ) {
                Debug.LogError("Try to open OPENED screen " + typeof(T).ToString());
                return;
            }

            //Hide previwe
            if( this.curOpenedScreen != null ) {
                // The old screen is hidden and its close handlers run before the new screen is
                // created, so those handlers see curOpenedScreen as null.
                BaseWindow prevWindow   = this.curOpenedScreen;

                this.curOpenedScreen    = null;
                prevWindow.HideWindow();
                //Handle
                this.HandleOnWindowCloseEvent( prevWindow );

            }

            T scr   = null;

            // init screen
            if( !this.windows.ContainsKey(typeof(T)) ) {
                // Same lazy creation as in ShowPopup, and a type missing from the map throws here
                // too.
                var prData          = this.uiMap.UIPrefab[typeof(T)];
                var prefab          = Resources.Load<GameObject>("UI/" + prData.resourceName);
                var plug            = NGUITools.AddChild(prData.isLobby ? this.lobbyRoot : this.roundRoot,prefab);
                scr                 = plug.GetComponent<T>();
                this.windows.Add(typeof(T),scr);
            } else {
                scr             = this.windows[typeof(T)] as T;
            }
            // The new screen is recorded after its ShowWindow and before its open handlers run, so
            // they can read it from curOpenedScreen.
            scr.ShowWindow(args);
            this.curOpenedScreen    = scr;
            this.HandleOnWindowOpenEvent( scr );
        }

        /// <summary>
        /// Hides the current screen if there is one and returns quietly otherwise; only
        /// curOpenedScreen is involved, not the window stack.
        /// </summary>
        public void HideScreen() {
            if( this.curOpenedScreen == null )
                return;

            BaseWindow prevWindow   = this.curOpenedScreen;
            this.curOpenedScreen    = null;
            prevWindow.HideWindow();

            //Handle
            this.HandleOnWindowCloseEvent( prevWindow );

            
        }

        #endregion


        #region Window controller methods

        /// <summary>
        /// Swaps S for T without touching the stack: S is hidden without reopening anything, then T
        /// is shown without pushing. If S is not the current window, HideWindow only logs, and T
        /// becomes current while the old window stays visible and is not pushed.
        /// </summary>
        public T ShowWindowWithCloseWindow<T, S>(BaseWindowOpenArgs args = null) where  T : BaseWindow where S : BaseWindow
        {
            HideWindow<S>( true );            
            return ShowWindow<T>( args, true );
        }
        /// <summary>
        /// Returns the shown window, or null with a warning when T is already the current window.
        /// </summary>
        public T ShowWindow<T>(BaseWindowOpenArgs args = null, bool withoutClose = false ) where T : BaseWindow

        {
            if (this.curOpenedWindow != null && this.curOpenedWindow.GetType() == typeof(T))
            {
                Debug.LogWarning("Try to open OPENED window " + typeof(T).ToString());
                return null;
            }

            //Hide previwe
            var prevWindow = null as BaseWindow;
            // With withoutClose, the current window is neither pushed nor hidden; it only stops
            // being curOpenedWindow.
            if (this.curOpenedWindow != null && !withoutClose)
            {
                Debug.Log("CurWin hide " + this.curOpenedWindow.GetType().ToString());
                this.lastShowedWindowsQueue.Push(this.curOpenedWindow.GetType());
                prevWindow = this.curOpenedWindow;
                this.curOpenedWindow = null;
            }

            T win = null;

            // init window
            if (!this.windows.ContainsKey(typeof(T)))
            {
                // Only logs; the lookup below then throws KeyNotFoundException for the unmapped
                // type.
                if(!this.uiMap.UIPrefab.ContainsKey(typeof(T)))
                {
                    Debug.LogError("uiMap not contains key " + typeof(T).ToString());
                }

                var prData = this.uiMap.UIPrefab[typeof(T)];

                var prefab = Resources.Load<GameObject>("UI/" + prData.resourceName);
                var wObj = NGUITools.AddChild(prData.isLobby ? this.lobbyRoot : this.roundRoot, prefab);
                win = wObj.GetComponent<T>();
                this.windows.Add(typeof(T), win);
            }
            else
            {
                win = this.windows[typeof(T)] as T;
            }

            // The new window is made current, shown and announced before the previous one is
            // hidden. Open handlers therefore run while both are up, and close handlers see the
            // new window as current.
            this.curOpenedWindow = win;
            win.ShowWindow(args);
            this.HandleOnWindowOpenEvent(win);

            if (prevWindow != null)
            {
                prevWindow.HideWindow();
                //Handle
                this.HandleOnWindowCloseEvent(prevWindow);
            }

            return win;
        }

        /// <summary>
        /// Acts only when T is the current window; otherwise it logs an error and returns.
        /// </summary>
        public void HideWindow<T>( bool withoutShowing = false) where T : BaseWindow {
            if(this.curOpenedWindow == null || this.curOpenedWindow.GetType() != typeof(T) ) {
                Debug.LogError("Try to close hided window " + typeof(T).ToString() );
                return;
            }

            BaseWindow prevWindow = this.curOpenedWindow;
            this.curOpenedWindow = null;
            // Unless withoutShowing is set, the window underneath is popped and shown again with
            // null args, so the arguments it was first opened with are not passed again. This
            // happens before the hidden window's close handlers run.
            if(this.lastShowedWindowsQueue.Count > 0 && !withoutShowing) {
                this.curOpenedWindow = this.windows[this.lastShowedWindowsQueue.Pop()];
                this.curOpenedWindow.ShowWindow(null);
                this.HandleOnWindowOpenEvent( this.curOpenedWindow );
            }
            prevWindow.HideWindow();
            //Handle
            this.HandleOnWindowCloseEvent( prevWindow );
        }

        /// <summary>
        /// Returns the cached instance of T once it has been created, whether or not it is shown
        /// now; before that it logs an error and returns null.
        /// </summary>
        public T GetOpenedWindow<T>() where T : BaseWindow {
            if ( this.windows.ContainsKey(typeof(T)) )
            return this.windows[typeof(T)] as T;

            Debug.LogError("UIManager.GetOpenedWindow not contains window "+typeof(T).ToString());
            return null;
        }

        #endregion
    #endregion

    #region SpecificWindowMethods

    /// <summary>
    /// Opens InGameNotificationWindow as a popup, with the type and optional parameters packed into
    /// its open args; if one is already open, it is reshown only when ReInitable.
    /// </summary>
    public void ShowInGameNotification( InGameNotificationWindow.InGameWindowType type, object[] p_ = null )
    {
        ShowPopup<InGameNotificationWindow>( new InGameNotificationWindowOpenArgs( type, p_ ) );
    }

    #endregion

    #region EventSystem

    /// <summary>
    /// Registers the single close handler for owner. A second registration for any owner with the
    /// same hash code is refused with an error, and UnSubscribeToCloseWindowEvent must get an owner
    /// with that hash code.
    /// </summary>
    public void SubscribeToCloseWindowEvent( object owner, Action<BaseWindow> c ) {
        if( this.windowsCloseEvents.ContainsKey(owner.GetHashCode()) ) {
            Debug.LogError("SubscribeToCloseWindowEvent: only one handler allowed");
            return;
        }

        this.windowsCloseEvents.Add(owner.GetHashCode(),c);
    }

    /// <summary>
    /// Removing an owner that has no handler does nothing.
    /// </summary>
    public void UnSubscribeToCloseWindowEvent( object owner ) {
        this.windowsCloseEvents.Remove(owner.GetHashCode());
    }

    /// <summary>
    /// Follows the same one-handler rule, but keyed by the owner object, so the owner's equality
    /// decides what counts as a duplicate.
    /// </summary>
    public void SubscribeToOpenWindowEvent( object owner, Action<BaseWindow> c ) {
        if( this.windowsOpenEvents.ContainsKey(owner) ) {
            Debug.LogError("SubscribeToOpenWindowEvent: only one handler allowed");
            return;
        }

        this.windowsOpenEvents.Add(owner,c);
    }

    public void UnSubscribeToOpenWindowEvent( object owner ) {
        this.windowsOpenEvents.Remove(owner);
    }

    /// <summary>
    /// Calls the open handlers one by one, reading the live dictionary by index at each step.
    /// </summary>
    private void HandleOnWindowOpenEvent( BaseWindow w ) {
        //Handle
        for( int i=0; i < this.windowsOpenEvents.Count; i++ ) {
            var entry               = this.windowsOpenEvents.Values.ElementAt(i);

            entry(w);
        }
    }

    private void HandleOnWindowCloseEvent( BaseWindow w ) {
        //Handle
        var to_clone        = this.windowsCloseEvents.ToDictionary(entry => entry.Key,entry => entry.Value);

        // Loops over a copy taken just above, so a close handler can subscribe or unsubscribe
        // without changing the current pass.
        for( int i=0; i < to_clone.Count; i++ ) {
            var entry               = to_clone.Values.ElementAt(i);

            entry(w);
        }
    }

    #endregion

}

/// <summary>
/// Maps each window type to the prefab it is loaded from and to its parent root.
/// </summary>
public class UIWindowToPrefabMap {

    /// <summary>
    /// resourceName is the path under Resources/UI, and isLobby chooses lobbyRoot over roundRoot as
    /// the parent.
    /// </summary>
    public class UIPrefabData {
        public string resourceName;
        public bool isLobby;

        public UIPrefabData(string _resourceName, bool _isLobby) {
            this.resourceName   = _resourceName;
            this.isLobby        = _isLobby;
        }
    }


    private Dictionary<System.Type,UIPrefabData> uiPrefab;

    public UIWindowToPrefabMap() {
    }

    /// <summary>
    /// Builds the table on first access and returns the same dictionary after that. Every entry
    /// here is marked for the lobby root, and each resource name matches its type name except
    /// SplashWindow, which loads SplashScreen.
    /// </summary>
    public Dictionary<System.Type,UIPrefabData> UIPrefab {
        get {
            if( this.uiPrefab == null ) {
                this.uiPrefab         = new Dictionary<System.Type, UIPrefabData>();

                this.uiPrefab.Add( typeof(StartGameWindow),                      new UIPrefabData( "StartGameWindow",                      true ) );
                this.uiPrefab.Add( typeof(BackGroundScreen),                    new UIPrefabData( "BackGroundScreen",                     true ) );
                this.uiPrefab.Add( typeof(InventoryWindow),                     new UIPrefabData( "InventoryWindow",                      true ) );
                this.uiPrefab.Add( typeof(ChestWindow),                         new UIPrefabData( "ChestWindow",                          true ) );
                this.uiPrefab.Add( typeof(ChestResultWindow),                   new UIPrefabData( "ChestResultWindow",                    true ) );
                this.uiPrefab.Add( typeof(RouletteWindow),                      new UIPrefabData( "RouletteWindow",                       true ) );
                this.uiPrefab.Add( typeof(VipWindow),                           new UIPrefabData( "VipWindow",                            true ) );
                this.uiPrefab.Add( typeof(ShopWindow),                          new UIPrefabData( "ShopWindow",                           true ) );
                this.uiPrefab.Add( typeof(SettingWindow),                       new UIPrefabData( "SettingWindow",                        true ) );
                this.uiPrefab.Add( typeof(DiscountWindow),                      new UIPrefabData( "DiscountWindow",                       true ) );
                this.uiPrefab.Add( typeof(UpdateWindow),                        new UIPrefabData( "UpdateWindow",                         true ) );
                this.uiPrefab.Add( typeof(NeedHatWindow),                       new UIPrefabData( "NeedHatWindow",                        true ) );
                this.uiPrefab.Add( typeof(ProfileWindow),                       new UIPrefabData( "ProfileWindow",                        true ) );
                this.uiPrefab.Add( typeof(RouletteTicketsWindow),               new UIPrefabData( "RouletteTicketsWindow",                true ) );
                this.uiPrefab.Add( typeof(RateWindow),                          new UIPrefabData( "RateWindow",                           true ) );
                this.uiPrefab.Add( typeof(NotificationWindow),                  new UIPrefabData( "NotificationWindow",                   true ) );
                this.uiPrefab.Add( typeof(NoSocialWindow),                      new UIPrefabData( "NoSocialWindow",                       true ) );
                this.uiPrefab.Add( typeof(StopRoundWindow),                     new UIPrefabData( "StopRoundWindow",                      true ) );
                this.uiPrefab.Add( typeof(FriendSendGiftWindow),                new UIPrefabData( "FriendSendGiftWindow",                 true ) );
                this.uiPrefab.Add( typeof(LoadingWindow),                       new UIPrefabData( "LoadingWindow",                        true ) );
                this.uiPrefab.Add( typeof(FreeCoinsWindow),                     new UIPrefabData( "FreeCoinsWindow",                      true ) );
                this.uiPrefab.Add( typeof(FreePromoWindow),                     new UIPrefabData( "FreePromoWindow",                      true ) );
                this.uiPrefab.Add( typeof(DailyAwardWindow),                    new UIPrefabData( "DailyAwardWindow",                     true ) );
                this.uiPrefab.Add( typeof(GamesAwardWindow),                    new UIPrefabData( "GamesAwardWindow",                     true ) );
                this.uiPrefab.Add( typeof(GameResultWindow),                    new UIPrefabData( "GameResultWindow",                     true ) );
                this.uiPrefab.Add( typeof(TutorialWindow),                      new UIPrefabData( "TutorialWindow",                       true ) );
                this.uiPrefab.Add( typeof(ChooseServerRoomWindow),              new UIPrefabData( "ChooseServerRoomWindow",               true ) );
                this.uiPrefab.Add( typeof(SplashWindow),                        new UIPrefabData( "SplashScreen",                         true ) );
                this.uiPrefab.Add( typeof(InitializeWindow),                    new UIPrefabData( "InitializeWindow",                     true ) );
                this.uiPrefab.Add( typeof(InGameNotificationWindow),            new UIPrefabData( "InGameNotificationWindow",             true ) );
                this.uiPrefab.Add( typeof(SocialRequestWindow),                 new UIPrefabData( "SocialRequestWindow",                  true ) );
                this.uiPrefab.Add( typeof(InviteFriendsWindow),                 new UIPrefabData( "InviteFriendsWindow",                  true ) );
                this.uiPrefab.Add( typeof(UserNameWindow),                      new UIPrefabData( "UserNameWindow",                       true ) );
                this.uiPrefab.Add( typeof(DoubleCoinsWindow),                   new UIPrefabData( "DoubleCoinsWindow",                    true ) );
                this.uiPrefab.Add( typeof(EndRoundChestWindow),                 new UIPrefabData( "EndRoundChestWindow",                  true ) );
                this.uiPrefab.Add( typeof(NeedRestartWindow),                   new UIPrefabData( "NeedRestartWindow",                    true ) );
                this.uiPrefab.Add( typeof(TieInfoWindow),                       new UIPrefabData( "TieInfoWindow",                        true ) );
                this.uiPrefab.Add( typeof(SocialRequestPrizeWindow),            new UIPrefabData( "SocialRequestPrizeWindow",             true ) );
            }
            

            return this.uiPrefab;
        }
    }
}
