/*
 * Quest entry read by Newtonsoft.Json; description and iconUrl come from the short JSON keys "t"
 * and "i", and the other fields match by name.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class QuestBattleDefinition 
{
    public string id;
    public string type;
    [JsonProperty("t")]
    public string description;
    [JsonProperty("i")]
    public string iconUrl;
    public int goal;

    public string userId;
    public int level;
    public int progress;
}
