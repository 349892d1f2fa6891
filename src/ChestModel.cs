/*
 * Chest record deserialized with Newtonsoft.Json; the name and both image fields use the short
 * keys t, i and p.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[Serializable]
public class ChestModel
{
    public string id;

    public string chestId;

    [JsonProperty("t")]
    public string name;

    [JsonProperty("i")]
    public string image_small;

    [JsonProperty("p")]
    public string image_big;

    public string duration;
    public string unlockedTime;

    public ChestState state;

    public List<ChestContentModel> content;
}
