/*
 * Keeps one WebSocket connection to a game-room server, found by room id, and hands its binary
 * messages to listeners on the Unity main thread. Connect starts a coroutine that opens the socket
 * and waits for its open event. Once connected, a second coroutine drains the locked message queue
 * each frame and records the gaps between messages in a ring buffer. Socket errors and server
 * closes become ConnectionLost through CheckError, and Update then retries on a timer up to a
 * limit. While connected, Update uses the averaged gaps to turn prediction on and to show or hide
 * a slow-connection notice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WebSocketSharp;

public class ServerRoomConnectionManager : Singleton<ServerRoomConnectionManager> {
    private const float RETRY_CONNECTION_PERIOD = 3f;
    private const int RETRY_MAX_COUNT = 10;
    public readonly int USE_PREDICTION_MIN_DELAY = 165; //ms
    /// <summary>
    /// The same 165 ms threshold as USE_PREDICTION_MIN_DELAY, given in seconds.
    /// </summary>
    public readonly float USE_PREDICTION_MIN_DELAY_IN_SECONDS = 0.165f;
    public Action<byte[]> OnMessage;
    public Action OnConnect;
    public Action OnDisconnect;
    public Action OnConnectionFailed;

    private WebSocket m_Socket;
     private Queue<byte[]> m_Messages = new Queue<byte[]>();
    public string latestRoomId { get; private set; }
    public string latestHost { get; private set; }
    private string errorMessage = string.Empty;
    public bool usePrediction { get; protected set; }
    public bool isMaxPredictionDelayReached { get; protected set; }
    private const int delayArraySize = 10;
    private const int timestampArraySize = 10;
    private int curRetrycount = 0;
    private float retryConnectionTimer = RETRY_CONNECTION_PERIOD;
    private float checkConnectionTimer = 0f;
    private int[] delayArray = new int[delayArraySize];
    private int currentDelayArrayIndex;
    private bool isSendingDatas;
    private int currentTimestampArrayIndex = -1;
    private int[] timestampArray = new int[timestampArraySize];
    private byte[] tmpMessage = null;
	private bool _slowConnectionShowen;
    public ConnectionState currentConnectionState {get; private set; }
    /// <summary>
    /// Always divides by all 10 slots, including ones not yet written, so early readings are low:
    /// two gaps of 200 give 400 / 10 = 40.
    /// </summary>
    public int avarageDelay
    {
        get { 
			int result = 0;
			for( int i = 0; i < delayArraySize; i++ ){
				result+=delayArray[i];
			}
			return result / delayArraySize;
        }
    }
	/// <summary>
	/// Ring buffer of message gaps. The setter moves the index forward before writing, so the
	/// getter returns the newest value; since the index starts at 0, the first value lands in slot
	/// 1.
	/// </summary>
	protected int currentDelay {
		get {
			return delayArray[currentDelayArrayIndex];
		}
		set {
			currentDelayArrayIndex = currentDelayArrayIndex + 1;
			if(currentDelayArrayIndex >= delayArraySize){
				currentDelayArrayIndex = 0;
			}

			delayArray[currentDelayArrayIndex] = value;
		}
	}

    /// <summary>
    /// Ring buffer of arrival times. The index starts at -1, so the first write goes to slot 0, and
    /// before any write the getter reports int.MinValue.
    /// </summary>
    protected int activeServerTimestamp
    {
        get
        {
            if (currentTimestampArrayIndex == -1)
            {
                return int.MinValue;
            }

            return timestampArray[currentTimestampArrayIndex];
        }
        set
        {
            currentTimestampArrayIndex = currentTimestampArrayIndex + 1;
            if (currentTimestampArrayIndex >= timestampArraySize)
            {
                currentTimestampArrayIndex = 0;
            }

            timestampArray[currentTimestampArrayIndex] = value;
        }
    }

    protected override void Awake() {
        base.Awake();
        isSendingDatas = false;
        usePrediction = false;
        currentConnectionState = ConnectionState.Disconnected;
    }
	private void Start() {
        DiagnosticLog("Start ServerRoomConnectionManager");
	}
    public void Connect(string roomId) {
        DiagnosticLog("roomId:" + roomId);
        // Calls made while connecting or connected are ignored, so no second socket is opened.
        // ConnectionLost is allowed through, which is how Update's retries get in.
        if (currentConnectionState == ConnectionState.Connecting || currentConnectionState == ConnectionState.Connected)
        {
            Debug.Log("Try connect if connection state " + currentConnectionState);
            return;
        }
        StartCoroutine(StartConnect(roomId));
    }
    public void Send(byte[] rawData)
    {
        // When not connected, the data is dropped and only an error is logged; nothing queues it
        // for later.
        if (currentConnectionState != ConnectionState.Connected)
        {
            Debug.LogError("Try send to disconnect socket");
            return;
        }
        m_Socket.SendAsync(rawData, null);
    }
    public void Disconnect()
    {
        // Returning early here means OnDisconnect fires only once for each connection that was not
        // already Disconnected.
        if (currentConnectionState == ConnectionState.Disconnected)
            return;
        DiagnosticLog();
        if(m_Socket != null)
            m_Socket.Close();
        m_Socket = null;
        // What the closed socket left unread or reported is not the next connection's.
        lock (m_Messages)
            m_Messages.Clear();
        errorMessage = string.Empty;
        currentConnectionState = ConnectionState.Disconnected;
        // A new connection is judged afresh, 5 s after it opens.
        checkConnectionTimer = 0f;
        if(OnDisconnect != null)
            OnDisconnect();
    }

    IEnumerator StartConnect(string roomId)
    {
        Debug.Log("Start connect");
        currentConnectionState = ConnectionState.Connecting;
        // The host address comes from the room model, so the room id must be known to
        // PlayerModelManager.
        ServerRoomModel roomModel = PlayerModelManager.Instance.serverRoomsModel.GetRoomById(roomId);
        latestRoomId = roomId;
        latestHost = roomModel.address;
        DiagnosticLog("latestHost:" + latestHost);
        m_Socket = new WebSocket(latestHost);

        // websocket-sharp raises these events off the Unity main thread, so handlers only store
        // data or flip state; messages are handed to listeners later from the RecieveDatas
        // coroutine on the main thread, through the queue under its lock.
        m_Socket.OnMessage += (sender, e) =>
        {
            lock (m_Messages)
                m_Messages.Enqueue(e.RawData);
        };
        m_Socket.OnOpen += (sender, e) =>
        {
            currentConnectionState = ConnectionState.Connected;
        };
        m_Socket.OnError += (sender, e) => {
            errorMessage = e.Message;
        };
        // A close the server makes, with no error before it, is a lost connection as an error
        // is; our own Close has already let go of the socket.
        m_Socket.OnClose += (sender, e) => {
            if (sender == m_Socket && string.IsNullOrEmpty(errorMessage))
                errorMessage = "Connection closed: " + e.Code;
        };

        m_Socket.ConnectAsync();
        // OnOpen, running on the socket's thread, ends this wait by setting Connected. If
        // CheckError finds an error, StopAllCoroutines ends this coroutine here, so OnConnect is
        // not raised.
        while (currentConnectionState == ConnectionState.Connecting) {
            CheckError();
            yield return 0;
        }
        DiagnosticLog("Connected " + latestHost);
        // OnConnect is raised whenever the wait ends without this coroutine being stopped,
        // including when Disconnect is called from outside. The receive loop starts only if the
        // state is Connected.
        if (OnConnect != null)
            OnConnect();
        if (currentConnectionState == ConnectionState.Connected) {
            // Resetting the count here gives each later loss the full set of retries.
            curRetrycount = 0;
            StartCoroutine(RecieveDatas());
        }
            
    }

    void CheckError() {
        if (string.IsNullOrEmpty(errorMessage))
            return;
        Debug.LogError("WebSocket error. Message: " + errorMessage);
        errorMessage = string.Empty;
        // This also stops the coroutine that called it, whether StartConnect or RecieveDatas.
        StopAllCoroutines();
        Disconnect();
        // Set after Disconnect, which leaves Disconnected, so Update's retry branch takes over.
        // OnDisconnect has already fired by this point.
        currentConnectionState = ConnectionState.ConnectionLost;
    }

    IEnumerator RecieveDatas()
    {
        
        while (currentConnectionState == ConnectionState.Connected)
        {
            if (m_Messages.Count > 0 && !isSendingDatas)
            {
                // Every message queued so far is delivered in the same frame, not one per frame.
                while (m_Messages.Count > 0)
                {
                    lock (m_Messages)
                        tmpMessage = m_Messages.Dequeue();
                    // The delay is the client-side gap between consecutive arrivals: messages at
                    // 1000 and 1200 record 200.
                    currentDelay = TimeManager.Timestamp - activeServerTimestamp;
                    activeServerTimestamp = TimeManager.Timestamp;
                    if (OnMessage != null)
                        OnMessage(tmpMessage);
                }
            }
            CheckError();
            // Errors are checked once per frame, at the end of the frame, after any messages are
            // delivered.
            yield return new WaitForEndOfFrame();
        }
    }
        
    private void Update()
    {
        // Every RETRY_CONNECTION_PERIOD seconds one retry is made; after RETRY_MAX_COUNT ticks (10
        // x 3 s = about 30 s) the state drops to Disconnected and OnConnectionFailed fires once.
        // curRetrycount starts again from 0 once a connection opens, so each loss gets them all.
        if (currentConnectionState == ConnectionState.ConnectionLost) {
            retryConnectionTimer -= Time.deltaTime;
            if (retryConnectionTimer < 0) {
                retryConnectionTimer = RETRY_CONNECTION_PERIOD;
                curRetrycount++;
                if (curRetrycount >= RETRY_MAX_COUNT) {
                    Debug.Log("Max reconnect " + latestHost);
                    currentConnectionState = ConnectionState.Disconnected;
                    if (OnConnectionFailed != null)
                        OnConnectionFailed();
                }
                else {
                    Debug.Log("Reconnect " + latestHost);
                    Connect(latestRoomId);
                }
            }
            // Keeps the 5 s wait before judging the connection at zero while retrying.
            checkConnectionTimer = 0f;
        } else if (currentConnectionState == ConnectionState.Connected) {
            checkConnectionTimer += Time.deltaTime;
            // The timer is not reset after it passes 5 s, so from then on prediction and the slow
            // notice are judged again every frame.
            if(checkConnectionTimer >= 5f) {
                
                usePrediction = avarageDelay > USE_PREDICTION_MIN_DELAY;
                // This is true when no message has arrived for longer than the prediction limit,
                // even if the average gap is low.
                isMaxPredictionDelayReached = (TimeManager.Timestamp - activeServerTimestamp) > TransformableBehaviour.MaxPredictionDelayInMilliseconds;
                
                bool showSlowConnetion = isMaxPredictionDelayReached || avarageDelay > 600;
                ShowSlowConnection(showSlowConnetion);

                if (showSlowConnetion)
                {
                    // Nothing in this class sets this back to false, so one slow spell disables it
                    // for the rest of the object's life.
                    AppConfigManager.Instance.rateWinDisabled = true;                
                }
                
            }
        }
    }
	
	/// <summary>
	/// The flag makes the show and hide notifications fire only when visibility changes, not on
	/// every call.
	/// </summary>
	private void ShowSlowConnection(bool visible)
	{
		if(visible){
			if(!_slowConnectionShowen){
				UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.slowInternet, null);
				_slowConnectionShowen = true;
			}
		} else {
			if(_slowConnectionShowen){
				UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.hideSlowInternet, null);
				_slowConnectionShowen = false;
			}
		}
	}


    public override void OnDestroy()
    {
        base.OnDestroy();
        if (currentConnectionState == ConnectionState.Disconnected)
            return;
        // Stops the connect and receive coroutines and closes the socket, so no socket outlives
        // the object.
        StopAllCoroutines();
        Disconnect();
    }
    private void DiagnosticLog(string msg = "") {
    }
}
