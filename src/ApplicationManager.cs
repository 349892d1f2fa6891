/*
 * Runs application startup as a singleton. Start first pings a fixed address on iPhone and in the
 * editors to set isInIPv6Network, and on other platforms goes straight to ContinueStart.
 * ContinueStart activates the UI, shows the splash screen and InitializeWindow, then turns on the
 * serialized managers and post objects, one per frame and in list order. It then starts a chain of
 * server requests in which each callback starts the next: social request, cloud id, login, push
 * token and game config. Along the way UpgradeInitializeWindow moves the init window through
 * progress steps 0 to 3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ApplicationManager : Singleton<ApplicationManager>
{
    /// <summary>
    /// Written only by Pinger. It becomes true when the ping reports a negative time; platforms
    /// that skip the ping keep false.
    /// </summary>
    public bool isInIPv6Network = false;
    public LogsManager logsToFileManager
    { get; private set; }

    [SerializeField]
    private GameObject uiManager;
    [SerializeField]
    private List<GameObject> managersInitializationList;
    [SerializeField]
    private List<MonoBehaviour> postManagersInitializationListMonobeh;
    [SerializeField]
    private List<GameObject> postManagersInitializationList;

    protected override void Awake()
    {
        base.Awake();
        // Created in Awake so it exists before Start runs. OnDestroy forwards to it.
        logsToFileManager = new LogsManager();
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
        logsToFileManager.OnDestroy();
    }

    void Start()
    {
        // Both branches end in ContinueStart. The ping path only adds up to about two seconds of
        // probing first.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            StartCoroutine(Pinger());
        }
        else
        {
            StartCoroutine(ContinueStart());
        }
    }

    IEnumerator ContinueStart()
    {
        // The UI manager object is activated and given a frame before any Singleton<UIManager>
        // call below.
        uiManager.SetActive(true);
        yield return new WaitForEndOfFrame();
		
        // Showing splash screen window instantly.
        Singleton<UIManager>.Instance.ShowScreen<SplashWindow>();
		
        // Starting game initialization.
        Singleton<UIManager>.Instance.ShowWindow<InitializeWindow>(null,false);

        int count = this.managersInitializationList.Count;
        for (int i = 0; i < count; i++)
        {
            // Before element 20 is activated, the round windows are enabled and one extra frame
            // passes. For 25 entries, elements 0–19 come up, then EnableRoundWindows runs, then
            // 20–24. A list of 20 or fewer never triggers it.
            if (i == 20)
            {
                // Showing previously created windows and wait for initialization.
                Singleton<UIManager>.Instance.EnableRoundWindows();
                yield return new WaitForEndOfFrame();
            }

            // Each activation is followed by a wait for end of frame, so activations are spread
            // over frames in list order.
            managersInitializationList[i].SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        // Runs only after every manager object is active: components are enabled first, then the
        // post objects.
        count = this.postManagersInitializationListMonobeh.Count;
        for (int i = 0; i < count; i++)
        {
            postManagersInitializationListMonobeh[i].enabled = true;
            yield return new WaitForEndOfFrame();
        }

        count = this.postManagersInitializationList.Count;
        for (int i = 0; i < count; i++)
        {
            postManagersInitializationList[i].SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        // Progress 0 marks the local startup as finished, before any server reply.
        UpgradeInitializeWindow(0);

        //unity application init is done
        StartRequests();
    }

    IEnumerator Pinger()
    {
        Ping p = new Ping("203.0.113.10");
        //no callback support, accroding docings this api is not stable, so simply wait little time itself
        float pingTime = 2.0f;
        while (!p.isDone)
        {
            yield return new WaitForEndOfFrame();
            pingTime -= Time.deltaTime;
            if (pingTime <= 0.0f)
                break;
        }

        Debug.Log("Ping done " + p.isDone + " Result:" + p.time);
        // Unity's Ping.time stays negative when no reply arrived, including when the budget ran
        // out first.
        isInIPv6Network = (p.time < 0);
        StartCoroutine(ContinueStart());
    }

    private void UpgradeInitializeWindow(int progress)
    {
        // Progress is applied only while InitializeWindow is the current window. Otherwise the
        // call does nothing.
        if (Singleton<UIManager>.Instance.curOpenedWindow is InitializeWindow)
        {
            (Singleton<UIManager>.Instance.curOpenedWindow as InitializeWindow).SetChecked(progress);
        }
    }

    #region init requests
    /// <summary>
    /// Start serial initial requests
    /// 
    /// first :  getSocalVKRequest
    /// second : requestCloudId (only for ios platform)
    /// third :  requestLogin (authenticate user)
    /// forth :  push token and game config requests
    /// </summary>
    private void StartRequests()
    {
        // First link of the chain. RequestCloudId is handed in as the continuation.
        ServerAPIMng.Instance.getSocalVKRequest.GetAndHandleSocalVK(RequestCloudId, false);
    }
    /// <summary>
    /// The request result is not read. Off iOS the chain continues synchronously.
    /// </summary>
    private void RequestCloudId(ServerRequestArgs args)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            NativeManager.RequestICloudID(OnCloudIdRequested);
        }
        else
        {
            OnCloudIdRequested();
        }
    }
    private void OnCloudIdRequested()
    {
        UpgradeInitializeWindow(1);
        ServerAPIMng.Instance.loginRequest.RequestLoginInfo(OnLoginRecievedInInitRequest,false);
    }
    private void OnLoginRecievedInInitRequest(ServerRequestArgs res)
    {
        // Failure is only logged; the chain goes on to push token and config anyway.
        if (!res.isSuccess)
        {
            Debug.LogError("OnLoginRecievedInInitRequest Login failed");
        }

        UpgradeInitializeWindow(2);

        // Sent with a null callback, so the config load below does not wait for it.
        ServerAPIMng.Instance.pushTokenRequest.RequestSendPushToken(null);

        ServerAPIMng.Instance.loadGameConfigRequest.LoadGameConfig(OnGameConfigRecievedInStartInitRequest);
    }
    private void OnGameConfigRecievedInStartInitRequest(ServerRequestArgs res)
    {
        if (!res.isSuccess)
        {
            Debug.LogError("OnGameConfigRecievedInStartInitRequest LoadGameConfig failed");
        }

        UpgradeInitializeWindow(3);

        // If already authed, the init window closes and the start flow runs. Otherwise the splash
        // screen is told login is done, and then the init window closes.
        if(SocialManager.GetIsSocialAuthed())
        {
            Singleton<UIManager>.Instance.HideWindow<InitializeWindow>();
            OnSkipSocialLogin();
        }
        else
        {
            ((SplashWindow)Singleton<UIManager>.Instance.curOpenedScreen).OnLoginDone();

            Singleton<UIManager>.Instance.HideWindow<InitializeWindow>();
        }
    }

    /// <summary>
    /// Public, so it is also reachable from outside the startup chain. The type check keeps
    /// StartGameWindow from being opened again when it is already current.
    /// </summary>
    public void OnSkipSocialLogin()
    {
        if(Singleton<UIManager>.Instance.curOpenedWindow == null || (Singleton<UIManager>.Instance.curOpenedWindow.GetType() != typeof(StartGameWindow)))
        {
            Singleton<UIManager>.Instance.HideScreen();
            Singleton<UIManager>.Instance.ShowWindow<StartGameWindow>();

            // Needs a noobAssist block with games above 0 and reward below 50. For example, games
            // = 3 and reward = 20 shows the window; reward = 50 does not.
            if (AppConfigManager.Instance.remoteConfig.noobAssist != null && AppConfigManager.Instance.remoteConfig.noobAssist.games > 0 && AppConfigManager.Instance.remoteConfig.noobAssist.reward < 50)
            {
                Singleton<UIManager>.Instance.ShowWindow<GamesAwardWindow>();
            }

            // The daily award window opens on top when onlineStep is positive.
            if (AppConfigManager.Instance.remoteConfig.onlineStep > 0)
            {
                Singleton<UIManager>.Instance.ShowWindow<DailyAwardWindow>();
            }
        }
    }
    #endregion
}
