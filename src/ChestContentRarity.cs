/// <summary>
/// Tier of a chest prize ("tier" in the chest JSON, by name or number).
/// </summary>
public enum ChestContentRarity
{
	common,
	rare,
	epic,
}
