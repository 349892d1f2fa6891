/*
 * Tracks which hats the user owns, as a dictionary whose keys are hat ids, and which one is worn,
 * with "0" meaning none. SetupUserHats replaces ownership wholesale from JSON. The availability
 * checks read only the keys, and two of them also consult the hat definitions.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

[System.Serializable]
public class HatModel
{ 
    public HatModel()
    {
        wearedHatId = NoHatId;
        hats = new Dictionary<string, int>();
    }

    public const string NoHatId = "0";
    
    public string wearedHatId { get; protected set; }
    public Dictionary<string,int> hats { get; protected set; }

	public void SetupUserHats(string json)
	{
		hats = JsonConvert.DeserializeObject<Dictionary<string, int>>(json);
	}

	public bool isHatAvailable(string id)
	{
		return hats.ContainsKey(id);
	}
	
	public void UserWearedHat(string id)
	{
		wearedHatId = id;
	}
	
	
	public bool IsAllHatsOpened()
	{
		// Compares counts only, so it holds whenever the number of owned entries equals the number
		// of hats not sold out.
		return hats.Count == DefinitionsManager.Instance.hatsDefinitions.GetCountNoSoldOutHats();
	}

	public bool GetIsAvalible(string id)
	{
		// Requires the id both to exist in the definitions and to be owned, unlike isHatAvailable,
		// which checks ownership alone.
		return DefinitionsManager.Instance.hatsDefinitions.hats.ContainsKey(id) && hats.ContainsKey(id);
	}

    public bool IsInHat()
    {
        return wearedHatId != NoHatId;
         
    }
}
