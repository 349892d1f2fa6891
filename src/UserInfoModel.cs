/*
 * Holds the user's display name, loading it from PlayerProfile in Setup and writing both the field
 * and PlayerProfile in SetUserName.
 */
using UnityEngine;

public class UserInfoModel
{
	public string userName;

    public void Setup()
	{
		userName = PlayerProfile.GetLastPlayerName();
	}

	public void SetUserName(string newName)
	{
		userName = newName;
		PlayerProfile.SetLastPlayerName(newName);
	}
}
