/// <summary>
/// Kinds of world object, numbered from zero in the order listed.
/// </summary>
public enum ModelType
{
	Food,
	Wall,
	Microbe,
	Spike,
	Burp,
	Bonus,
	Bullet,
}
