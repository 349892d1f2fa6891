/*
 * Sends the start-battle request for the room and keeps a successful response in ConfigResponce,
 * where StartRoundHeroSpawnTask reads it. If the room connection is down, it first connects to the
 * latest room and sends once OnConnect fires. A disconnect while waiting fails the task. A failed
 * response shows a notification and fails.
 */
using UnityEngine;
using Core;
using Debug = UnityEngine.Debug;

public class StartRoundRoomConfigTask : Core.SubscribableTask<StartRoundRoomConfigTask>
{
    public ServerRequestArgs ConfigResponce { get; private set; }

    public StartRoundRoomConfigTask()
    {
        
    }

    public override void Activate()
    {
        base.Activate();
        

        if (Singleton<ServerRoomConnectionManager>.Instance.currentConnectionState == ConnectionState.Connected)
        {
            HandleServerRequest();
        }
        else
        {
            Singleton<ServerRoomConnectionManager>.Instance.Connect(Singleton<ServerRoomConnectionManager>.Instance.latestRoomId);

            Singleton<ServerRoomConnectionManager>.Instance.OnConnect += OnConnect;
            Singleton<ServerRoomConnectionManager>.Instance.OnDisconnect += OnDisconnect;
        }
    }

    private void HandleServerRequest()
    {
        bool activateStartingMassCheat = PlayerProfile.CanStartWithMass400;

        // && binds tighter than ||, so the cheat flag alone turns big mass on; otherwise an active
        // VIP status and the profile setting are both needed.
        bool isStartWithBigMas = Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipActive()
            && PlayerProfile.StartWithBigMass
            || activateStartingMassCheat;

        Singleton<ServerAPIMng>.Instance.startBattleRequest.SendStartBattle(isStartWithBigMas, activateStartingMassCheat,
                                                                                (int)Singleton<PlayerModelManager>.Instance.skinPacksModel.curAvatarId,
                                                                                Singleton<ServerRoomConnectionManager>.Instance.latestRoomId,
                                                                                OnStartBattleResponce);

    }

    private void OnConnect()
    {
        // Both handlers are removed whichever one fires, so only the first connect or disconnect
        // is acted on.
        Singleton<ServerRoomConnectionManager>.Instance.OnConnect -= OnConnect;
        Singleton<ServerRoomConnectionManager>.Instance.OnDisconnect -= OnDisconnect;

        HandleServerRequest();
    }

    private void OnDisconnect()
    {
        Singleton<ServerRoomConnectionManager>.Instance.OnConnect -= OnConnect;
        Singleton<ServerRoomConnectionManager>.Instance.OnDisconnect -= OnDisconnect;

        Fail("OnDisconnect");
    }

    private void OnStartBattleResponce(ServerRequestArgs args)
    {
        if (!args.isSuccess)
        {
            Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.someWrong, null);
            Fail("OnStartBattleResponce UnSuccess");
        }
        else
        {
            
            // Stored before Complete, so the hero spawn step finds it set once this step has
            // completed.
            ConfigResponce = args;
            Complete();
        }
    }

    public override void Complete()
    {
        base.Complete();
    }

    public override void Fail(object failReason = null)
    {
        Debug.LogError("StartRoundRoomConfigTask FAIL reson:" + failReason.ToString());
        base.Fail(null);
    }
}
