/*
 * Moves a networked object toward positions reported by the server. Each OnRecieveDataFromServer
 * call records a timestamped state, derives speed and acceleration from the previous state, keeps
 * the last three in a ring and applies a size when one is sent. On the first data it snaps into
 * place and flags a teleport. Every frame, Update first sets _targetPos, extrapolated from the
 * last state when prediction is on, and then Simulate moves the model. With prediction off it
 * interpolates from the old to the target position; with it on it steers there through smoothed
 * acceleration scaled by a mass-based top speed. Positions are clamped to the room rectangle.
 */
using UnityEngine;
using System.Collections.Generic;


public abstract class TransformableBehaviour : Behavior
{
    public static readonly int MaxPredictionDelayInMilliseconds = 800;

    /// <summary>
    /// Timestamp is in milliseconds; speed and acceleration are per second and per second squared,
    /// since they are divided by seconds.
    /// </summary>
    protected struct StateInfo
    {
        internal int Timestamp;
        internal Vector2 Position;
        internal Vector2 Speed;
        internal Vector2 Acceleration;
    }

    private bool _firstServerDataReceived;
    protected int _photonValidStatesAmount;
    protected StateInfo _prevState;
    private static readonly int _serverStatesAmount = 3;
    private int _serverStatesIndex;
    private StateInfo[] _receivedServerStates = new StateInfo[_serverStatesAmount];
    protected Vector2 _targetPos;

    public int NetworkUpdateCounter { get; set; }

    /// <summary>
    /// The getter returns the newest slot of the three-entry ring; the setter advances the index
    /// with wraparound, stores the state and recomputes IsServerStateStationary.
    /// </summary>
    protected StateInfo _prevServerState
    {
        get
        {
            return _receivedServerStates[_serverStatesIndex];
        }
        set
        {
            _serverStatesIndex++;
            if (_serverStatesIndex >= _serverStatesAmount)
                _serverStatesIndex = 0;
            _receivedServerStates[_serverStatesIndex] = value;

            Vector2 averagePosition = Vector2.zero;
            for (int i = 0; i < _serverStatesAmount; i++)
            {
                averagePosition += _receivedServerStates[i].Position;
            }
            averagePosition /= _serverStatesAmount;

            // The state counts as stationary when the mean of the three stored positions lies
            // within about 0.032 units of slot 0 (squared distance under 0.001); slot 0 is a fixed
            // slot, not the newest.
            IsServerStateStationary = (averagePosition - _receivedServerStates[0].Position).sqrMagnitude < 0.001f;
        }
    }

    public Vector2 Speed { get { return _prevServerState.Speed; } }

    protected bool IsServerStateStationary { get; private set; }

    public bool HasCreator;

    // Simulation
    public float Force = 150.0f;
    private Vector2 _acceleration;
    private Vector2 _velocity;
    public float Factor_ChangeAcceleration = 10.0f;
    private Vector2 _prevAcceleration = Vector2.zero;

    public bool IsDead;

    // Fix position after respawn
    public bool TeleportToPredictedPosition;

    private void Start()
    {
        _firstServerDataReceived = false;
        HasCreator = false;
    }

    private void Update()
    {
        UpdateTargetPos();

        Simulate();
    }

