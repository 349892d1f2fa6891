/*
 * Keeps bonus, slot and bullet-animation configuration in one singleton and answers lookups over
 * it. Bonus entries are found by a linear search on their _type value, and GetBonusConfig falls
 * back to the first entry, or to a default struct, when nothing matches. Bullet animations fetch
 * their sprites through SpriteRemoteManager callbacks, so a frame stays null until its sprite
 * arrives. Slot refreshes are tracked by comparing a stored round count with PlayerProfile's
 * current total.
 */
using System.Collections.Generic;
using UnityEngine;

public class BonusConfigMng : Singleton<BonusConfigMng>
{
    public const long TurboType = 7;
    public const long CoinType = 32;
    public const long DiamondType = 31;
    public const long InvisibleTypeType = 3;
    public const long ShildType = 27;
    public const long ShildTypeExtra = 28;

    public List<Sprite> _defaultBulletAnimation = new List<Sprite>();
    private int _currentBulletDefaultFrame;

    public Dictionary<long, BulletAnimation> BulletAnimations = new Dictionary<long, BulletAnimation>();
    public static bool BonusConfigSetted = false;
    public static int MaxBonusLevel;
    /// <summary>
    /// The index is advanced before it is read, so with three sprites successive calls return
    /// frames 1, 2, 0, 1 and frame 0 comes last in the first cycle.
    /// </summary>
    public Sprite GetNextDefaultBulletFrame()
    {
        _currentBulletDefaultFrame++;
        if (_currentBulletDefaultFrame >= _defaultBulletAnimation.Count)
        {
            _currentBulletDefaultFrame = 0;
        }
        return _defaultBulletAnimation[_currentBulletDefaultFrame];
    }

    public class BulletAnimation
    {
        public long id;
        public float timing;
        public List<string> spritesUrl = new List<string>();
        List<Sprite> _sprites = new List<Sprite>();
        bool _initializated;
        int _currentFrame = 0;

        /// <summary>
        /// A null placeholder is added for each URL before its request, so each callback writes
        /// into its own slot through the captured localIndex whatever order the responses arrive
        /// in. The flag makes repeat calls do nothing.
        /// </summary>
        public void Initialize()
        {
            if (!_initializated)
            {
                for (int i = 0; i < spritesUrl.Count; i++)
                {
                    int localIndex = i;
                    _sprites.Add(null);
                    SpriteRemoteManager.SetupRemoteSprite(spritesUrl[i], (v, s) =>
                    {
                        _sprites[localIndex] = v;
                    });
                }
                _initializated = true;
            }
        }

        /// <summary>
        /// Initialize must run first so that _sprites has one slot per URL. When the chosen slot is
        /// still null, the sprite is requested again and this call returns null.
        /// </summary>
        public Sprite GetNextFrame()
        {
            _currentFrame++;
            if (_currentFrame >= spritesUrl.Count)
            {
                _currentFrame = 0;
            }
            if (_sprites[_currentFrame] == null)
            {
                int localIndex = _currentFrame;
                SpriteRemoteManager.SetupRemoteSprite(spritesUrl[_currentFrame], (v, s) =>
                {
                    _sprites[localIndex] = v;
                });
            }
            return _sprites[_currentFrame];
        }
    }

    [System.Serializable]
    public class SlotConfigType
    {
        public int id;
        public int price;
        public int level;
        public long item;
        public SoldType soldType;
    }

    public List<SlotConfigType> SlotConfigs = new List<SlotConfigType>();

    public Dictionary<long, int> BonusAmounts = new Dictionary<long, int>();
    public enum SoldType
    {
        coins,
        diamonds
    }

    [System.Serializable]
    public struct BonusConfigType
    {
        public long _type;
        public int minLevel;
        public int _lifeTime;
        public string shortDesc;
        public string title;
        public string fullDesc;
        public string imageUrl;
        public float duration;
        public string mask;
        public string overlay;
        public bool soldOn;
        public SoldType soldType;
        public int soldPrice;
    }

