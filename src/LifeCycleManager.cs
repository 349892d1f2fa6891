/*
 * Drives the switch between lobby and round. TryStartRound launches a start task whose outcome
 * either enters the round or shows a failure notice. A round ends through TryFinishRound, a server
 * finish event, a disconnect or an application pause, and State guards the event-driven paths.
 * Entering or leaving a round fans out to the UI, joystick, booster, sound and Hero components,
 * and finishing also updates the played-round counters in PlayerProfile.
 */
using Core;
using Debug = UnityEngine.Debug;
using System.Collections;
using UnityEngine;

/// <summary>
/// Round life cycle
/// </summary>
public class LifeCycleManager : Singleton<LifeCycleManager>
{
    public enum GameState
    {
        gameLobby,
        gameRound
    }

    public GameState State;
    public double LastGameStartedTime { get; private set; }


    public void TryStartRound(string roomId = "")
    {
        // Offline starts fail at once: the no-internet notice is shown, and the failure handler
        // runs with a null task, which also shows the connection-lost notice.
        if (!NativeManager.GetIsOnline())
        {
            Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.noInternet);
            OnGameStartingFailed(null);
            return;
        }

        // Completion enters the round and failure shows a notice; both paths hide the loading
        // popup.
        var task = new StartRoundBustRoomsTask(roomId);
        task.AddOnComplete(OnGameStartingCompleted);
        task.AddOnFail(OnGameStartingFailed);
        task.Launch();
    }

    public void TryFinishRound()
    {
        // The round state is left first, so the disconnect and finish events raised by telling
        // the server do not end the round again; then local microbes are cleared before the
        // round-end flow runs.
        State = GameState.gameLobby;
        Singleton<ServerSyncManager>.Instance.InterruptRoundOnServer();
        Singleton<GameObjectFactory>.Instance.PlayerMicrobes.Clear();
        OnRoundFinished();
    }


    private void OnGameStartingCompleted(Core.Task t)
    {
        Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();
        OnRoundStarted();
    }

    private void OnGameStartingFailed(Core.Task t)
    {
        Debug.Log("Start battle fail");
        Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();
        Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.connectionLost);
    }

    private void OnRoundStarted()
    {
        State = GameState.gameRound;
        SoundMng.OnGameStarted();
        HideLobbyUI();
        ShowRoundUI();
        Singleton<PlayerModelManager>.Instance.chestsModel.ClearNewChests();

        // Recorded after the round UI is shown. OnRoundFinished compares against it to decide
        // whether the round counts as normal length.
        LastGameStartedTime = PlayerProfile.GetCurrentTime();
    }

    private void OnRoundFinished()
    {
        State = GameState.gameLobby;
        HideRoundUI();

        PlayerProfile.SetTotalRoundGamesPlayed(PlayerProfile.GetTotalRoundGamesPlayed() + 1);
        // Rounds longer than 40 units of PlayerProfile.GetCurrentTime count as normal length and
        // turn off CanStartWithMass400. Shorter rounds only raise the total count.
        if ((PlayerProfile.GetCurrentTime() - LastGameStartedTime) > 40)
        {
            PlayerProfile.SetNormalLenghtRoundGamesPlayed(PlayerProfile.GetNormalLenghtRoundGamesPlayed() + 1);
            PlayerProfile.CanStartWithMass400 = false;
        }

        #region Experience
        // Hero ends its round before the round-end window runs.
        Hero.Instance.OnFinishGame();
        #endregion

        Singleton<RoundEndWindowManager>.Instance.OnRoundEnd();
    }

    private void HideRoundUI()
    {
        Singleton<RoundControls>.Instance.HandleHide();
        Singleton<JoystickManager>.Instance.OnFinishGame();
        Singleton<BoosterPanelController>.Instance.OnGameFinishStart();
        Singleton<TurboButtonController>.Instance.OnGameFinished();
    }

    private void HideLobbyUI()
    {
        Singleton<UIManager>.Instance.HideWindow<StartGameWindow>(false);
        Singleton<UIManager>.Instance.HideScreen();
    }

    private void ShowRoundUI()
    {
        Singleton<JoystickManager>.Instance.OnGameStarted();
        Singleton<PlayerModelManager>.Instance.scoreModel.ResetScoreOnGameStart();
        Singleton<LeaderboardWindow>.Instance.ResetLeaderboard();
        Singleton<RoundControls>.Instance.HandleShow(false);
        // Hero captures its round baselines here, as part of showing the round UI.
        Singleton<Hero>.Instance.OnStartGame();
        Singleton<TurboButtonController>.Instance.OnGameStarted();
        Singleton<BoosterPanelController>.Instance.OnGameFinishStart();
    }

    private void ShowLobbyUI()
    {
        Singleton<UIManager>.Instance.ShowWindow<StartGameWindow>();
    }

    private void Start()
    {
        Debug.LogWarning("Start LifeCycleManager");
        State = GameState.gameLobby;
        Singleton<PlayerModelManager>.Instance.scoreModel.ResetScore();

        // The native splash screen is hidden one second after Start.
        StartCoroutine(HideSplashScreen());

        // Both handlers check State, so server events outside a round are ignored.
        Singleton<ServerSyncManager>.Instance.OnDisconnectedEvent += OnDisconnectedEvent;
        Singleton<ServerSyncManager>.Instance.OnFinishGameEvent += OnFinishGameEvent;
    }

    private IEnumerator HideSplashScreen()
    {
        yield return new WaitForSeconds(1f);
        NativeManager.HideSpashScreen();
    }

    private void OnDisconnectedEvent(object data)
    {
        Debug.Log("OnDisconnectedEvent");
        if (State == GameState.gameRound)
        {
            // A lost connection during a round disables the rate window, shows a notice and ends
            // the round locally.
            AppConfigManager.Instance.rateWinDisabled = true;
            Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.connectionLost);
            TryFinishRound();
        }
    }

    private void OnFinishGameEvent(object data)
    {
        // A finish event that arrives after TryFinishRound has already switched to the lobby is
        // ignored here.
        if (State != GameState.gameRound)
        {
            return;
        }

        OnRoundFinished();
    }

    public void OnGameStopButtonPressed()
    {
        Singleton<UIManager>.Instance.ShowWindow<StopRoundWindow>();
    }

    public void OnTalkSmilePressed(int index_)
    {
        Singleton<ServerSyncManager>.Instance.SendSmile(index_);
    }

    private void OnApplicationPause(bool pause)
    {
        // Sending the app to the background mid-round ends the round.
        if (pause && State == GameState.gameRound)
        {
            TryFinishRound();
        }
    }

}
