/// <summary>
/// Bonus kinds; the numbers match the bonus config ids (BonusConfigMng: turbo 7, invisible 3,
/// diamond 31).
/// </summary>
public enum BonusType
{
	undef = 0,
	speed = 1,
	invisible = 3,
	BoostTurbo = 7,
	diamond = 31,
}
