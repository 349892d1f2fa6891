/*
 * Runs the round-start steps in order as one SequenceTask: user name, tutorial, server config,
 * room connect, room config, then hero spawn. It completes when the whole sequence completes, and
 * fails without a reason when the sequence fails.
 */
using UnityEngine;
using Core;

public class StartRoundTask : Core.SubscribableTask<StartRoundTask>
{
    private string _roomId;   

    public StartRoundTask()
    {
        _roomId = Singleton<ServerRoomConnectionManager>.Instance.latestRoomId;
    }

    public StartRoundTask(string roomId)
    {
        // A null or empty id falls back to the latest room id, as the parameterless constructor
        // does.
        if (string.IsNullOrEmpty(roomId))
        {
            _roomId = Singleton<ServerRoomConnectionManager>.Instance.latestRoomId;
        }else
        {
            _roomId = roomId;
        }
    }

    public override void Activate()
    {
        base.Activate();

        SequenceTask task = new SequenceTask();
        task.Add<StartRoundUserNameTask>(new StartRoundUserNameTask()); 
        task.Add<StartRoundTutorialTask>(new StartRoundTutorialTask()); 
        task.Add<StartRoundServerConfigTask>(new StartRoundServerConfigTask());
        task.Add<StartRoundRoomConnectTask>(new StartRoundRoomConnectTask(_roomId));     
        // Must come before the hero spawn step, which reads the response this step stores.
        task.Add<StartRoundRoomConfigTask>(new StartRoundRoomConfigTask());        
        task.Add<StartRoundHeroSpawnTask>(new StartRoundHeroSpawnTask());

        task.AddOnComplete(OnTaskComplete);
        task.AddOnFail(OnTaskFailed);
        task.Launch();
    }

    private void OnTaskComplete(SequenceTask task_)
    {
        Complete();
    }

    private void OnTaskFailed(SequenceTask task_)
    {
        Fail();
    }

    public override void Complete()
    {
        base.Complete();
    }

    public override void Fail(object failReason = null)
    {
        base.Fail();
    }
}
