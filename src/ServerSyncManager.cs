/*
 * Keeps the client game in step with a game server over a socket connection. It subscribes to the
 * connection manager's connect, disconnect and message events, splits each received buffer into
 * length-prefixed packets, and dispatches each packet by its leading type byte to parsers. The
 * parsers create, update and destroy spikes, microbes, food, bonuses and bullets through the
 * object factory, and pass score, boosts, inventory, leaderboard and quest data to other
 * singletons. Food and bonus spawns are queued by id and drained a few per frame. Each frame it
 * also advances the round state, sends player input as small binary messages, and ends the game
 * once hero microbe ids have been absent for half a second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Assets.Scripts;
using Random = UnityEngine.Random;


/// <summary>
/// Derives from Singleton, so the manager is reached through Instance in the same way as the other
/// singletons it calls.
/// </summary>
public class ServerSyncManager : Singleton<ServerSyncManager>
{
    /// <summary>
    /// Assigned in the inspector. Start subscribes to its events, and every outgoing message goes
    /// through its Send, so it must be set before Start runs.
    /// </summary>
    [SerializeField]
    ServerRoomConnectionManager socketManager = null;

#region NetworkQueues
    /// <summary>
    /// Food seen in region updates but not yet spawned, keyed by id. Writing by id keeps at most
    /// one pending entry per food. UpdateNetworkQueue takes entries out as it spawns them, and
    /// eaten or removed ids are taken out too.
    /// </summary>
    public readonly Dictionary<uint, FoodNetworkData> FoodNetworkQueue = new Dictionary<uint, FoodNetworkData>();
    /// <summary>
    /// Bonus counterpart of FoodNetworkQueue, filled by ParseRegionInfo and drained by
    /// UpdateNetworkQueue under its own per-frame limit.
    /// </summary>
    public readonly Dictionary<uint, BonusNetworkData> BonusNetworkQueue = new Dictionary<uint, BonusNetworkData>();
#endregion NetworkQueues
    
    /// <summary>
    /// ParseLeaderboards writes the hero's place here, and OnStartGame resets its best place at the
    /// start of each round.
    /// </summary>
    public HeroPlaceManager HeroPlaceMng = new HeroPlaceManager();

#region LifeCycle
    /// <summary>
    /// Copies the inspector reference into the interface-typed PlayerInput field. UpdatePlayerInput
    /// and the delayed send coroutines read that field.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        PlayerInput = _inspectorPlayerInputReference;
        DiagnosticLog("Awake");
    }

    void Start()
    {
        DiagnosticLog("start");
        Debug.Log("Start ServerSyncManager");
        // The message handlers use ObjectFactory, so it is fetched before the handlers are
        // subscribed.
        ObjectFactory = Singleton<GameObjectFactory>.Instance;
        socketManager.OnConnect += OnConnect;
        socketManager.OnDisconnect += OnDisconnect;
        socketManager.OnMessage += OnMessage;
        DiagnosticLog("end");
    }

    /// <summary>
    /// Removes exactly the three handlers that Start added, so the connection manager keeps no
    /// delegates pointing at a destroyed object.
    /// </summary>
    public override void OnDestroy()
    {
        DiagnosticLog("start");
        socketManager.OnConnect -= OnConnect;
        socketManager.OnDisconnect -= OnDisconnect;
        socketManager.OnMessage -= OnMessage;
        DiagnosticLog("end");
    }
#endregion LifeCycle

#region UpdateEvents
    /// <summary>
    /// Order within a frame: round-wait timeout, input sending, spawning of queued food and
    /// bonuses, and finally the game-over check, which reads the hero ids that incoming messages
    /// updated.
    /// </summary>
    void Update()
    {
        UpdateRoundState();
        UpdatePlayerInput();
        UpdateNetworkQueue();
        UpdateFailGame();
    }

    /// <summary>
    /// Seconds in a row that a running game has had no hero ids. It returns to zero on any frame
    /// where the game is not running or an id is present.
    /// </summary>
    float noMicrobesTime;
    void UpdateFailGame()
    {
        if (StartState == StartStatus.gameRunning && _heroMicrobesId.Count <= 0) {
            noMicrobesTime += Time.deltaTime;
            // Example: at 60 frames per second, about 31 empty frames in a row pass 0.5 s. A
            // single frame with an id in between resets the count.
            if (noMicrobesTime > 0.5f) {
                FinishGame();
            }
        }
        else {
            noMicrobesTime = 0.0f;
        }
    }

    /// <summary>
    /// Assigning StartState raises OnChangeStartStatus before OnFinishGameEvent fires with null
    /// data.
    /// </summary>
    void FinishGame()
    {
        StartState = StartStatus.gameFinished;
        noMicrobesTime = 0.0f;
        if (OnFinishGameEvent != null)
            OnFinishGameEvent(null);
    }
#endregion UpdateEvents

#region StartFinishEvents
    /// <summary>
    /// Enters gameRunning and raises OnStartGameEvent with true. It then primes the input timers:
    /// the keep-alive send falls due in 15 s, and change-driven sends are held back for the first
    /// 0.8 s.
    /// </summary>
    public void OnStartGame() {
        DiagnosticLog("start");
        StartState = StartStatus.gameRunning;

        if (OnStartGameEvent != null)
        {
            DiagnosticLog("ServerSync.OnStartGameEvent");
            OnStartGameEvent(true);
        }
        sendInputRefreshConnection = 15;
            sendInputDelay = 0.8f;

        DiagnosticLog("ServerSync.OnStartGameEvent");

        HeroPlaceMng.ResetBestPlace();
    }


#endregion StartFinishEvents

#region MovableObjectRelateEvents
    /// <summary>
    /// Gets the spike for the id or creates it, stamps it with the server timestamp, and hands it
    /// the data.
    /// </summary>
    private void UpdateSpikeObject(SpikeNetworkData data, int serverTimestamp)
    {
        SpikeBehaviour spikeBehaviour = ObjectFactory.GetSpike(data.Id);
        if (spikeBehaviour == null)
        {
            spikeBehaviour = ObjectFactory.CreateSpike(data.Id);
        }
        spikeBehaviour.NetworkUpdateCounter = serverTimestamp;
        spikeBehaviour.OnRecieveDataFromServer(data, serverTimestamp);
    }
    /// <summary>
    /// Spawns queued food and bonuses in random order, up to per-frame limits set by
    /// PerformanceManager. A large region update is therefore spread over several frames. A limit
    /// of 0 spawns nothing.
    /// </summary>
    private void UpdateNetworkQueue()
    {
        if(FoodNetworkQueue.Count != 0)
        {
            int max = PerformanceManager.SettingSpawnMaxFoodPerFrame;
            for (int i = 0; i < max; ++i) {
                // ElementAt walks the dictionary up to the random index. The entry is removed
                // before spawning, so it cannot be picked twice in the same frame.
                KeyValuePair<uint, FoodNetworkData> entry = FoodNetworkQueue.ElementAt(UnityEngine.Random.Range(0, FoodNetworkQueue.Count));
                FoodNetworkData data = entry.Value;
                FoodNetworkQueue.Remove(data.Id);
                // An id that already has a food object is dropped without updating that object.
                if (ObjectFactory.GetFood(data.Id) == null)
                    ObjectFactory.CreateFood(data.Id).OnRecieveDataFromServer(data);
                // Stops once the queue is empty. Without this, the next pass would call
                // ElementAt(0) on an empty dictionary and throw.
                if (FoodNetworkQueue.Count == 0)
                    break;
            }
        }
        if(BonusNetworkQueue.Count != 0)
        {
            int max = PerformanceManager.SettingSpawnMaxBonusPerFrame;
            for (int i = 0; i < max; ++i) {
                KeyValuePair<uint, BonusNetworkData> entry = BonusNetworkQueue.ElementAt(UnityEngine.Random.Range(0, BonusNetworkQueue.Count));
                BonusNetworkData data = entry.Value;
                BonusNetworkQueue.Remove(data.Id);
                // A bonus that already exists is logged as an error, and its queued data is
                // discarded.
                if (ObjectFactory.GetBonus(data.Id) == null)
                    ObjectFactory.CreateBonus(data.Id).OnRecieveDataFromServer(data);
                else
                    Debug.LogError("Cannot create bonus (exist) " + data.Id);
                if (BonusNetworkQueue.Count == 0)
                    break;
            }
        }
    }
#endregion MovableObjectRelateEvents

#region PlayerInput
    [SerializeField]
    SimplePlayerInput _inspectorPlayerInputReference=null;
    protected INetworkPlayerInput PlayerInput;
    /// <summary>
    /// Reads SyncCounter, which ParseRegionInfo increments once per region update.
    /// </summary>
    public bool isMoveTargetSyncWithServer { get { return SyncCounter >= 0; } }
    /// <summary>
    /// Counts down to the next moment a movement or camera change may be sent. Each send resets it
    /// to sendInputPeriod.
    /// </summary>
    private float sendInputDelay = 0f;
    /// <summary>
    /// Counts down to a forced send that goes out even when nothing changed. Each send resets it to
    /// 15 s.
    /// </summary>
    private float sendInputRefreshConnection = 0f;
    /// <summary>
    /// Minimum spacing between change-driven sends. At 0.1 s that allows about ten such sends per
    /// second.
    /// </summary>
    private float sendInputPeriod = 0.1f;
    /// <summary>
    /// The view at the last moment IsCameraMovedEnoughToResendInfo reported movement. Later views
    /// are measured against it.
    /// </summary>
    private Rect sendedCameraRect = new Rect();
    private Rect curCameraRect = new Rect();
    /// <summary>
    /// Sends only while the game runs, input exists and the factory holds at least one player
    /// microbe. Both timers keep counting down during any frame that passes these checks.
    /// </summary>
    void UpdatePlayerInput()
    {
        if(StartState == StartStatus.gameRunning && PlayerInput != null && ObjectFactory.PlayerMicrobes.Count > 0)
        {
            sendInputDelay -= Time.deltaTime;
            sendInputRefreshConnection -= Time.deltaTime;

            // A button action or an expired refresh timer sends at once. Camera movement and
            // target changes also have to wait for sendInputDelay. Because of short-circuiting,
            // the camera check runs only when no earlier condition is true.
            if (    sendInputRefreshConnection < 0      // обновить соединение
                ||  PlayerInput.NeedSendTurboState()    // отправить информацию о ускорении по кнопке
                ||  PlayerInput.NeedDivide()            // отправить информацию о делении по кнопке
                ||  PlayerInput.NeedEject()             // отправить информацию о выбросе по кнопке
                || (sendInputDelay < 0                  
                    && (
                            IsCameraMovedEnoughToResendInfo()   // отправить информацию если сместилась камера (размер камеры изменился)
                         || PlayerInput.NeedSendData()          // отправить информацию о изменениях цели для движения
                        )
                    )
                )
            {
                // Any send restarts both timers, so a button press also pushes the keep-alive send
                // 15 s further out.
                sendInputDelay = sendInputPeriod;
                sendInputRefreshConnection = 15;
                // The move target always goes first, followed by each flagged action. OnDataSent
                // is called only after all three flags have been read, so the checks above still
                // see them.
                SendMove(PlayerInput.GetMoveVector());
                if (PlayerInput.NeedDivide()) {
                    SendDivide();
                }
                if (PlayerInput.NeedEject()) {
                    SendEject();
                }
                if (PlayerInput.NeedSendTurboState()) {
                    SendTurbo();
                }
                PlayerInput.OnDataSent();
            }
        }
    }

    /// <summary>
    /// Returns true, and stores the new view, when either the max or the min corner has moved
    /// beyond the configured threshold. Small moves add up against the stored view: with a
    /// threshold of 1 and the max corner moving 0.4 per call, the third call (1.2) returns true.
    /// </summary>
    bool IsCameraMovedEnoughToResendInfo()
    {
        curCameraRect = Singleton<CameraBehaviour>.Instance.GetViewRect();

        float threashold = GameConfig.Instance.CameraMoveThreashold;
        // Either corner of the view moving more than the threshold, since the view of the last
        // send this check asked for, counts.
        if(((sendedCameraRect.max - curCameraRect.max).magnitude) > threashold
         || ((sendedCameraRect.min - curCameraRect.min).magnitude) > threashold)        
        { 
            sendedCameraRect = curCameraRect;
            return true;
        }
        return false;
    }    
#endregion





#region GameStateChanges

    /// <summary>
    /// roomDisconected is the starting value. gameWaiting falls back to a room state in
    /// UpdateRoundState when its timer runs out.
    /// </summary>
    public enum StartStatus
    {
        roomConnected = 0,
        roomDisconected,
        gameRunning,
        gameWaiting /* waiting new round from server */,
        gameFinished
    }

    public delegate void OnEventDelegate(object data);

    public struct StartGameParams
    {
        public bool startWithMass200;
        public bool startWithMass400;
    }

    public struct GameFinishedInfo
    {
        public int Place;
        public int Score;
    }
    /// <summary>
    /// Raised with the new StartStatus, boxed as object, on every assignment to StartState,
    /// including an assignment of the same value.
    /// </summary>
    public OnEventDelegate OnChangeStartStatus;
    public OnEventDelegate OnConnectedEvent;
    public OnEventDelegate OnDisconnectedEvent;
    public OnEventDelegate OnStartGameEvent;
    public OnEventDelegate OnFinishGameEvent;
    public OnEventDelegate OnReceiveMissingActorData;

    private StartStatus _startState = StartStatus.roomDisconected;
    /// <summary>
    /// The setter is private, so only this class moves the state and raises OnChangeStartStatus.
    /// </summary>
    public StartStatus StartState
    {
        get
        {
            return _startState;
        }
        private set
        {
            _startState = value;
            if (OnChangeStartStatus != null)
                OnChangeStartStatus(_startState);
        }
    }

    /// <summary>
    /// While gameWaiting, the timer counts down. When it expires, the state becomes roomConnected
    /// or roomDisconected depending on the socket state, unless a hero-id message has already
    /// started the game.
    /// </summary>
    private void UpdateRoundState()
    {
        if(StartState == StartStatus.gameWaiting)
        {
            spawnHeroWaitingTimer -= Time.deltaTime;
            if (spawnHeroWaitingTimer < 0.0f) {
                StartState = (socketManager.currentConnectionState == ConnectionState.Connected) ? StartStatus.roomConnected : StartStatus.roomDisconected;
            }
        }

    }

    /// <summary>
    /// Length of the wait, in seconds, for the server to report hero microbes after
    /// SetupRoundStartHeroWaiting.
    /// </summary>
    private float spawnHeroWaitinPerioud = 10f;
    private float spawnHeroWaitingTimer = 0f;
    /// <summary>
    /// Begins the wait. ParseHeroMicrobesId ends it by calling OnStartGame, and UpdateRoundState
    /// ends it on timeout.
    /// </summary>
    public void SetupRoundStartHeroWaiting()
    {
        spawnHeroWaitingTimer = spawnHeroWaitinPerioud;
        StartState = StartStatus.gameWaiting;
    }
