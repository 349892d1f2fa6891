/*
 * Plain serializable containers for a chest's contents: a list of item entries, a coins and
 * diamonds pair, and a wallet mapping string keys to integer counts. Newtonsoft reads items by
 * their attribute names, so the JSON key "i" fills image and "itemId" fills resourceId.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[Serializable]
public class ChestContentModelParams
{
    public List<ChestContentModelItems> items = new List<ChestContentModelItems>();
    public ChestContentModelResources resources = new ChestContentModelResources();
    public Dictionary<string, int> wallet = new Dictionary<string, int>();
}

[Serializable]
public class ChestContentModelItems
{
    [JsonProperty("i")]
    public string image;
    [JsonProperty("amount")]
    public int amount;
    [JsonProperty("itemId")]
    public string resourceId;
}

[Serializable]
public class ChestContentModelResources
{
    [JsonProperty("coins")]
    public int coins;
    [JsonProperty("diamonds")]
    public int diamonds;
}
