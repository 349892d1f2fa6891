using System.Collections.Generic;

/// <summary>
/// One tie of the server config (also the "tie" of the /ties/upgrade answer). Prices map a resource
/// id (coins, diamonds or a wallet id) to an amount; boosters map a booster id to the count given.
/// upgradeTo is the id of the next tie of the chain, 0 at its end; branch names the chain.
/// </summary>
[System.Serializable]
public class TieDefinition
{
	public string title;
	public string lead;
	public string imageURL;
	public int branch;
	public int upgradeTo;
	public Dictionary<string, int> price;
	public Dictionary<string, int> upgradePrice;
	public Dictionary<string, int> boosters = new Dictionary<string, int>();
}
