/*
 * Makes sure the room connection points at the requested room's host within a time limit. If it is
 * already connected to that host, it completes at once; with no connection it connects and
 * completes on OnConnect. When connected elsewhere, it disconnects, reconnects to the room on the
 * disconnect event, and fails if a second disconnect arrives. A per-frame timer fails the task if
 * it is still running after four seconds.
 */
using UnityEngine;
using Core;
using Debug = UnityEngine.Debug;

public class StartRoundRoomConnectTask : Core.SubscribableTask<StartRoundRoomConnectTask>
{
    private bool _taskExecuting = false;

    private string _roomId;
    private bool _failOnDisconected = false;
    /// <summary>
    /// Seconds left before OnUpdate fails the task, counted down by frame time.
    /// </summary>
    private float _interruptTimer = 4;

    public StartRoundRoomConnectTask(string roomId)
    {
        _roomId = roomId;
    }

    public override void Activate()
    {
        base.Activate();

        _taskExecuting = true;

        // Registered before the room lookup, so even the early Fail below passes through Fail's
        // removal of this handler.
        TaskUpdateManager.Instance.AddOnUpdate(OnUpdate);

        ServerRoomModel model = Singleton<PlayerModelManager>.Instance.serverRoomsModel.GetRoomById(_roomId);
        if (model == null)
        {
            Fail("room == null");
            return;
        }

        if (Singleton<ServerRoomConnectionManager>.Instance.latestHost == model.address)
        {
            if (Singleton<ServerRoomConnectionManager>.Instance.currentConnectionState == ConnectionState.Connected)
            {
                Complete();
                return;
            }
        }

        // Reached when the host differs or the connection is not up; a connection to another host
        // is dropped first, and the reconnect happens in OnDisconnect.
        if (Singleton<ServerRoomConnectionManager>.Instance.currentConnectionState != ConnectionState.Connected)
        {
			Singleton<ServerRoomConnectionManager>.Instance.OnConnect += OnConnected;
            Singleton<ServerRoomConnectionManager>.Instance.Connect(_roomId);
        }
        else
        {
            Singleton<ServerRoomConnectionManager>.Instance.OnDisconnect += OnDisconnect;
            Singleton<ServerRoomConnectionManager>.Instance.Disconnect();
        }
    }

    private void OnUpdate()
    {
        _interruptTimer -= Time.deltaTime;

        if (_interruptTimer <= 0 && _taskExecuting) 
        {
            Fail("### StartRoundBustRoomsTask TimeOut");
        }
    }

    private void OnConnected()
    {
		Singleton<ServerRoomConnectionManager>.Instance.OnConnect -= OnConnected;
        Complete();
    }

    private void OnDisconnect()
    {
        // The flag is set after the first reconnect starts, so a second disconnect fails the task
        // instead of reconnecting again.
        if(_failOnDisconected)
        {
			Singleton<ServerRoomConnectionManager>.Instance.OnConnect -= OnConnected;
            Fail("_failOnDisconected");
            return;
        }
        Singleton<ServerRoomConnectionManager>.Instance.OnConnect += OnConnected;
        Singleton<ServerRoomConnectionManager>.Instance.Connect(_roomId);
        _failOnDisconected = true;
    }

    /// <summary>
    /// Stops the timer and lets go of the connection's events, so neither a timeout nor a later
    /// connect or disconnect reaches the task after it ends.
    /// </summary>
    public override void Complete()
    {
        _taskExecuting = false;
        TaskUpdateManager.Instance.RemoveOnUpdate(OnUpdate);
        Singleton<ServerRoomConnectionManager>.Instance.OnConnect -= OnConnected;
        Singleton<ServerRoomConnectionManager>.Instance.OnDisconnect -= OnDisconnect;
        base.Complete();
    }

    public override void Fail(object failReason)
    {
        _taskExecuting = false;
        TaskUpdateManager.Instance.RemoveOnUpdate(OnUpdate);
        Singleton<ServerRoomConnectionManager>.Instance.OnConnect -= OnConnected;
        Singleton<ServerRoomConnectionManager>.Instance.OnDisconnect -= OnDisconnect;
        Debug.LogError("StartRoundRoomConnectTask FAIL reson:" + failReason.ToString());
        base.Fail(null);
    }
}
