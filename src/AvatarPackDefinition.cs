using System.Collections.Generic;

/// <summary>
/// One avatar pack of the server config. The config lists the pack's avatar ids in "avatars";
/// avatarsInPack maps them to their definitions.
/// </summary>
[System.Serializable]
public class AvatarPackDefinition
{
	public string name;
	public bool isOpen;
	public bool isHidden;
	public bool isVip;
	public Dictionary<string, int> price = new Dictionary<string, int>();
	public List<string> avatars = new List<string>();

	[Newtonsoft.Json.JsonIgnore]
	public Dictionary<string, AvatarDefinition> avatarsInPack = new Dictionary<string, AvatarDefinition>();
}
