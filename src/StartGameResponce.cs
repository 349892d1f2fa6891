/*
 * Start-of-game reply: room, quests keyed by string, coins and a key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class StartGameResponce {

    public ServerRoomModel room;
    public Dictionary<string, QuestBattleDefinition> tasks;
    public int coins;
    public string key;
}
