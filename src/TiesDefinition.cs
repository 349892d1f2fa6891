using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The ties of the server config: {"tieId": TieDefinition, ...}, in config order.
/// </summary>
public class TiesDefinition
{
	public Dictionary<string, TieDefinition> ties = new Dictionary<string, TieDefinition>();

	public void SetDefs(JSONObject json)
	{
		ties = JsonConvert.DeserializeObject<Dictionary<string, TieDefinition>>(json.Print(false));
	}

	/// <summary>
	/// The start of the branch's chain: the tie of that branch no other tie upgrades to. Null when
	/// the branch has none.
	/// </summary>
	public string GetFirstTieIdForBranch(int branch)
	{
		foreach (KeyValuePair<string, TieDefinition> pair in ties)
		{
			if (pair.Value.branch != branch)
			{
				continue;
			}
			bool isUpgrade = false;
			foreach (TieDefinition other in ties.Values)
			{
				if (other.upgradeTo.ToString() == pair.Key)
				{
					isUpgrade = true;
					break;
				}
			}
			if (!isUpgrade)
			{
				return pair.Key;
			}
		}
		return null;
	}
}
