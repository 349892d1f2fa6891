/*
 * Maps one chest content entry from the JSON keys "t", "tier", "resources" and "boost".
 */
using Newtonsoft.Json;

[System.Serializable]
public class ChestContentModel
{
	public ChestContentAmount amount;
	[JsonProperty ("t")]
	public string amountName;
	[JsonProperty ("tier")]
	public ChestContentRarity rarity;
	[JsonProperty ("resources")]
	public string resourceId;
	[JsonProperty ("boost")]
	public string boosterId;
}