#endregion GameStateChanges

#region RoomJoinEvents
    /// <summary>
    /// Counts failed joins. OnConnect sets the count back to zero.
    /// </summary>
    void OnJoinFailed()
    {
        DiagnosticLog();
        rejoinAttempts++;
    }

    /// <summary>
    /// Leaving the room destroys every spawned object, not only food and bonuses.
    /// </summary>
    void OnLeftRoom()
    {
        DiagnosticLog();
        ResetGame(true);
    }
#endregion RoomJoinEvents

#region UsabledFunctions
    /// <summary>
    /// Finishes the game and clears food, bonuses and the spawn queues. Microbes, spikes and
    /// bullets stay in the scene.
    /// </summary>
    public void OnGameFinished()
    {
        DiagnosticLog();
        FinishGame();
        ResetGame(false);
    }
    protected GameObjectFactory ObjectFactory;
    /// <summary>
    /// With destroyAll, spikes, microbes and bullets are removed as well. The queues are cleared
    /// even when the factory is null. The score is reset only when a PlayerModelManager instance
    /// exists.
    /// </summary>
    void ResetGame(bool destroyAll)
    {
        DiagnosticLog();
        if (ObjectFactory != null)
        {
            if (destroyAll)
            {
                ObjectFactory.DestroyAllSpikes();
                ObjectFactory.DestroyAllMicrobes();
                ObjectFactory.DestroyAllBullets();
            }
            ObjectFactory.DestroyAllFood();
            ObjectFactory.DestroyAllBonus();
        }
        FoodNetworkQueue.Clear();
        BonusNetworkQueue.Clear();
        if(Singleton<PlayerModelManager>.Instance != null)
            Singleton<PlayerModelManager>.Instance.scoreModel.ResetScore();
    }
    

    


    private int rejoinAttempts = 0;

    /// <summary>
    /// Incremented by every region update and read by isMoveTargetSyncWithServer.
    /// </summary>
    protected int SyncCounter;
    protected Vector2 LastSentMoveTarget;

    void OnReceiveSmile(int smileId, int senderServerGuid)
    {
    }
    /// <summary>
    /// Drops the smile if the previous one was sent less than 80% of the smile show time ago.
    /// Example: with a show time of 3 s, the next smile is accepted after 2.4 s. The id is sent
    /// plus one, and ParseRegionInfo undoes this with emotion - 1, treating 0 as no smile.
    /// </summary>
    public void SendSmile(int smileId)
    {
        if (Math.Abs(sendTime - Time.time) < Singleton<TalkButtonController>.Instance._smileShowTime * 0.8)
            return;
        sendTime = Time.time;

        byte[] data = new byte[sizeof(byte)*(
              1 // type
            + 1           // data
            )];
        int offset = 0;
        data[offset++] = 2;
        data[offset++] = (byte)(smileId + 1);
        socketManager.Send(data);
    }

    #endregion UsabledFunctions


