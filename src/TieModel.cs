/*
 * Holds the owned tie ids and the worn tie. The constructor sets nothing, so ties and wearedTieId
 * are null until SetupUserTies and UserWearedTie run. IsInTie treats null, empty and "0" alike as
 * no tie.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

[System.Serializable]
public class TieModel
{ 
    public TieModel()
    {
    }

    public const string NoTieId = "0";
    
    public string wearedTieId { get; protected set; }
    public List<string> ties { get; protected set; }

    public void SetupUserTies(string json)
    {
        ties = JsonConvert.DeserializeObject<List<string>>(json);
    }

    public void UserWearedTie(string id)
    {
        // The "0" id is stored as an empty string, which IsInTie also reads as no tie.
        if (id == NoTieId)
        {
            wearedTieId = string.Empty;
            return;
        }
        
        wearedTieId = id;
    }

    public bool IsInTie()
    {
        return !string.IsNullOrEmpty(wearedTieId) && wearedTieId != NoTieId;
         
    }
}
