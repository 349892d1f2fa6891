/*
 * Holds the user's chests keyed by id and calls OnChange after each change to them.
 * SetupUserChests replaces the whole set from a JSON list and records in newChests every id that
 * was absent from the previous set. newChests keeps growing across calls until ClearNewChests
 * empties it. UpdateUserChest and the lookups assume SetupUserChests has already filled chests.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System;

[Serializable]
public class ChestsModel : ChangableModel
{
    public OrderedDictionary<string, ChestModel> chests;
    public OrderedDictionary<string, ChestModel> newChests =  new OrderedDictionary<string, ChestModel>();
    
    public void SetupUserChests(string json)
    {
        Debug.Log("Chests "+json);
        List<ChestModel> c = JsonConvert.DeserializeObject<List<ChestModel>>(json);
   
        for (int i = 0; i < c.Count; i++)
        {
            // On the first call chests is null, so every chest counts as new. Later, a previous
            // set {a,b} and an incoming list [b,c] add only c.
            if(chests == null || !chests.ContainsKey(c[i].id))
                newChests.Add(c[i].id, c[i]);
        }
   
        chests = new OrderedDictionary<string, ChestModel>();
        foreach (var chest in c)
        {
            
            chests.Add(chest.id,chest);
        }
        OnChange();
    }


    public void ClearNewChests()
    {
        if(newChests!=null)
            newChests.Clear();
    }
    
    public void UpdateChestStateManual(string id_, ChestState state_)
    {
        var model = GetChestModelById(id_);
        
        if (model != null)
        {
            model.state = state_;
            OnChange();
        }
    }
    
    public void UpdateUserChest(string json)
    {
        var model = JsonConvert.DeserializeObject<ChestModel>(json);
        if (model == null)
            return;

        // Removing before adding replaces an existing entry with the same id, or simply adds an id
        // not seen before.
        chests.Remove(model.id);
        
        chests.Add(model.id,model);
      
        OnChange();
    }

    public ChestModel GetChestModelByIndex(int index_)
    {
        // An index at or past Count yields null instead of reaching ElementAt.
        if (index_ >= chests.Count)
            return null;

        ChestModel model = chests.Values.ElementAt(index_);
    
        return model;
    }

    public ChestModel GetChestModelById(string id_)
    {
        ChestModel res = null;
        if(chests.TryGetValue(id_, out res))
            return res;
        return null;
    }

}
