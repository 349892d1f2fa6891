/*
 * Last step of starting a round: spawns the hero on the room server and waits for it to report the
 * game running. It reads the battle config stored by StartRoundRoomConfigTask and sets up the
 * hero's battle quests from it. It then sends a byte packet holding the user name and the server's
 * key. ServerSyncManager's start-status event decides the outcome, and Complete and Fail both drop
 * that subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;
using Debug = UnityEngine.Debug;
using System;

public class StartRoundHeroSpawnTask : Core.SubscribableTask<StartRoundHeroSpawnTask>
{
    public StartRoundHeroSpawnTask()
    {
        
    }

    public override void Activate()
    {
        base.Activate();

        // Uses the first task found that holds a response. Finding no such task, or none with a
        // response, fails this task.
        List<Core.Task> tasks = Core.Manager.FindActive(Core.Task.GetTypeId<StartRoundRoomConfigTask>());
        if (tasks == null)
        {
            Debug.LogError("StartRoundHeroSpawnTask cannot found active StartRoundRoomConfigTask task");
            Fail();
            return;
        }
        for (int i = 0; i < tasks.Count; ++i)
        {
            if (tasks[i] != null && ((StartRoundRoomConfigTask)tasks[i]).ConfigResponce != null)
            {
                ProcessBattleConfig(((StartRoundRoomConfigTask)tasks[i]).ConfigResponce);
                return;
            }
        }
        Debug.LogError("StartRoundHeroSpawnTask cannot found active StartRoundRoomConfigTask task");
        Fail();
       
    }

    private void ProcessBattleConfig(ServerRequestArgs args)
    {
        Debug.Log("ProcessBattleConfig:" + args.jsonAnswer);
        StartGameResponce responce = JsonUtils.GetObjectFromJson<StartGameResponce>(args.jsonAnswer);
        // Quests are set up even when the JSON yields no object, with null passed as the tasks.
        Singleton<Hero>.Instance.SetupBattleQuests(responce != null ? responce.tasks : null);

        bool hasToEnd = false;
        string nickName = string.Empty;
        string _key = string.Empty;

        if (Singleton<PlayerModelManager>.Instance.userInfoModel != null && Singleton<PlayerModelManager>.Instance.userInfoModel.userName != null)
        {
            nickName = Singleton<PlayerModelManager>.Instance.userInfoModel.userName;
        }
        else
        {
            Debug.LogError("StartRoundHeroSpawnTask: user name error");
            hasToEnd = true;
        }

        if (responce != null && responce.key != null && responce.key.Length > 0)
        {
            _key = responce.key;
        }
        else
        {
            Debug.LogError("StartRoundHeroSpawnTask: server key error");
            hasToEnd = true;
        }

        // Both the user name and the key are checked before failing, so each missing value gets
        // logged.
        if (hasToEnd)
        {
            Fail();
            return;
        }

        Singleton<ServerSyncManager>.Instance.SetupRoundStartHeroWaiting();
        // The handler is attached before the packet is sent, so it is in place for any status
        // change that follows.
        Singleton<ServerSyncManager>.Instance.OnChangeStartStatus += OnChangeStartStatusEvent;

        // Send Spawn player
        try
        {
            const char command = (char)0xFFFF;
            string packageString = command + _key;

            // Layout: one zero byte, the name's chars, one char of value 0xFFFF, then the key's
            // chars, two bytes each as Buffer.BlockCopy copies a char array. Name "Bob" with a
            // 3-char key gives 1 + 2*(3 + 4) = 15 bytes: the name at bytes 1 to 6, the 0xFFFF char
            // at 7 to 8, and the key at 9 to 14.
            int payloadLength = 1 +
                       2 * (nickName.Length
                       + packageString.Length);

            var bytes = new byte[payloadLength];

            int i = 0;
            bytes[i++] = 0;

            int btNick = 2 * nickName.Length;
            System.Buffer.BlockCopy(nickName.ToCharArray(), 0, bytes, i, btNick);
            i += btNick;

            int btKey = 2 * packageString.Length;
            System.Buffer.BlockCopy(packageString.ToCharArray(), 0, bytes, i, btKey);
            i += btKey;


            Singleton<ServerRoomConnectionManager>.Instance.Send(bytes);
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            Fail();
        }
        
    }

    private void OnChangeStartStatusEvent(System.Object data)
    {
        Debug.Log("OnChangeStartStatusEvent: " + (ServerSyncManager.StartStatus)data);
        // Only gameRunning counts as success; any other status fails the spawn.
        if ((int)data == (int)ServerSyncManager.StartStatus.gameRunning)
        {
            Complete();
        }else
        {
            Fail("OnChangeStartStatusEvent: " + ((ServerSyncManager.StartStatus)data).ToString());
        }
    }

    public override void Complete()
    {
        Singleton<ServerSyncManager>.Instance.OnChangeStartStatus -= OnChangeStartStatusEvent;
        base.Complete();
    }

    public override void Fail(object failReason = null)
    {
        // Removing a handler that was never attached does nothing in C#, so this also covers
        // failures before the subscription.
        Singleton<ServerSyncManager>.Instance.OnChangeStartStatus -= OnChangeStartStatusEvent;
        Debug.LogError("StartRoundHeroSpawnTask FAIL reson:" + failReason);
        base.Fail(null);
    }
}
