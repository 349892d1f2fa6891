// Stand-in for Photon PUN classic (the game's modified copy: PhotonPlayer.ExpLevel/ServerGuid, Region.Host): there is no Photon server, so nothing connects.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ExitGames.Client.Photon
{
	// Photon's Hashtable: reading a missing key gives null.
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object v; return TryGetValue(key, out v) ? v : null; }
			set { base[key] = value; }
		}
	}
}

public class PhotonPlayer
{
	public string name = string.Empty;
	public int ExpLevel { get; set; }
	public int ServerGuid { get; set; }
	public ExitGames.Client.Photon.Hashtable customProperties { get; } = new ExitGames.Client.Photon.Hashtable();

	public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet)
	{
		foreach (var p in propertiesToSet) customProperties[p.Key] = p.Value;
	}
}

public static class PhotonNetwork
{
	public static PhotonPlayer player { get; } = new PhotonPlayer();
	public static HashSet<GameObject> SendMonoMessageTargets { get; } = new HashSet<GameObject>();
}

public class Region
{
	public string Host { get; set; }
	public string HostAndPort { get; set; }
	// 0 = no answer
	public int Ping { get; set; }
}

// Pings no server (no address of the code is called): every region stays without an answer (Ping 0).
public class PhotonPingManager
{
	int running;

	public bool Done { get { return running == 0; } }

	public IEnumerator PingSocket(Region region)
	{
		running++;
		region.Ping = 0;
		yield return null;
		running--;
	}
}

public class PhotonStream
{
	readonly Queue<object> data = new Queue<object>();

	public bool isWriting { get; }

	public void SendNext(object obj) { data.Enqueue(obj); }
	public object ReceiveNext() { return data.Dequeue(); }
}

public struct PhotonMessageInfo { }
