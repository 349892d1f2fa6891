/// <summary>
/// Byte codes of the fields of a network record (keys of its parameter table).
/// </summary>
public enum Settings : byte
{
	HeroId,
	BonusType,
	ItemOwner,
	BonusZabuhaInfo,
	PositionX,
	PositionY,
}
