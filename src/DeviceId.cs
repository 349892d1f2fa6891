using System;
using UnityEngine;

/// <summary>
/// The device id sent to the servers: created once and kept in PlayerPrefs. The old app's id is
/// kept there too until the login has used it.
/// </summary>
public static class DeviceId
{
	private const string KEY_DEVICEID = "KEY_DEVICEID";
	private const string KEY_OLDAPPDEVICEID = "KEY_OLDAPPDEVICEID";

	public static string GetId()
	{
		if (!PlayerPrefs.HasKey(KEY_DEVICEID))
		{
			PlayerPrefs.SetString(KEY_DEVICEID, Guid.NewGuid().ToString("N"));
			PlayerPrefs.Save();
		}
		return PlayerPrefs.GetString(KEY_DEVICEID);
	}

	public static string GetOldAppDeviceId()
	{
		return PlayerPrefs.GetString(KEY_OLDAPPDEVICEID, string.Empty);
	}

	public static void SetOldAppDeviceId(string id)
	{
		PlayerPrefs.SetString(KEY_OLDAPPDEVICEID, id);
		PlayerPrefs.Save();
	}

	public static void DeleteOldAppDeviceId()
	{
		PlayerPrefs.DeleteKey(KEY_OLDAPPDEVICEID);
		PlayerPrefs.Save();
	}
}
