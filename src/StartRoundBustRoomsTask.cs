/*
 * Starts a round by trying rooms one after another until a StartRoundTask succeeds. The chosen
 * room goes first, then each other room from a snapshot of the player's room list, in list order.
 * Each failure of StartRoundTask moves on to the next room, and the task fails once none remain.
 * For example, rooms A, B and C with B chosen tries B, then A, then C.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;
using Debug = UnityEngine.Debug;

public class StartRoundBustRoomsTask : Core.SubscribableTask<StartRoundBustRoomsTask>
{   
    private bool _baseRoomBusted = false;
    private string _roomId;
    private List<ServerRoomModel> _rooms = new List<ServerRoomModel>();

    public StartRoundBustRoomsTask(string roomId)
    {   
        // An empty id falls back to the latest room id, and if that is empty too, to the first
        // listed room. With no rooms the id stays empty, and Activate fails on its first attempt.
        if (string.IsNullOrEmpty(roomId))
        {
            _roomId = Singleton<ServerRoomConnectionManager>.Instance.latestRoomId;

            if (string.IsNullOrEmpty(Singleton<ServerRoomConnectionManager>.Instance.latestRoomId))
            {
                if (Singleton<PlayerModelManager>.Instance.serverRoomsModel.rooms.Count > 0)
                {
                    _roomId = Singleton<PlayerModelManager>.Instance.serverRoomsModel.rooms[0].id;
                }
            }
        }
        else
        {
            _roomId = roomId;
        }
    }

    public override void Activate()
    {
        base.Activate();

        // A copy, so removing tried rooms leaves the model's list untouched; the chosen room is
        // removed so it is not tried twice.
        _rooms = new List<ServerRoomModel>(Singleton<PlayerModelManager>.Instance.serverRoomsModel.rooms);

        for (int i = 0; i < _rooms.Count; i++)
        {
            if (_rooms[i].id == _roomId)
            {
                _rooms.RemoveAt(i);
                break;
            }
        }

        StartConnectionToNextRoom();
    }

    private void StartConnectionToNextRoom()
    {
        string roomId = string.Empty;

        if (_baseRoomBusted == false)
        {
            roomId = _roomId;
            _baseRoomBusted = true;
        }
        else
        {
            if (_rooms.Count > 0)
            {
                roomId = _rooms[0].id;

                _rooms.RemoveAt(0);
            }
        }

        if (string.IsNullOrEmpty(roomId))
        {
            Fail(null);
            return;
        }

        Debug.Log("##### conected to room:" + roomId);

        StartRoundTask task = new StartRoundTask(roomId);
        task.AddOnComplete(OnGameStartingCompleted);
        task.AddOnFail(OnGameStartingFailed);
        task.Launch();
    }

    private void OnGameStartingCompleted(Core.Task t)
    {
        Complete();
    }

    private void OnGameStartingFailed(Core.Task t)
    {
        StartConnectionToNextRoom();
    }

    public override void Complete()
    {
        base.Complete();
    }

    public override void Fail(object failReason = null)
    {
        if(failReason == null)
        {
            Debug.LogError(" StartRoundBustRoomsTask Fail null");
        }
        else
        {
            Debug.LogError(" StartRoundBustRoomsTask Fail " + failReason.ToString());
        }
        // The reason is only logged; the base always receives null.
        base.Fail(null);
    }
}
