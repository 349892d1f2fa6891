/// <summary>
/// Amount class of a chest prize ("amount" in the chest JSON). Never read by the game; the value
/// arrives as a number and is kept as is.
/// </summary>
public enum ChestContentAmount
{
}
