#pragma warning disable 649
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;


[Serializable]
public class RouletteModel
{
    [JsonProperty("tickets")]
    public int tickets;

    [JsonProperty("prizes")] 
    public List<RouletteModelSlot> slots;

    [JsonProperty("superPrizes")]
    public List<RouletteModelPrize> prizes;
}

[Serializable]
public class RouletteModelSlot
{
    [JsonProperty("i")]
    public string image;

    [JsonProperty("t")]
    public string text;
    
    [JsonProperty("c")]
    public string color;
}

[Serializable]
public class RouletteModelPrize
{
    public Dictionary<string, RouletteModelPrizeItem> stages;
    public int counter;
    public int id;
    public int timer;
    public string type;

    public bool CompareModel(RouletteModelPrize m_)
    {
        if (m_.stages.Count != this.stages.Count)
        {
            return false;
        }

        // With equal counts, finding every key of m_ in this dictionary means both key sets match.
        // Stage values, counter, id, timer and type are not compared.
        for (int i = 0; i < stages.Count; i++)
        {
            var key = m_.stages.Keys.ElementAt(i);
            if (!this.stages.ContainsKey(key))
            {
                return false;
            }
        }
        return true;
    }
}

[Serializable]
public class RouletteModelPrizeItem
{
    [JsonProperty("i")]
    public string image;

    [JsonProperty("t")]
    public string title;

    [JsonProperty("l")]
    public string desc;

    [JsonProperty("have")]
    public int have;
    
    [JsonProperty("prevHat")]
    public int prevHat;
}
