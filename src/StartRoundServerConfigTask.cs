/*
 * Makes sure the game config is loaded before a round starts. If BonusConfigMng already holds
 * bonus configs, the task completes at once. Otherwise it asks the server for the game config and
 * completes on success, or shows a no-internet notification and fails.
 */
using UnityEngine;
using Core;
using Debug = UnityEngine.Debug;

public class StartRoundServerConfigTask : Core.SubscribableTask<StartRoundServerConfigTask>
{
    

    public StartRoundServerConfigTask() 
    {
        
    }

    public override void Activate()
    {
        base.Activate();

        if (Singleton<BonusConfigMng>.Instance.BonusConfigs.Count > 0)
        {
            Complete();
        }
        else
        {
            Singleton<ServerAPIMng>.Instance.loadGameConfigRequest.LoadGameConfig(OnServerConfigLoaded);
        }
    }

    private void OnServerConfigLoaded(ServerRequestArgs args_)
    {
        if (!args_.isSuccess)
        {
            Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.noInternet, null);
            Fail("server config UnSuccess");
        }
        else
        {
            Complete();
        }
    }
    public override void Complete()
    {
        base.Complete();
    }

    public override void Fail(object failReason = null)
    {
        Debug.LogError("StartRoundServerConfigTask FAIL reson:" + failReason.ToString());
        base.Fail(null);
    }
}
