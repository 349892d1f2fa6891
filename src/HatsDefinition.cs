using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The hats of the server config: {"hatId": {title, desc, image, soldOut}, ...}.
/// </summary>
public class HatsDefinition
{
	public Dictionary<string, HatDefinition> hats = new Dictionary<string, HatDefinition>();

	public void SetDefs(JSONObject json)
	{
		hats = JsonConvert.DeserializeObject<Dictionary<string, HatDefinition>>(json.Print(false));
		foreach (KeyValuePair<string, HatDefinition> pair in hats)
		{
			pair.Value.id = pair.Key;
		}
	}

	public int GetCountNoSoldOutHats()
	{
		int count = 0;
		foreach (HatDefinition hat in hats.Values)
		{
			if (!hat.soldOut)
			{
				count++;
			}
		}
		return count;
	}
}
