/// <summary>
/// Named byte codes for two special region ids.
/// </summary>
public class RegionInfoCode
{
    public const byte OldRegions = 200;
    public const byte RatingTop5 = 199;
}