    public List<BonusConfigType> BonusConfigs = new List<BonusConfigType>();
    List<BonusConfigType> ActiveConfigs = new List<BonusConfigType>();

    /// <summary>
    /// The filtered list is built only while the cache is empty. Once it holds anything, later
    /// changes to BonusConfigs are not seen. If no entry has soldOn set, the scan repeats on every
    /// call.
    /// </summary>
    public List<BonusConfigType> GetActiveBonusConfigs()
    {
        if (ActiveConfigs.Count == 0)
        {
            for (int i = 0; i < BonusConfigs.Count; i++)
            {
                if (BonusConfigs[i].soldOn)
                {
                    ActiveConfigs.Add(BonusConfigs[i]);
                }
            }
        }
        return ActiveConfigs;
    }


    public static bool HasBonusConfig(long t_)
    {
        BonusConfigMng confMng = Instance;
        for (int i = 0; i < confMng.BonusConfigs.Count; i++)
        {
            if (confMng.BonusConfigs[i]._type == t_)
                return true;
        }
        return false;
    }

    /// <summary>
    /// The first entry whose _type matches wins. With no match the first configured entry is
    /// returned instead. An empty list yields a default struct, with duration 0 and null strings.
    /// </summary>
    public static BonusConfigType GetBonusConfig(long t_)
    {
        BonusConfigMng confMng = Instance;
        for (int i = 0; i < confMng.BonusConfigs.Count; i++)
        {
            if (confMng.BonusConfigs[i]._type == t_)
                return confMng.BonusConfigs[i];
        }
        if (Instance.BonusConfigs.Count == 0)
            return new BonusConfigType();
        return Instance.BonusConfigs[0];
    }

    public float GetTurboDuration()
    {
        return GetBonusConfig(TurboType).duration;
    }

    /// <summary>
    /// Stores the largest minLevel in the static MaxBonusLevel; for example, levels 2, 5 and 3 give
    /// 5. An empty list gives 0.
    /// </summary>
    public void CalculateMaxBonusLelel()
    {
        int maxBonusLevel = 0;
        for (int i = 0; i < BonusConfigs.Count; i++)
        {
            maxBonusLevel = BonusConfigs[i].minLevel > maxBonusLevel ? BonusConfigs[i].minLevel : maxBonusLevel;
        }
        MaxBonusLevel = maxBonusLevel;
    }

    /// <summary>
    /// Only the first entry with a matching type is checked; a non-empty mask string marks it as a
    /// mask.
    /// </summary>
    public bool IsTypeIsMask(long t_)
    {
        for (int i = 0; i < BonusConfigs.Count; i++)
        {
            if (BonusConfigs[i]._type == t_)
            {
                return BonusConfigs[i].mask.Length > 0;
            }
        }
        return false;
    }

    public bool IsTypeIsOverlay(long t_)
    {
        for (int i = 0; i < BonusConfigs.Count; i++)
        {
            if (BonusConfigs[i]._type == t_)
            {
                return BonusConfigs[i].overlay.Length > 0;
            }
        }
        return false;
    }

    public int LastSlotsUpdateRoundPlayed { get; private set; }
    /// <summary>
    /// Records the current round total so that GetNeedUpdateSlotsAfterRound reports false until
    /// another round is counted.
    /// </summary>
    public void OnSlotsUpdated()
    {
        int total = PlayerProfile.GetTotalRoundGamesPlayed();
        LastSlotsUpdateRoundPlayed = total;
    }

    /// <summary>
    /// Any difference counts, so one round played since the last OnSlotsUpdated is enough to return
    /// true.
    /// </summary>
    public bool GetNeedUpdateSlotsAfterRound()
    {
        return LastSlotsUpdateRoundPlayed != PlayerProfile.GetTotalRoundGamesPlayed();
    }
}
