using System.Collections.Generic;

/// <summary>
/// One avatar of the server config: the level it needs and its image URL per platform.
/// </summary>
[System.Serializable]
public class AvatarDefinition
{
	public int needLevel;
	public Dictionary<string, string> images = new Dictionary<string, string>();

	/// <summary>
	/// The image for this device's platform ("android" or "ios"); null if the config has none.
	/// </summary>
	public string GetAvatarUrlByDevice()
	{
		string url;
		images.TryGetValue(NativeManager.GetPlatformStringIdentity(), out url);
		return url;
	}
}