#region PhotonCallbacks
    /// <summary>
    /// Time of the last sent smile. It starts at 0, so smiles right after startup fall inside the
    /// same spacing window.
    /// </summary>
    private float sendTime = 0.0f;
    /// <summary>
    /// True while a delayed auto-aim sequence runs. SendMove and the auto-aim starters return early
    /// during that time, so the sequence's own move targets are not overwritten or overlapped.
    /// </summary>
    private bool isStartedCoroutine = false;
    /// <summary>
    /// A successful connection resets the rejoin count, enters roomConnected and raises
    /// OnConnectedEvent. It then requests the map size if the config asks for it.
    /// </summary>
    void OnConnect()
    {
        DiagnosticLog();
        rejoinAttempts = 0;
        StartState = StartStatus.roomConnected;
        if (OnConnectedEvent != null)
        {
            DiagnosticLog("OnConnectedEvent: " + OnConnectedEvent);
            OnConnectedEvent(null);
        }
        if(GameConfig.Instance.NeedRoomSize())
        {
            SendAskForMapSize();
        }
        DiagnosticLog("end");
    }
    /// <summary>
    /// The state leaves gameRunning before the hero ids are cleared, so UpdateFailGame never treats
    /// the empty list as a lost game.
    /// </summary>
    public void OnDisconnect()
    {
        DiagnosticLog();
        StartState = StartStatus.roomDisconected;
        _heroMicrobesId.Clear();
        if (OnDisconnectedEvent != null)
        {
            OnDisconnectedEvent(null);
        }
        ResetGame(true);
    }
    
    /// <summary>
    /// A buffer can hold several packets. Each packet is a 4-byte length, read in the platform byte
    /// order as BitConverter does, followed by that many bytes starting with the type byte.
    /// Example: lengths 5 and 3 give packets at offsets 4 to 9 and 13 to 16 of a 16-byte buffer. A
    /// framing exception abandons the rest of the buffer.
    /// </summary>
    public void OnMessage(byte[] rawData)
    {
        
        int offsetAtStart = 0;
        DiagnosticLog(rawData.Length.ToString());
        try
        {
            while (offsetAtStart < rawData.Length)
            {
                int packageSize = (int)BitConverter.ToUInt32(rawData, offsetAtStart);
                int offset = offsetAtStart+4;
                int maxOffset = offset + packageSize;
                // The next packet start is fixed before handling, so parsers cannot shift it
                // whatever they read.
                offsetAtStart = maxOffset;
                HandleCommand(rawData, offset, maxOffset);
            }
        }
        catch (Exception exp)
        {
            Debug.LogException(exp);
        }
    }

    /// <summary>
    /// Catches its own exceptions, so a bad packet is logged and the packets after it in the buffer
    /// are still handled. Unknown type bytes are ignored.
    /// </summary>
    void HandleCommand(byte[] rawData, int offset, int maxOffset)
    {
        try
        {
        byte messageType = rawData[offset];
        offset++;

        switch (messageType)
        {
            case Code.RegionInfo:
                {
                    ParseRegionInfo(rawData, offset, maxOffset);
                    break;
                }
            case Code.LeaderboardsInfo:
                {
                    ParseLeaderboards(rawData, offset, maxOffset);
                    break;
                }
            case Code.HeroMicrobesId:
                {
                    ParseHeroMicrobesId(rawData, offset, maxOffset);
                    break;
                }
            case Code.MapSize:
                {
                    ParseMapSize(rawData, offset, maxOffset);
                    break;
                }
            case Code.AddBoost:
                {
                    ParseAddBoost(rawData, offset, maxOffset);
                    break;
                }
            case Code.RemoveBoost:
                {
                    ParseRemoveBoost(rawData, offset, maxOffset);
                    break;
                }
            case Code.InventoryInfo:
                {
                    SetInventory(rawData, offset, maxOffset);
                    break;
                }

            case Code.QuestInfo:
                {
                    ParceQuestInfo(rawData, offset, maxOffset);
                    break;
                }
        }
        }
        catch (Exception exp)
        {
            Debug.LogException(exp);
        }
    }

    /// <summary>
    /// Type bytes of incoming messages. Outgoing type bytes are written as literals in the Send
    /// methods.
    /// </summary>
    private static class Code
    {
        public const byte RegionInfo = 16;
        public const byte LeaderboardsInfo = 49;
        public const byte HeroMicrobesId = 32;
        public const byte MapSize = 64;
        public const byte AddBoost = 70;
        public const byte RemoveBoost = 71;
        public const byte InventoryInfo = 76;
        public const byte QuestInfo = 74;
        
    }

    /// <summary>
    /// Payload is the boost id and a 4-byte length. StopBonus receives that length divided by 20,
    /// so 100 becomes 5.
    /// </summary>
    private void ParseRemoveBoost(byte[] rawData, int offset, int maxOffset)
    {
        uint id = BitConverter.ToUInt32(rawData, offset);
        offset += 4;

        uint len = BitConverter.ToUInt32(rawData, offset);

        Singleton<BoosterPanelController>.Instance.StopBonus(id, (int)(len / 20));
    }

    /// <summary>
    /// One inventory slot as parsed by SetInventory and handed to BonusSlotController.
    /// </summary>
    public class BattleInventorySetupItem
    {
        public byte slotIndex;
        public int boosterId;
        public int amount;

        public BattleInventorySetupItem(byte _slotIndex, int _boosterId, int _amount)
        {
            slotIndex = _slotIndex;
            boosterId = _boosterId;
            amount = _amount;
        }
    }

    /// <summary>
    /// Payload is a run of 8-byte entries: slot byte, 4-byte booster id, amount byte, and two more
    /// bytes that the slot item does not keep. An empty payload sends an empty list to UpdateSlots.
    /// </summary>
    private void SetInventory(byte[] rawData, int offset, int maxOffset)
    {
        List<BattleInventorySetupItem> data = new List<BattleInventorySetupItem>();
        while(offset < maxOffset)
        {
            byte slotIndex = rawData[offset++];
            int bonusId = (int)BitConverter.ToUInt32(rawData, offset);
            offset += 4;
            int amount = rawData[offset++];
            int tr2 = rawData[offset++];
            int tr3 = rawData[offset++];
            data.Add(new BattleInventorySetupItem(slotIndex, bonusId, amount));
        }
        Singleton<BonusSlotController>.Instance.UpdateSlots(data);
    }

    /// <summary>
    /// Payload is three 4-byte unsigned values: boost id, total length and remaining length.
    /// </summary>
    private void ParseAddBoost(byte[] rawData, int offset, int maxOffset)
    {
        uint id = BitConverter.ToUInt32(rawData, offset);
        offset += 4;
        uint len = BitConverter.ToUInt32(rawData, offset);
        offset += 4;

        uint current = BitConverter.ToUInt32(rawData, offset);

        // Boost times on the wire are in 50 ms ticks and current is the time left. The start is
        // set back by the (len - current) ticks gone; for example len 100 and current 40 put it
        // 60 ticks, or 3000 ms, before now, with a duration of 5000 ms.
        MicrobeBehaviour.ActiveBonus activeBonus = new MicrobeBehaviour.ActiveBonus(id, TimeManager.Timestamp - (int)((len - current) * 50));
        activeBonus.DurationInMilliseconds = (int)(len * 50);
        // The turbo boost also sets the turbo time, from the current tick value.
        if(id == BonusConfigMng.TurboType)
        {
            MicrobeBehaviour.ActiveBonus.SetTurboTimeInMilliseconds((int)current * 50);
        }
        Singleton<BoosterPanelController>.Instance.SetupBonus(activeBonus);
    }

    /// <summary>
    /// Hero ids arriving during gameWaiting are what start the round. Each 4-byte id is appended,
    /// duplicates included, and the camera is notified once per id. The factory then refreshes hero
    /// microbes from the whole list.
    /// </summary>
    private void ParseHeroMicrobesId(byte[] rawData, int offset, int maxOffset)
    {
        if(StartState == StartStatus.gameWaiting)
        {
            OnStartGame();
        }
        for (; offset < maxOffset; offset += 4)
        {
            uint id = BitConverter.ToUInt32(rawData, offset);
            _heroMicrobesId.Add(id);
            Singleton<CameraBehaviour>.Instance.OnChangeMicrobesAmount();
        }
        ObjectFactory.RefreshHeroMicrobes(_heroMicrobesId);
    }

    /// <summary>
    /// Four doubles, narrowed to float: min x, min y, max x, max y. The room rect is built from min
    /// and size, so bounds of -100 and 100 give a width of 200.
    /// </summary>
    private void ParseMapSize(byte[] rawData, int offset, int maxOffset)
    {
        float minX = (float)BitConverter.ToDouble(rawData, offset);
        offset += 8;
        float minY = (float)BitConverter.ToDouble(rawData, offset);
        offset += 8;
        float maxX = (float)BitConverter.ToDouble(rawData, offset);
        offset += 8;
        float maxY = (float)BitConverter.ToDouble(rawData, offset);
        offset += 8;
        
        GameConfig.Instance.RoomRect = new Rect(minX, minY, maxX - minX, maxY - minY);
    }

    /// <summary>
    /// Five bytes: the 0xff type byte followed by the 32-bit constant below.
    /// </summary>
    private void SendAskForMapSize()
    {
        byte[] dataToSend = new byte[sizeof(byte) * (
              1 // type
            + 4 // cookie
            )];
        int offset = 0;

        dataToSend[offset++] = 0xff;
        uint m = 673720361;
        System.Buffer.BlockCopy(BitConverter.GetBytes(m), 0, dataToSend, offset, sizeof(UInt32));
        socketManager.Send(dataToSend);
    }

    /// <summary>
    /// Layout: score (2 bytes), experience (2), money, diamonds and chips (1 each), eaten-pair
    /// count (2), the eaten pairs, object records ending with id 0, and then a count and list of
    /// removed ids. Every field is read strictly in this order, so a length change in any field
    /// shifts all fields after it.
    /// </summary>
    private void ParseRegionInfo(byte[] data, int offset, int maxOffset)
    {
        SyncCounter++;

        ushort scores = BitConverter.ToUInt16(data, offset);
        Singleton<PlayerModelManager>.Instance.scoreModel.UpdateScore(scores);
        offset += 2;

        Hero _hero = Singleton<Hero>.Instance;
        int experience = BitConverter.ToUInt16(data, offset);
        offset += 2;
        _hero.OnUpdateGameRoundExperience(experience);

        byte money = data[offset];
        offset++;
        _hero.OnUpdateGameRoundMoney(money);

        byte diamonds = data[offset];
        offset++;
        _hero.OnUpdateGameRoundDiamonds(diamonds);

        byte chips = data[offset];
        offset++;
        _hero.OnUpdateGameRoundChips(chips);

        ushort eatenIds = BitConverter.ToUInt16(data, offset);
        offset += 2;

        // Each pair is an eater id and an eaten id. The eaten id is looked up as food, then
        // microbe, then bonus, then bullet, and the first match is destroyed with the eater passed
        // along.
        for (int i = 0; i < eatenIds; i++)
        {
            uint eaterId = BitConverter.ToUInt32(data, offset);
            offset += 4;
            uint eatenId = BitConverter.ToUInt32(data, offset);
            offset += 4;
            FoodBehaviour food = ObjectFactory.GetFood(eatenId);
            if (food != null)
            {
                // Any queued entry for the same id is dropped too, so the food is not spawned
                // again.
                FoodNetworkQueue.Remove(eatenId);
                ObjectFactory.DestroyFood(eatenId, (int)eaterId);
            }
            else
            {
                MicrobeBehaviour microBehaviour = ObjectFactory.GetMicrobe((int)eatenId);
                if (microBehaviour != null)
                {
                    ObjectFactory.DestroyMicrobe((int)eatenId, (int)eaterId);
                }
                else
                {
                    BonusBehavior bonus = ObjectFactory.GetBonus(eatenId);
                    if (bonus != null)
                    {
                        // For the three listed types, when a hero microbe is the eater, a 10 ms
                        // active bonus is set up on the booster panel and stopped at once.
                        if(_heroMicrobesId.Contains(eaterId))
                        {
                            BonusBehavior bonusBeh = ObjectFactory.GetBonus(eatenId);
                            if (bonusBeh)
                            {
                                long type = bonusBeh.Type;
                                if (type == 0x2000000
                                 || type == BonusConfigMng.CoinType
                                 || type == 16
                                    )
                                {
                                    MicrobeBehaviour.ActiveBonus activeBonus = new MicrobeBehaviour.ActiveBonus((uint)type, TimeManager.Timestamp);
                                    activeBonus.DurationInMilliseconds = 10;
                                    Singleton<BoosterPanelController>.Instance.SetupBonus(activeBonus);
                                    Singleton<BoosterPanelController>.Instance.StopBonus(type, 0);
                                }
                            }
                        }
                        
                        BonusNetworkQueue.Remove(eatenId);
                        ObjectFactory.DestroyBonus(eatenId, (int)eaterId);
                    }
                    else
                    {
                        BulletBehavior bullet = ObjectFactory.GetBullet((int)eatenId);
                        if (bullet != null)
                        {
                            ObjectFactory.DestroyBullet((int)eatenId, (int)eaterId);
                        }
                        else
                        {
                            // An id that matches none of the lookups above still reaches
                            // DestroySpike.
                            ObjectFactory.DestroySpike((int)eatenId, (int)eaterId);
                            
                        }
                    }
                }
            }
        }

        // Index given to each new owner record in this message, counting from 0. Old-owner records
        // look these indexes up in _players, which keeps entries from earlier messages.
        byte currentOwner = 0;
        // Each record: 4-byte id (0 ends the list), x, y and size as 16-bit signed values, a
        // 16-bit colour value plus one skipped byte, and a flag byte. The owner or kind fields, an
        // optional angle and extra bytes follow.
        while (true)
        {
            uint id = BitConverter.ToUInt32(data, offset);
            offset += 4;
            if (id == 0)
                break;
            short x = BitConverter.ToInt16(data, offset);
            offset += 2;
            short y = BitConverter.ToInt16(data, offset);
            offset += 2;
            // mass
            float size = BitConverter.ToInt16(data, offset);
            offset += 2;

            // Maps any value into 1 to 6; for example, 13 gives 13 % 6 + 1 = 2. The offset moves
            // 3, one byte past the 16-bit value.
            int colorIndex = ((BitConverter.ToUInt16(data, offset) % 6)) + 1;
            offset += 3;
            // Flag bits: 1 spike, 2 owned, 4 VIP, 8 owner already sent, 32 has angle, 64 moving,
            // 128 invulnerable. Bit 16 is not read here.
            byte typeFlags = data[offset++];
            bool isVirus = (typeFlags & 1) == 1;
            bool isOwned = (typeFlags & 2) == 2;
            bool hasVip = (typeFlags & 4) == 4;//vip token
            bool isOld = (typeFlags & 8) == 8;
            int spored = 0;
            Int32 id32 = 0;

            // For a known owner this variable is replaced by the owner's own list, so the
            // microbe's Model.Boosts and the owner model share one list object.
            List<int> boosts = new List<int>();
            boosts.Clear();
            bool isDirected = (typeFlags & 32) == 32;
            bool isMoving = (typeFlags & 64) == 64;
            bool isInvulnerable = (typeFlags & 128) == 128;
            BattlePlayerModel battlePlayerModel = null;

            byte curId = 0;
            // A known owner takes a single index byte. A new owner carries a full record and is
            // stored under currentOwner.
            if (isOwned)
            {
                if (isOld)
                {
                    curId = data[offset++];
                    if (!_players.TryGetValue(curId, out battlePlayerModel))
                    {
                        Debug.LogError("Cannot find owner with index=" + curId);
                    }
                    else
                    {
                        boosts = battlePlayerModel.boosts;
                    }
                }
                else
                {
                    // New owner layout: emotion, avatar, level (2 bytes), hat, side and bottom, a
                    // boost count followed by one byte per boost, a 4-byte id, and then the clan
                    // and name strings.
                    battlePlayerModel = new BattlePlayerModel();
                    battlePlayerModel.emotion = data[offset++];
                    battlePlayerModel.avatar = data[offset++];
                    battlePlayerModel.hasVip = hasVip;
                    battlePlayerModel.level = BitConverter.ToUInt16(data, offset);
                    offset += 2;
                    battlePlayerModel.hat = data[offset++];
                    battlePlayerModel.side = data[offset++];
                    battlePlayerModel.bottom = data[offset++];
                    int boostsCount = data[offset++];
                    for (int i = 0; i < boostsCount; ++i)
                    {
                        boosts.Add(data[offset++]);
                    }
                    battlePlayerModel.boosts = boosts;
                    battlePlayerModel.name = string.Empty;
                    id32 = BitConverter.ToInt32(data, offset);
                    offset += 4;
                    
                    
                    
                    StringBuilder str = new StringBuilder();
                    StringBuilder strClan = new StringBuilder();
                    
                    // The clan comes before the name on the wire. Each is a run of 16-bit code
                    // units ending with a 0 unit.
                    while (true)
                    {
                        UInt16 value = BitConverter.ToUInt16(data, offset);
                        offset += 2;
                        if (value == 0)
                            break;
                        strClan.Append((char)value);
                    }
                    while (true)
                    {
                        UInt16 value = BitConverter.ToUInt16(data, offset);
                        offset += 2;
                        if (value == 0)
                            break;
                        str.Append((char)value);
                        
                    }
                    battlePlayerModel.name = str.ToString();
                    battlePlayerModel.clan = strClan.ToString();
                    battlePlayerModel.playerId = currentOwner;
                    // Remove followed by Add replaces any entry left under this index, and the
                    // post-increment makes the next new owner use the following index.
                    _players.Remove(currentOwner);
                    _players.Add(currentOwner++, battlePlayerModel);
                }
            }
            else
            {
                // A record without an owner carries one kind byte. For records under size 20, 0
                // means food; other values become bullets when directed or moving, and bonuses of
                // that BonusType otherwise.
                spored = data[offset++];
                boosts.Add(spored);
            }

            float angle = 0f;
            // The 4-byte angle is present only when the directed flag is set.
            if (isDirected)
            {
                angle = BitConverter.ToSingle(data, offset);
                offset += 4;
            }
            // Records without an owner carry two more bytes, which are skipped.
            if (!isOwned)
            {
                int nextSizeTemp = data[offset];
                offset += 1;
                int nextTypeTemp = data[offset];
                offset += 1;
            }
            // Size 20 or more is a spike or a microbe. Anything smaller is food, a bullet or a
            // bonus; for example, size 19 with kind 0 goes to the food queue.
            if (size >= 20.0f)
            {
                if (isVirus)
                {

                    // Spikes are created or updated at once, stamped with the local timestamp,
                    // without going through a queue.
                    SpikeBehaviour spikeBehaviour = ObjectFactory.GetSpike((int)id);
                    if (spikeBehaviour == null)
                    {
                        spikeBehaviour = ObjectFactory.CreateSpike((int)id);
                    }
                    spikeBehaviour.OnRecieveDataFromServer(new SpikeNetworkData
                    {
                        Id = (int)id,
                        Position = new Vector2(x, y),
                        Size = size
                    },
                    TimeManager.Timestamp);
                }
                else
                {
                    // A microbe without an owner record uses avatar 0.
                    int avatarType = battlePlayerModel == null ? 0 : battlePlayerModel.avatar;
                    MicrobeBehaviour microBehaviour = ObjectFactory.GetMicrobe((int)id);
                    if (microBehaviour == null)
                    {
                        // The hero flag and the Owner are set only when the microbe is first
                        // created. Later records update the boosts, colour, invulnerability and
                        // position.
                        bool isHero = _heroMicrobesId.Contains(id);
                        microBehaviour = ObjectFactory.CreateMicrobe((int)id, isHero, avatarType, !isOwned);
                        microBehaviour.Owner = battlePlayerModel;
                    }
                    microBehaviour.Model.Boosts = boosts;
                    microBehaviour.Model.IntegerIdentity = avatarType;
                    microBehaviour.SetColorIndex(colorIndex);
                    microBehaviour.SetupInvulnerable(isInvulnerable);
                    microBehaviour.OnRecieveDataFromServer(new MicrobeNetworkData
                        {
                            Id = (int)id,
                            Position = new Vector2(x, y),
                            Size = size,
                            OwnerData = battlePlayerModel
                        }, TimeManager.Timestamp);
                    
                    // Emotion 0 shows nothing. Otherwise the smile index is emotion - 1, matching
                    // the + 1 applied in SendSmile.
                    if(battlePlayerModel != null && battlePlayerModel.emotion > 0)
                    {
                        microBehaviour.ShowChatSmile(battlePlayerModel.emotion - 1);
                    }
                }
            }
            else//Если бонус или еда
            {

                if (spored == 0)
                {
                    var fd = new FoodNetworkData
                            {
                                Id = id,
                                Position = new Vector2(x, y)
                            };
                    // An id still queued from an earlier update takes the newer data.
                    FoodNetworkQueue[id] = fd;
                }
                else if (isDirected || isMoving)
                {
                    // Converts radians to degrees in the bullet's rotation convention. Example: 0
                    // rad gives (0 + π) × 57.3 = 180, then 180 % 360 + 180 = 360, which is negated
                    // to -360.
                    angle = ((angle + Mathf.PI) * Mathf.Rad2Deg % 360f + 180f) * -1;
                    BulletBehavior bullet = ObjectFactory.GetBullet((int)id);
                    if (bullet == null)
                    {
                        bullet = ObjectFactory.CreateBullet((int)id, spored);
                    }
                    bullet.Model.FloatIdentity = angle;
                    bullet.OnRecieveDataFromServer(new TransformableNetworkData
                    {
                        Id = (int)id,
                        Position = new Vector2(x, y),
                    },
                    TimeManager.Timestamp);
                    // The moving flag is applied after the position, so a bullet with only the
                    // directed flag set is marked as not moving.
                    bullet.UpdateMovingState(isMoving);
                }
                else
                {
                    var bd = new BonusNetworkData
                    {
                        Id = id,
                        Position = new Vector2(x, y),
                        Type = (BonusType)spored
                    };
                    // As in the food queue, a still queued id takes the newer data.
                    BonusNetworkQueue[id] = bd;
                }
            }
        }

        // Removed ids: a 4-byte count, then 4-byte ids. A hero id is taken out of the hero list
        // first. The object is then searched as food (object or queue), bonus (object or queue),
        // bullet and microbe, stopping at the first successful removal, and otherwise DestroySpike
        // is tried.
        UInt32 removeListLength = BitConverter.ToUInt32(data, offset);
        offset += 4;
        for (int i = 0; i < removeListLength; i++)
        {
            UInt32 removeId = BitConverter.ToUInt32(data, offset);
            offset += 4;
            {
                bool rem = _heroMicrobesId.Remove(removeId);
                if (rem)
                {
                    Singleton<CameraBehaviour>.Instance.OnChangeMicrobesAmount();
                    ObjectFactory.RefreshHeroMicrobes(_heroMicrobesId);
                }
            }
            bool removed = ObjectFactory.DestroyFood(removeId, 0) || FoodNetworkQueue.Remove(removeId);
            if (removed == false)
            {
                removed = ObjectFactory.DestroyBonus(removeId, 0) || BonusNetworkQueue.Remove(removeId);
                if (removed == false)
                {
                    removed = ObjectFactory.DestroyBullet((int)removeId, 0);
                    if (removed == false)
                    {
                        removed = ObjectFactory.DestroyMicrobe((int)removeId, 0);
                        if (removed == false)
                        {
                            ObjectFactory.DestroySpike((int)removeId, 0);
                        }

                    }
                }
            }
            
        }
        // A last refresh runs when the factory's player microbes no longer match the hero id
        // count.
        if (_heroMicrobesId.Count != ObjectFactory.PlayerMicrobes.Count)
        {
            ObjectFactory.RefreshHeroMicrobes(_heroMicrobesId);
        }
    }
    /// <summary>
    /// At most 7 leaderboard entries are read, whatever count the server sends.
    /// </summary>
    private readonly uint leadersMax = 7;
    /// <summary>
    /// Owner records by wire index, kept across region updates so that known-owner records can
    /// refer back to them.
    /// </summary>
    readonly Dictionary<byte, BattlePlayerModel> _players = new Dictionary<byte, BattlePlayerModel>();
    /// <summary>
    /// Filled by hero-id messages, reduced by removal lists and cleared on disconnect.
    /// UpdateFailGame and IsGameContinue both depend on whether it is empty.
    /// </summary>
    List<UInt32> _heroMicrobesId = new List<uint>();
    public bool IsGameContinue()
    {
        return _heroMicrobesId.Count > 0;
    }

    /// <summary>
    /// Each entry: 4-byte user id, a name of 16-bit units ending with 0, a flag byte, 8 skipped
    /// bytes, and a 16-bit value shown in brackets, so a name "Blob" with 12 reads "Blob [12]". The
    /// place is i + 1 of the entry whose id is a hero id; with no match it stays -1 with an empty
    /// name, and with several matches the last one wins.
    /// </summary>
    private void ParseLeaderboards(byte[] data, int offset, int maxOffset)
    {
        UInt32 leaderboards = BitConverter.ToUInt32(data, offset);
        offset += 4;
        leaderboards = Math.Min(leaderboards, leadersMax);
        string[] names = new string[leaderboards];
        bool[] isOwner = new bool[leaderboards];
        int id = -1;
        string myName = string.Empty;
        for (int i = 0; i < leaderboards; i++)
        {
            UInt32 userId = BitConverter.ToUInt32(data, offset);
            string playerName = string.Empty;
            offset += 4;
            while (true)
            {
                UInt16 value = BitConverter.ToUInt16(data, offset);
                offset += 2;
                if (value == 0)
                    break;
                playerName += (char)value;
            }
            byte param = data[offset];
            offset++;
            offset += 4;
            offset += 4;
            UInt16 boostsC = BitConverter.ToUInt16(data, offset);
            offset += 2;
            names[i] = string.Format("{0} [{1}]", playerName, boostsC);
            if (_heroMicrobesId.Contains(userId))
            {
                id = i + 1;
                myName = playerName;
                HeroPlaceMng.HeroPlace = (short)id;
            }

            isOwner[i] = (param & 1) == 1;
        }
        Singleton<LeaderboardWindow>.Instance.UpdateLeadersBoard(names, isOwner, id, myName);
    }

    /// <summary>
    /// One typed quest value. Type 7 fills resultF; every other type fills result.
    /// </summary>
    private class QuestDataHolder
    {
        private byte type;
        public int result;
        public float resultF;

        public QuestDataHolder()
        {
        }

        public bool isResultInt
        {
            get
            {
                return type != 7;
            }
        }

        /// <summary>
        /// Returns the number of bytes consumed. Types 1 and 4 read one byte, 2 and 5 read 16 bits
        /// (unsigned and signed), 3 and 6 read 32 bits, and 7 reads a float. Unknown types consume
        /// nothing, so the caller moves on past only the type byte.
        /// </summary>
        public int ParceValue(byte dataType, byte[] rawData, int offset)
        {
            type = dataType;
            switch (dataType)
            {
                case 1:
                    result = rawData[offset];
                    return sizeof(Byte);
                case 2:
                    result = BitConverter.ToUInt16(rawData, offset);
                    return sizeof(UInt16);
                case 3:
                    result = (int)BitConverter.ToUInt32(rawData, offset);
                    return sizeof(UInt32);

                case 4:
                    result = rawData[offset];
                    return sizeof(byte);
                case 5:
                    result = BitConverter.ToInt16(rawData, offset);
                    return sizeof(short);
                case 6:
                    result = BitConverter.ToInt32(rawData, offset);
                    return sizeof(Int32);

                case 7:
                    resultF = BitConverter.ToSingle(rawData, offset);
                    return sizeof(Single);

                default:
                    break;
            }
            return 0;
        }
    }

    /// <summary>
    /// Layout: a step byte, then type-tagged values until the end of the packet. The first value
    /// selects progress (0), target creation (1) or target removal (2); other selectors do nothing.
    /// Too few values throw an out-of-range exception, which HandleCommand catches and logs.
    /// </summary>
    private void ParceQuestInfo(byte[] dataView, int offset, int maxOffset)
    {
        byte questStep = dataView[offset];
        offset += 1;

        List<QuestDataHolder> questParams = new List<QuestDataHolder>();
        while (offset < maxOffset)
        {
            byte dataType = dataView[offset];
            offset += 1;
            QuestDataHolder holder = new QuestDataHolder();
            offset += holder.ParceValue(dataType, dataView, offset);
            questParams.Add(holder);
        }

        switch (questParams[0].result)
        {
        case 0://progress
            // Float values are cut to int here, so 2.7 becomes 2.
            Singleton<Hero>.Instance.UpdateQuestProgress(questStep.ToString(), (questParams[1].isResultInt ? questParams[1].result : (int)questParams[1].resultF), (questParams[2].isResultInt ? questParams[2].result : (int)questParams[2].resultF));
            break;
        case 1://create /*targetType, curCnt, needCnt*/
            Singleton<Hero>.Instance.UpdateTargetInfo((questParams[1].isResultInt ? questParams[1].result : questParams[1].resultF), (questParams[2].isResultInt ? questParams[2].result : questParams[2].resultF), (questParams[3].isResultInt ? questParams[3].result.ToString() : questParams[3].resultF.ToString()));
            break;
        case 2://destroy /* questId */
            Singleton<Hero>.Instance.ClearTargetInfo((questParams[1].isResultInt ? questParams[1].result.ToString() : questParams[1].resultF.ToString()));
            break;
        }
    }



    #endregion PhotonCallbacks
    #region RequestActions
    /// <summary>
    /// Skipped while a delayed auto-aim sequence is running.
    /// </summary>
    public void SendMove(UnityEngine.Vector2 destination)
    {
        if (isStartedCoroutine)
            return;
        SendMoveMessage(destination);
    }

    /// <summary>
    /// With an auto-aim target, the divide is wrapped in the delayed move-and-restore sequence.
    /// Otherwise the single-byte divide message goes out at once.
    /// </summary>
    public void SendDivide()
    {
        if (Singleton<GameObjectFactory>.Instance._autoAimBehaviour != null
            && Singleton<GameObjectFactory>.Instance._autoAimBehaviour.IsHasTarget())
            SendDivideAutoAim(Singleton<GameObjectFactory>.Instance._autoAimBehaviour.GetDestination());
        else
            SendDivideMessage();
    }

    void SendDivideMessage()
    {
        byte[] data = new byte[1];
        data[0] = 17;
        socketManager.Send(data);

    }

    public void SendEject()
    {
        if (Singleton<GameObjectFactory>.Instance._autoAimBehaviour != null && Singleton<GameObjectFactory>.Instance._autoAimBehaviour.IsHasTarget())
            SendEjectToAutoAim(Singleton<GameObjectFactory>.Instance._autoAimBehaviour.GetDestination());
        else
            SendEjectMessage();
    }

    void SendEjectMessage()
    {
        byte[] data = new byte[1];
        data[0] = 21;
        socketManager.Send(data);
    }

    /// <summary>
    /// Turbo is always sent at once as a single byte, with no auto-aim step.
    /// </summary>
    public void SendTurbo()
    {
        byte[] data = new byte[1];
        data[0] = 22;
        socketManager.Send(data);
    }

    public void SendUseSlot(byte slotId)
    {

        if (Singleton<GameObjectFactory>.Instance._autoAimBehaviour != null && Singleton<GameObjectFactory>.Instance._autoAimBehaviour.IsHasTarget())
            SendUseSlotAutoAim(slotId, Singleton<GameObjectFactory>.Instance._autoAimBehaviour.GetDestination());
        else
            SendUseSlotMessage(slotId);
    }

    /// <summary>
    /// Two bytes: type 4 and the slot index.
    /// </summary>
    void SendUseSlotMessage(byte slotId)
    {
        byte[] data = new byte[2];
        data[0] = 4;
        data[1] = slotId;
        socketManager.Send(data);
    }

    void SendDivideAutoAim(UnityEngine.Vector2 destination)
    {
        if (isStartedCoroutine)
            return;
        StartCoroutine(SendDelayedDivide(destination));
    }

    /// <summary>
    /// Sends a move toward the target, waits 0.2 s, sends the action, waits 0.2 s, then sends a
    /// move back to the current input. The flag blocks plain moves and other sequences for roughly
    /// 0.4 s.
    /// </summary>
    IEnumerator SendDelayedDivide(Vector2 dest)
    {
        isStartedCoroutine = true;
        SendMoveMessage(dest);
        yield return new WaitForSeconds(0.2f);
        SendDivideMessage();

        yield return new WaitForSeconds(0.2f);
        SendMoveMessage(PlayerInput.GetMoveVector());
        isStartedCoroutine = false;
    }

    void SendUseSlotAutoAim(byte slotId, Vector2 destinationBooster)
    {
        if (isStartedCoroutine)
            return;
        StartCoroutine(SendDelayedUseSlot(slotId, destinationBooster));
    }

    /// <summary>
    /// Same sequence as SendDelayedDivide, with the slot-use message in the middle.
    /// </summary>
    IEnumerator SendDelayedUseSlot(byte slotId, Vector2 dest)
    {
        isStartedCoroutine = true;
        SendMoveMessage(dest);
        yield return new WaitForSeconds(0.2f);
        SendUseSlotMessage(slotId);

        yield return new WaitForSeconds(0.2f);
        SendMoveMessage(PlayerInput.GetMoveVector());
        isStartedCoroutine = false;
    }

    void SendEjectToAutoAim(UnityEngine.Vector2 destinationBooster)
    {
        if (isStartedCoroutine)
            return;
        StartCoroutine(SendDelayedEject(destinationBooster));
    }

    /// <summary>
    /// Same sequence as SendDelayedDivide, with the eject message in the middle.
    /// </summary>
    IEnumerator SendDelayedEject(Vector2 dest)
    {
        isStartedCoroutine = true;
        SendMoveMessage(dest);
        yield return new WaitForSeconds(0.2f);
        SendEjectMessage();

        yield return new WaitForSeconds(0.2f);
        SendMoveMessage(PlayerInput.GetMoveVector());
        isStartedCoroutine = false;
    }
    /// <summary>
    /// Builds a 21-byte message: type 0x10, the x and y targets widened from float to 8-byte
    /// doubles, and a 4-byte zero.
    /// </summary>
    void SendMoveMessage(UnityEngine.Vector2 destination)
    {
        byte[] dataToSend = new byte[sizeof(byte) * (
              1 // type
            + 2 * sizeof(double) // posX, posY
            + 4 // cookie
            )];
        int offset = 0;
        
        dataToSend[offset++] = 0x10;
        double tx = destination.x;
        double ty = destination.y;
        System.Buffer.BlockCopy(BitConverter.GetBytes(tx), 0, dataToSend, offset, sizeof(Int64));
        offset += sizeof(Int64);
        System.Buffer.BlockCopy(BitConverter.GetBytes(ty), 0, dataToSend, offset, sizeof(Int64));
        offset += sizeof(Int64);
        uint zero = 0;// cookie not needed
        System.Buffer.BlockCopy(BitConverter.GetBytes(zero), 0, dataToSend, offset, sizeof(UInt32));
        offset += sizeof(UInt32) * 2;
        socketManager.Send(dataToSend);
    }

    /// <summary>
    /// Disconnects the socket first, then finishes the game and clears food and bonuses.
    /// </summary>
    public void InterruptRoundOnServer()
    {
        socketManager.Disconnect();
        OnGameFinished();
    }
    #endregion RequestActions

    /// <summary>
    /// The body is empty, so every DiagnosticLog call in this class has no effect.
    /// </summary>
    void DiagnosticLog(string msg="")
    {
    }
}
