/*
 * Client side of a cell: it takes server snapshots, reads boosts, tracks owner identity and
 * predicts local movement. OnRecieveDataFromServer sets Id, flags a score refresh when the
 * player's own cell changes size, and defers the rest to the base class. It then resolves a
 * pending colour index and raises OnChangeBonuses when the bonus map differs. For the player's own
 * cell with prediction on, PredictMovement calls Move, which steps _prevState toward the pointer
 * or the server position and writes _targetPos. GetPredictionDelta reports the gap between that
 * prediction and the server position once per server timestamp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MicrobeBehaviour : TransformableBehaviour
{
    public Action<List<ActiveBonus>> OnChangeBonuses;

    Dictionary<byte, int> _activeBonusesData;

    /// <summary>
    /// Boost type 3 in Boosts marks an invisible cell; a null list means no boosts.
    /// </summary>
    public bool IsInvisible
    {
        get
        {
            if (Model.Boosts != null)
            {
                for (int i = 0; i < Model.Boosts.Count; i++)
                {
                    if (Model.Boosts[i] == (int)BonusType.invisible)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// True if any boost's type is marked as a mask in the bonus config.
    /// </summary>
    public bool IsHasMask
    {
        get
        {
            if (Model.Boosts != null)
            {
                for (int i = 0; i < Model.Boosts.Count; i++)
                {
                    if (BonusConfigMng.Instance.IsTypeIsMask(Model.Boosts[i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    public bool IsHasOverlay
    {
        get
        {
            if (Model.Boosts != null)
            {
                for (int i = 0; i < Model.Boosts.Count; i++)
                {
                    if (BonusConfigMng.Instance.IsTypeIsOverlay(Model.Boosts[i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Requests an overlay material for every overlay boost, so c_ can be called more than once. It
    /// is invoked from the skin manager's callback and is skipped for any material that comes back
    /// null.
    /// </summary>
    public void GetOverlayMaterial(Action<Material> c_)
    {
        if (Model.Boosts != null)
        {
            for (int i = 0; i < Model.Boosts.Count; i++)
            {
                if (BonusConfigMng.Instance.IsTypeIsOverlay(Model.Boosts[i]))
                {
                    var url = BonusConfigMng.GetBonusConfig(Model.Boosts[i]).overlay;
                    MicrobeSkinManager.Instance.GetRemoteOverlayMaterial(url, m =>
                    {
                        if (m != null)
                        {
                            c_(m);
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Both GetHat and GetTie read _owner directly, so they need Owner to be set first; GetTie
    /// returns the owner's bottom field.
    /// </summary>
    public int GetHat()
    {
        return _owner.hat;
    }

    public int GetTie()
    {
        return _owner.bottom;
    }

    /// <summary>
    /// Builds a new list on every read, turning each dictionary key into Id and each value into
    /// ActivationTimeInMilliseconds; with no data it returns an empty list. DurationInMilliseconds
    /// stays 0 in these objects unless a caller sets it.
    /// </summary>
    public List<ActiveBonus> ActiveBonuses
    {
        get
        {
            List<ActiveBonus> result = new List<ActiveBonus>();

            if (_activeBonusesData != null)
            {
                foreach (var bonus in _activeBonusesData)
                {
                    result.Add(new ActiveBonus(bonus.Key, bonus.Value));
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Separates "never set" (null) from false, which IsMine cannot do because it maps null to
    /// false.
    /// </summary>
    public bool IsMineSeeted()
    {
        return _isMine != null;
    }

    public bool IsMine
    {
        get
        {
            return _isMine == true;
        }
        set
        {
            _isMine = value;
        }
    }

    public int Id { get; protected set; }

    public static string Type = "MicrobeBehaviour";

    /// <summary>
    /// Scales each predicted step in Move; at 0.1, prediction covers a tenth of the full-speed
    /// distance.
    /// </summary>
    public float SimulateFactor = 0.1f;

    #region Разрешение коллизий
    private bool _invulnerable;

    public bool? _isMine;
    public bool IsMass;

    BattlePlayerModel _owner;
    /// <summary>
    /// The setter sets IntegerIdentity to the owner's avatar, or to 0 when there is no owner. A
    /// null owner also flags the colour index to be chosen from mass on the next snapshot. The
    /// label is refreshed in either case.
    /// </summary>
    public BattlePlayerModel Owner
    {
        get
        {
            return _owner;
        }
        set
        {
            _owner = value;
            var avatarNum = 0;
            if (_owner != null)
            {
                avatarNum = _owner.avatar;
            }
            Model.IntegerIdentity = avatarNum;
            if (_owner == null)
            {
                needUpdateColorIndexWhenRecieveMass = true;
            }
            UpdateStringIdentity();
        }
    }

    public void SetColorIndex(int index)
    {
        Model.AvatarColorIndex = index;
    }

    /// <summary>
    /// Set by the Owner setter when the owner is null and cleared by the next snapshot.
    /// </summary>
    bool needUpdateColorIndexWhenRecieveMass;

    /// <summary>
    /// Touches the visual only when the value actually changes.
    /// </summary>
    public void SetupInvulnerable(bool value)
    {
        if (_invulnerable != value)
        {
            ((VisualCircle)Model.Visual).SetupInvulnerable(value);
            _invulnerable = value;
        }
    }
    #endregion

    public override void Awake()
    {
        base.Awake();
        // Starts with no bonus data, so a first snapshot that carries bonuses counts as a change.
        _activeBonusesData = null;
    }

    public void UpdateStringIdentity()
    {
        var label = String.Empty;
        if (_owner != null)
        {
            label = _owner.nameWithLevel;
        }

        Model.StringIdentity = label;
    }


    #region Методы поведения
    public override void MoveToTargetAndDestoroySelf(TransformableBehaviour target)
    {
        DieHelper.Instance.Add(Model, target, _microbeDie_WaitTime, _microbeDie_MoveTime, _microbeDie_SpeedFactorPerSize * target.Model.Size, (target.Speed + Speed).magnitude);
    }

    int timestamp;
    /// <summary>
    /// Returns true only once per new server timestamp, with delta equal to the predicted target
    /// minus the server position. Later calls with the same timestamp give zero and false. Example:
    /// server at (1,1), _targetPos at (1.5,1) gives (0.5,0) once.
    /// </summary>
    public bool GetPredictionDelta(out Vector2 delta)
    {
        if (_prevServerState.Timestamp != timestamp)
        {
            timestamp = _prevServerState.Timestamp;

            delta = _targetPos - _prevServerState.Position;
            return true;
        }
        delta = Vector2.zero;
        return false;
    }
    #endregion

    #region Методы для SSO
    public override void OnRecieveDataFromServer(TransformableNetworkData data, int timestamp)
    {
        Id = data.Id;
        if (IsMine)
        {
            // Compares against the size held before the base call applies the new one, so this
            // check must stay above base.OnRecieveDataFromServer.
            if (Model.Size != data.Size)
            {
                ScoreController.Instance.SetNeedRefreshCounter();
            }
        }
        base.OnRecieveDataFromServer(data, timestamp);

        if (needUpdateColorIndexWhenRecieveMass)
        {
            needUpdateColorIndexWhenRecieveMass = false;
            // The mass is read after the base call, so it comes from this snapshot. Above
            // DeadMinMass the index is -1; otherwise it is 0.
            if (Model.Mass > VisualConfig.Instance.DeadMinMass)
            {
                Model.AvatarColorIndex = -1; // for drawing mass
            }
            else
            {
                Model.AvatarColorIndex = 0; // for drawing mass
            }
        }

        var microbeData = data as MicrobeNetworkData;
        if (microbeData != null)
        {
            // Changes are only computed when a listener is attached, but the stored map is
            // replaced in every case, so a listener added later does not see earlier changes.
            var hasChanges = OnChangeBonuses != null && HasChanges(_activeBonusesData, microbeData.ActiveBonuses);
            
            _activeBonusesData = microbeData.ActiveBonuses;

            if (hasChanges)
            {
                OnChangeBonuses(ActiveBonuses);
            }
        }
    }

    /// <summary>
    /// Two null maps, or maps with the same keys and values, count as unchanged; a null against a
    /// non-null map, a different count, a missing key or a different value counts as a change.
    /// Example: {1:100} against {1:200} is a change.
    /// </summary>
    static bool HasChanges(Dictionary<byte, int> activeBonusesData, Dictionary<byte, int> newBonusesData)
    {
        if (activeBonusesData == null && newBonusesData != null || activeBonusesData != null && newBonusesData == null)
        {
            return true;
        }

        if (activeBonusesData != null && newBonusesData != null)
        {
            if (activeBonusesData.Count != newBonusesData.Count)
            {
                return true;
            }

            foreach (var item in activeBonusesData)
            {
                int val;
                if (newBonusesData.TryGetValue(item.Key, out val))
                {
                    if (item.Value != val)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Local movement is used only for the player's own cell while prediction is enabled; every
    /// other cell uses the base prediction.
    /// </summary>
    protected override void PredictMovement(int dTimeInMilliseconds)
    {
        if (ServerRoomConnectionManager.Instance.usePrediction && IsMine)
        {
            Move();
        }
        else
        {
            base.PredictMovement(dTimeInMilliseconds);
        }
    }

    public void Move()
    {
        // Time since the last predicted step, in seconds; 50 ms gives 0.05.
        var dTime = (TimeManager.Timestamp - _prevState.Timestamp) / 1000f;

        Vector2 nextPos;
        // When server sync is on and the server state is stationary, the cell steers toward the
        // last server position instead of the pointer.
        var isMoveWithServer = ServerSyncManager.Instance.isMoveTargetSyncWithServer && IsServerStateStationary;
        var moveTarget = isMoveWithServer ? _prevServerState.Position : SimplePlayerInput.Instance.GetMoveVector();
        
        // Within 0.5 units of the goal the cell snaps onto it, which avoids jitter around the
        // point.
        if ((moveTarget - Model.Position).magnitude < 0.5f)
        {
            nextPos = moveTarget;
        }
        else
        {
            // Direction and step both start from _prevState, not Model.Position. Example: speed
            // 10, dTime 0.05 and SimulateFactor 0.1 give a 0.05-unit step before FixPosition.
            var delta = (moveTarget - _prevState.Position).normalized;
            var speed = GetSpeed((short)Model.Mass);
            var dPos = delta * speed;
            nextPos = FixPosition(_prevState.Position + dPos * dTime * SimulateFactor);
        }

        // The result becomes the base of the next Move and the target position; the timestamp
        // update keeps the next dTime measured from now.
        _prevState.Position = nextPos;
        _prevState.Timestamp = TimeManager.Timestamp;

        _targetPos = nextPos;
    }

    #endregion

    public override void OnDestroy()
    {
        // Clears ownership and bonus state before the base teardown.
        _isMine = null;
        _owner = null;
        _activeBonusesData = null;
        base.OnDestroy();
    }

    public void ShowChatSmile(int smileIndex)
    {
        var visual = (VisualCircle)Model.Visual;
        visual.ShowSmile(smileIndex);
    }

    /// <summary>
    /// Turbo's remaining time comes from one static value shared by all instances, set through
    /// SetTurboTimeInMilliseconds; every other bonus counts down from its activation time and
    /// duration.
    /// </summary>
    public class ActiveBonus
    {
        static int _turboTimeLeft;

        public ActiveBonus(uint id, int activationTime)
        {
            Id = id;
            ActivationTimeInMilliseconds = activationTime;
        }

        public static void SetTurboTimeInMilliseconds(int value)
        {
            _turboTimeLeft = value;
        }
        public static int GetTurboTimeInMilliseconds()
        {
            return _turboTimeLeft;
        }

        public int DurationInMilliseconds { get; set; }

        public double Duration
        {
            get
            {
                return DurationInMilliseconds / 1000.0;
            }
        }

        public uint Id { get; private set; }

        public int ActivationTimeInMilliseconds { get; private set; }

        /// <summary>
        /// Id widened to long, to match the long Type used elsewhere for bonus types.
        /// </summary>
        public long Type
        {
            get
            {
                return Id;
            }
        }

        public int TimeLeftInMilliseconds
        {
            get
            {
                if (Id == (uint)BonusType.BoostTurbo)
                {
                    return _turboTimeLeft;
                }

                // Example: duration 5000, activated at 1000, now 3500 gives 2500. At 7000 the
                // result would be -1000, which is clamped to 0.
                var timeSinceActivation = TimeManager.Timestamp - ActivationTimeInMilliseconds;

                var timeLeft = DurationInMilliseconds - timeSinceActivation;
                timeLeft = Mathf.Max(0, timeLeft);
                return timeLeft;
            }
        }

        public float TimeLeft
        {
            get
            {
                return TimeLeftInMilliseconds / 1000f;
            }
        }
    }
}
