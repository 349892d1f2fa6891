/*
 * Adds an owning player model and byte-keyed integer bonuses to transformable network data.
 */
using System.Collections.Generic;
using UnityEngine;
using Network.Packet;
using Plugins.NLib.JsonParser;


public class MicrobeNetworkData : TransformableNetworkData {
    public BattlePlayerModel OwnerData;
    
    public Dictionary<byte, int> ActiveBonuses;
    
    /// <summary>
    /// Both fields start null until assigned.
    /// </summary>
    public MicrobeNetworkData() {
    }
}
