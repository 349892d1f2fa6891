/*
 * Reads avatars and avatar packs from two server config objects by printing them compactly and
 * deserializing them with Newtonsoft, then links each pack to its avatar definitions.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Avatars {"avatarId": AvatarDefinition} and avatar packs {"packId": AvatarPackDefinition} of the
/// server config.
/// </summary>
public class AvatarsDefinition
{
	public Dictionary<string, AvatarDefinition> avatars = new Dictionary<string, AvatarDefinition>();
	public Dictionary<string, AvatarPackDefinition> avatarsPacks = new Dictionary<string, AvatarPackDefinition>();

	public void SetDefs(JSONObject jsonAvatars, JSONObject jsonAvatarPacks)
	{
		avatars = JsonConvert.DeserializeObject<Dictionary<string, AvatarDefinition>>(jsonAvatars.Print(false));
		avatarsPacks = JsonConvert.DeserializeObject<Dictionary<string, AvatarPackDefinition>>(jsonAvatarPacks.Print(false));

		foreach (AvatarPackDefinition pack in avatarsPacks.Values)
		{
			foreach (string avatarId in pack.avatars)
			{
				// Every id a pack lists must be an avatar key, or this lookup throws; a repeated
				// id just overwrites its own entry.
				pack.avatarsInPack[avatarId] = avatars[avatarId];
			}
		}
	}
}
