/// <summary>
/// Player level and experience with private setters that no member of this class assigns.
/// </summary>
public class PlayerExperienceModel
{
    public int playerLevel { get; private set; }
    public int playerExperience { get; private set; }
}
