/*
 * Keeps the current room's configuration as Photon room custom properties arrive, and exposes it
 * through the static Instance. Awake registers the object in PhotonNetwork.SendMonoMessageTargets
 * so that Photon's room callbacks reach it by method name. OnPhotonCustomRoomPropertiesChanged
 * maps byte keys to food size, actor guid, region size, ceil size, room size, protocol version and
 * the bonus table. Region helpers treat the room as a square grid with RegionMaxY cells per side
 * and number the cells column by column.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Assets.Scripts
{
    // Доступен в любом месте кода
    public sealed class GameConfig : MonoBehaviour
    {
        /// <summary>
        /// Describes one bonus from the room's bonus table. Its values are fixed once it is
        /// constructed.
        /// </summary>
        public class BonusConfig
        {
            public BonusConfig(byte id, BonusType type, int durationInMilliseconds, float modifier)
            {
                Id = id;
                Type = type;
                DurationInMilliseconds = durationInMilliseconds;
                Modifier = modifier;
            }
            public byte Id { get; private set; }
            public BonusType Type { get; private set; }
            public int DurationInMilliseconds { get; private set; }
            public float Modifier { get; private set; }
        }
        public int MyActorServerGuid { get; private set; }
        public float FoodDefaultSize { get; private set; }
        public float RegionSize { get; private set; }
        float _roomSize;
        public float RoomSize
        {
            get { return _roomSize; }
            // Every assignment moves the walls to a square of side value starting at the origin,
            // so WallManager's singleton must exist before room property 97 is applied.
            private set 
            {
                _roomSize = value;
                Singleton<WallManager>.Instance.UpdateWallPositions(new Rect(0, 0, value, value));
            }
        }
        public float CeilSize { get; private set; }
        /// <summary>
        /// Gives the regions per side, e.g. RoomSize 1000 and RegionSize 100 give 10. The result
        /// depends on properties 97 and 99 both having arrived.
        /// </summary>
        public int RegionMaxY { get { return Mathf.RoundToInt(RoomSize / RegionSize); } }
        public byte CameraMoveThreashold { get; set; }
        /// <summary>
        /// The key of an invisible-type bonus in the last table that contained one. Being static,
        /// it is not cleared when the table is reloaded.
        /// </summary>
        public static byte InvisibleBonusId { get; private set; }
        /// <summary>
        /// Returns null for an id missing from the current table, because TryGetValue sets the out
        /// value to null.
        /// </summary>
        public BonusConfig GetBonusConfig(byte id)
        {
            BonusConfig bonusConfig = null;
            if (!_bonusConfigs.TryGetValue(id, out bonusConfig))
            {
            }
            return bonusConfig;
        }
        static GameConfig _instance;
        /// <summary>
        /// Set by OnJoinRoom and cleared by OnLeftRoom.
        /// </summary>
        static bool _isValid;
        Dictionary<byte, BonusConfig> _bonusConfigs;
        public static GameConfig Instance { get { return _instance; } }

        [System.Diagnostics.Conditional("DEBUG")]
        public static void CheckIfValid()
        {
            if (!_isValid)
            {
            }
        }

        /// <summary>
        /// Numbers cells column by column: with RegionMaxY 10, cell (3,4) gets index 3×10+4 = 34.
        /// </summary>
        public int RegionIndex(int regionX, int regionY)
        {
            return regionX * RegionMaxY + regionY;
        }

        /// <summary>
        /// Reverses RegionIndex with integer division and remainder, so index 34 with RegionMaxY 10
        /// gives (3,4).
        /// </summary>
        public Vector2 RegionXY(int regionIndex)
        {
            return new Vector2((regionIndex / RegionMaxY), regionIndex % RegionMaxY);
        }

        /// <summary>
        /// Scales the cell coordinates by RegionSize, so index 34 with RegionSize 100 and
        /// RegionMaxY 10 gives a 100×100 rect at (300,400).
        /// </summary>
        public Rect RegionRect(int regionIndex)
        {
            return new Rect()
            {
                position = RegionXY(regionIndex) * RegionSize,
                height = RegionSize,
                width = RegionSize
            };
        }

        /// <summary>
        /// Adds one entry per grid cell to GridRenderer.regionArrays, labelled "(x;y)[index]" and
        /// placed at the cell's world origin.
        /// </summary>
        void DrawDebugRegions()
        {
            try
            {
                for (var x = 0; x < RegionMaxY; x++)
                {
                    for (var y = 0; y < RegionMaxY; y++)
                    {
                        GridRenderer.regionArrays.Add(new GridRenderer.RegionData(
                            new Vector3(x * RegionSize, y * RegionSize, 0),
                            new Vector3(RegionSize, RegionSize, 0),
                            string.Format("({0};{1})[{2}]", x, y, RegionIndex(x, y))));
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// DontDestroyOnLoad keeps this config alive across scene loads. The Photon registration is
        /// what routes OnPhotonCustomRoomPropertiesChanged and the room callbacks here.
        /// </summary>
        public void Awake()
        {
            _bonusConfigs = new Dictionary<byte, BonusConfig>();
            CameraMoveThreashold = 20;
            DontDestroyOnLoad(this);
            _instance = this;
            PhotonNetwork.SendMonoMessageTargets.Add(gameObject);
        }

        /// <summary>
        /// Compared with room property 95. A server reporting a higher value makes the client show
        /// UpdateWindow.
        /// </summary>
        static readonly int protocolVersion_self = 5;


        public void OnLeftRoom()
        {
            _isValid = false;
        }

        public void OnJoinRoom()
        {
            try
            {
                _isValid = true;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Applies only the keys present in this change, so a partial update leaves the other
        /// values as they were. Within one call RegionSize is set before RoomSize.
        /// </summary>
        public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
        {
            if (propertiesThatChanged.ContainsKey((byte)100))
            {
                FoodDefaultSize = (float)propertiesThatChanged[(byte)100];
            }

            if (propertiesThatChanged.ContainsKey((byte)98))
            {
                MyActorServerGuid = (int)propertiesThatChanged[(byte)98];
            }

            if (propertiesThatChanged.ContainsKey((byte)99))
            {
                RegionSize = (float)propertiesThatChanged[(byte)99];
            }

            if (propertiesThatChanged.ContainsKey((byte)96))
            {
                CeilSize = (float)propertiesThatChanged[(byte)96];
            }

            if (propertiesThatChanged.ContainsKey((byte)97))
            {
                RoomSize = (float)propertiesThatChanged[(byte)97];
            }
            if (propertiesThatChanged.ContainsKey((byte)95))
            {
                int protocolVersion = (int)propertiesThatChanged[(byte)95];
                // An equal or lower server version passes silently.
                if (protocolVersion > protocolVersion_self)
                {
                    UIManager.Instance.ShowWindow<UpdateWindow>();
                }
            }
            if (propertiesThatChanged.ContainsKey((byte)93))
            {
                // The table is replaced as a whole and emptied before parsing. A cast failure on
                // the outer dictionary therefore leaves it empty.
                _bonusConfigs.Clear();
                try
                {
                    var data = (Dictionary<byte, object[]>)propertiesThatChanged[(byte)93];
                    foreach (var kv in data)
                    {
                        try
                        {
                        // Each entry is an object array of bonus type byte, duration in
                        // milliseconds as int, and modifier as float.
                        var type = (BonusType)(byte)kv.Value[0];
                        var time = (int)kv.Value[1];
                        var modifier = (float)kv.Value[2];
                        // Умножение скорости
                        if (type == BonusType.speed)
                        {
                            // A speed modifier of 0.2 is stored as 20.
                            modifier *= 100;
                        }
                        if (type == BonusType.invisible)
                        {
                                InvisibleBonusId = kv.Key;
                        }
                            // An entry whose values have the wrong types throws before this line
                            // and is skipped by the inner catch. The other entries still load.
                            _bonusConfigs.Add(kv.Key, new BonusConfig(kv.Key, type, time, modifier));
                        }
                        catch (Exception)
                    {
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Publishes the avatar id as a Photon player custom property under the string key
        /// "ActorProperties.AvatarId".
        /// </summary>
        public void SetAvatar(int avatarId)
        {
            var val = new ExitGames.Client.Photon.Hashtable();
            val.Add("ActorProperties.AvatarId", avatarId);
            PhotonNetwork.player.SetCustomProperties(val);
        }

        public void SetNickName(string name)
        {
            PhotonNetwork.player.name = name;
        }
    }
}
