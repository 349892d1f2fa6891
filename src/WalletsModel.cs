/*
 * Holds currency balances parsed from a JSON object that maps names to integers.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

[Serializable]
public class WalletsModel {
        
    public Dictionary<string,int> wallets;

    public void Setup(string json)
    {
        wallets = JsonConvert.DeserializeObject<Dictionary<string, int>>(json);
    }

    /// <summary>
    /// Every requirement needs its key in wallets and a balance at least that amount; empty
    /// requirements give true. Example: {gold:5} against {gold:3} gives false. Setup must run
    /// first.
    /// </summary>
    public bool IsEnouthResources(Dictionary<string,int> requirements)
    {
        foreach (var requiredItem in requirements)
        {
            if (!wallets.ContainsKey(requiredItem.Key))
                return false;
            if (wallets[requiredItem.Key] < requiredItem.Value)
                return false;
        }

        return true;
    }
}