    public virtual void OnRecieveDataFromServer(TransformableNetworkData data, int timestamp)
    {
        if (IsDead)
        {
            return;
        }

        TransformableBehaviour creator = null;
        // A positive creator id names a microbe and any other value a spike; HasCreator is set
        // even if the lookup finds nothing.
        if (data.CreatorId != null)
        {
            if (data.CreatorId.Value > 0)
                creator = GameObjectFactory.Instance.GetMicrobe(data.CreatorId.Value);
            else
                creator = GameObjectFactory.Instance.GetSpike(data.CreatorId.Value);

            HasCreator = true;
        }

        var p = data.Position;

        StateInfo newState = new StateInfo();

        // The first update for an object whose creator exists starts the prediction state from the
        // creator instead of the reported spot.
        if (creator != null && !_firstServerDataReceived)
        {
            var mData = data as MicrobeNetworkData;
            if (mData != null && mData.OwnerData == null)
            {
                // Example: a creator at (0,0) of size 10 and a new object reported at (3,4) with
                // size 4 give direction (0.6,0.8) times 6, so the position is (3.6,4.8).
                Vector2 creatorPos = creator.Model.Position;
                Vector2 offset = p - creator.Model.Position;
                newState.Position = creatorPos + offset.normalized * (creator.Model.Size - data.Size.GetValueOrDefault());
            }
            else
                newState.Position = creator.Model.Position;
            newState.Timestamp = TimeManager.Timestamp;

            // Seeding the ring with this same state makes the later speed step see a zero time
            // gap, so the first speed and acceleration come out zero.
            _prevState = _prevServerState = newState;
            _photonValidStatesAmount = 1;
        }
        else
        {
            newState.Timestamp = timestamp;
            newState.Position = p;
        }

        timeSinceDataRecieved = 0;
        _oldPos = Model.Position;
        _targetPos = data.Position;

        // On the very first update the model jumps straight to the reported position, and
        // interpolation starts with no distance to cover.
        if (!_firstServerDataReceived)
        {
            Model.Position = data.Position;
            _oldPos = _targetPos = data.Position;
        }

        if (_photonValidStatesAmount > 0)
        {
            // Timestamps are in milliseconds: a move of (2,0) over 100 ms gives speed (20,0); if
            // the next speed is (24,0) 100 ms later, the acceleration is (40,0).
            float dTime = (newState.Timestamp - _prevServerState.Timestamp) / 1000.0f;
            // Equal or out-of-order timestamps give zero motion instead of a division by a
            // near-zero gap.
            if (dTime > 1e-6f)
            {
                newState.Speed = (newState.Position - _prevServerState.Position) / dTime;
                newState.Acceleration = (newState.Speed - _prevServerState.Speed) / dTime * 1f;
            }
            else
            {
                newState.Speed = Vector2.zero;
                newState.Acceleration = Vector2.zero;
            }

        }

        _prevState = newState;
        // Both the extrapolation base and the ring receive the new state; assigning the ring also
        // runs the setter's stationary check.
        _prevServerState = newState;

        _photonValidStatesAmount++;

        if (data.Size != null)
        {
            SetTargetSize(data.Size.Value);
        }

        if (!_firstServerDataReceived)
        {
            _firstServerDataReceived = true;
            // The next Simulate snaps the model to _prevState; the visual circle is initialised
            // once, as original or duplicate depending on HasCreator.
            TeleportToPredictedPosition = true;

            VisualCircle vCircle = Model.Visual as VisualCircle;

            if (vCircle != null)
            {
                if (!HasCreator)
                    vCircle.InitUpdateOriginal();
                else
                    vCircle.InitUpdateDublicate();
            }
        }
    }

    private void SetTargetSize(float size)
    {
        Model.Size = size;
    }

    private Vector2 _oldPos;
    private float timeSinceDataRecieved = 0f;

    private void Simulate()
    {
        if (IsDead)
            return;

        if (ServerRoomConnectionManager.Instance.usePrediction == false)
        {
            if (TeleportToPredictedPosition)
            {
                // With prediction off, a pending teleport becomes a zero-length interpolation at
                // the last state.
                _targetPos = _oldPos = _prevState.Position;
                TeleportToPredictedPosition = false;
            }

            timeSinceDataRecieved += Time.deltaTime;

            // Interpolation spans a fixed delay from the latest update: with a 0.1 s delay, 0.05 s
            // after the data arrives the model is halfway from _oldPos to _targetPos, and the
            // factor stays at 1 after that.
            float factor = Mathf.Clamp01(timeSinceDataRecieved / ServerRoomConnectionManager.Instance.USE_PREDICTION_MIN_DELAY_IN_SECONDS);

            Model.Position = factor * (_targetPos - _oldPos) + _oldPos;

            return;
        }


        if (TeleportToPredictedPosition)
        {
            Model.Position = _prevState.Position;
            TeleportToPredictedPosition = false;
            return;
        }

        Vector2 positionDeltaVector = _targetPos - Model.Position;
        float deltaSqrMagnitude = positionDeltaVector.sqrMagnitude;
        // Within 0.1 units the model snaps onto the target, and the acceleration state is left
        // unchanged.
        if (deltaSqrMagnitude < 0.01f)
        {
            Model.Position = _targetPos;
        }
        else
        {
            float deltaTime = Time.deltaTime;
            Vector2 forceVector = positionDeltaVector * Force;

            float mass = Model.Mass;
            // This is the current speed as a fraction of the mass's top speed from GetSpeed; the
            // mass is truncated to short.
            float speedPercentage = _velocity.magnitude / GetSpeed((short)mass);

            // Below 60% of top speed the steering is strong; above it, the steering drops to a
            // tenth.
            float needSpeedFactor = speedPercentage < 0.6f ? 1f : 0.1f;

            float dAngle = Mathf.Abs(Vector2.Angle(positionDeltaVector, _prevState.Acceleration));
            // Turns of more than 30 degrees from the last server acceleration get full weight;
            // smaller ones scale from 0.5 to 1, so 15 degrees gives 0.75.
            float angleFactor = dAngle > 30f ? 1f : dAngle / 60f + 0.5f;

            float factor = needSpeedFactor * angleFactor;
            // With factor 1 and the default Factor_ChangeAcceleration of 10, accFactor is
            // (0.06+0.094)*10 = 1.54; at factor 0.05 it is about 0.65.
            float accFactor = (0.06f + 0.094f * factor) * Factor_ChangeAcceleration;

            // SpeedyTimer counts down in seconds; while it is positive, the acceleration reacts
            // three times faster.
            if (SpeedyTimer > 0)
            {
                accFactor *= 3;
                SpeedyTimer -= deltaTime;
            }

            // Above 130 degrees only the plain lerp is used; otherwise 20% comes from a vector
            // pointing straight at the target with a smoothed length.
            float avAngleFactor = dAngle > 130 ? 0 : 0.2f;

            var accelNotNormalized = Vector2.Lerp(_prevAcceleration, forceVector, accFactor * deltaTime);
            var accelNormalized = forceVector.normalized * Mathf.Lerp(_prevAcceleration.magnitude, forceVector.magnitude, 0.3f * accFactor * deltaTime);

            _acceleration = (1 - avAngleFactor) * accelNotNormalized + avAngleFactor * accelNormalized;

            _prevAcceleration = _acceleration;

            // Velocity is recomputed from acceleration each frame, not accumulated, at the fixed
            // step's scale, so the distance per second does not depend on the frame rate.
            _velocity = _acceleration * Time.fixedDeltaTime;

            // The step is clamped so the model stays inside the room.
            Model.Position = TransformableBehaviour.FixPosition(Model.Position + _velocity * deltaTime);
        }
    }

    /// <summary>
    /// Clamps each axis separately to the room rectangle; a point at (-5,3) in a 0..10 room becomes
    /// (0,3).
    /// </summary>
    public static Vector2 FixPosition(Vector2 newPosition)
    {
        Rect r = GameConfig.Instance.RoomRect;

        if (newPosition.x >= r.xMax)
        {
            newPosition.x = r.xMax;
        }
        else if (newPosition.x <= r.xMin)
        {
            newPosition.x = r.xMin;
        }

        if (newPosition.y >= r.yMax)
        {
            newPosition.y = r.yMax;
        }
        else if (newPosition.y <= r.yMin)
        {
            newPosition.y = r.yMin;
        }
        return newPosition;
    }

    protected void UpdateTargetPos()
    {
        if (ServerRoomConnectionManager.Instance.usePrediction == false)
        {
            return;
        }

        // The milliseconds elapsed since the newest server state drive the extrapolation, so the
        // target keeps moving between updates.
        PredictMovement(TimeManager.Timestamp - _prevServerState.Timestamp);
    }

    protected virtual void PredictMovement(int dTimeInMilliseconds)
    {
        float _dTime = dTimeInMilliseconds / 1000f;

        // Using half the acceleration in the speed makes the position p + v*t + a*t*t/2; with p=0,
        // v=10, a=4 and t=0.5 s, the speed is 11 and the position 5.5.
        Vector2 newSpeed = _prevState.Speed + _prevState.Acceleration * _dTime * 0.5f * 1f;
        _targetPos = FixPosition(_prevState.Position + newSpeed * _dTime);
    }

    public override void OnDestroy()
    {
        IsDead = false;
        _prevAcceleration = Vector2.zero;
        _photonValidStatesAmount = 0;

        HasCreator = false;
        TeleportToPredictedPosition = false;

        _firstServerDataReceived = false;

        base.OnDestroy();
    }

    public float SpeedyTimer;

    /// <summary>
    /// Caches the interpolated speed per mass, filled on the first lookup of each mass.
    /// </summary>
    static Dictionary<short, float> _speedList = new Dictionary<short, float>();

    /// <summary>
    /// Mass thresholds with speeds in tenths, since GetSpeed divides by 10, so 240 yields 24.0; the
    /// lookup relies on these enumerating in ascending mass order.
    /// </summary>
    static Dictionary<short, byte> _speedPoints = new Dictionary<short, byte>()
    {
        { 10, 240 },
        { 25, 218 },
        { 50, 196 },
        { 100, 174 },
        { 200, 152 },
        { 400, 130 },
        { 700, 109 },
        { 1000, 87 },
        { 2000, 65 },
        { 3000, 44 },
        { 4000, 22 },
        { 32767, 10 }
    };

    public static float GetSpeed(short mass) {
        float speed;
        if (_speedList.ContainsKey(mass))
        {
            _speedList.TryGetValue(mass, out speed);
            return speed;
        }

        // The walk starts from an implied point of mass 0 and speed 1.2.
        KeyValuePair<short, byte> lowerPoint = new KeyValuePair<short, byte>(0, 12);
        foreach (KeyValuePair<short, byte> upperPoint in _speedPoints)
        {
            if (mass < upperPoint.Key)
            {
                float upperSpeed = upperPoint.Value / 10f;
                float lowerSpeed = lowerPoint.Value / 10f;
                // Interpolates linearly between neighbouring points: mass 30 lies between 25
                // (21.8) and 50 (19.6), so part = 20/25 = 0.8 and speed = 19.6 + 0.8*2.2 = 21.36.
                float part = (float)(upperPoint.Key - mass) / (float)(upperPoint.Key - lowerPoint.Key);
                speed = upperSpeed + part * (lowerSpeed - upperSpeed);
                _speedList.Add(mass, speed);
                return speed;
            }
            lowerPoint = upperPoint;
        }
        return lowerPoint.Value;
    }
}
