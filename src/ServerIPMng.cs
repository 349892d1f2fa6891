/*
 * Picks the server address with the lowest ping and hands it to waiting callers. GetServerIp
 * answers at once from the cached result; otherwise it queues the callback and starts a lookup,
 * which first runs a login request when no address list is held, then picks a list source and
 * starts a single ping run. When pinging ends, the fastest host is cached and the queued callbacks
 * fire once. List, cache and callbacks are static and shared.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using UnityEngine;

public class ServerIPMng : Singleton<ServerIPMng>
{
    private Coroutine _chooseBestIPsCoroutine;
    private static string _ipPingResult = string.Empty;

    /// <summary>
    /// Last-resort addresses, used only when neither the current list nor the profile holds any.
    /// </summary>
    private static List<string> DefaultsIpAdresses = new List<string>()
    {
    "203.0.113.1",
    "203.0.113.2",
    "203.0.113.3",
    };

    /// <summary>
    /// Empty means addresses must be fetched, which also makes GetServerIp ignore the cached
    /// ServerIP.
    /// </summary>
    public static List<string> ServersIPS = new List<string>();

    private void Awake()
    {
        ProccesPingServers();
    }

    public static bool NeedUpdateIpAdresses()
    {
        return ServersIPS.Count == 0;
    }

    public static void SettupIpAddresses(List<string> ar_)
    {
        ServersIPS.Clear();
        // The caller's list object itself becomes the held list; an empty one is kept but not
        // saved to the profile.
        ServersIPS = ar_;
        if (ServersIPS.Count > 0)
        {
            PlayerProfile.SetServerIPS(ServersIPS);
        }
    }
    private static System.Action<string, bool> _finishCallback = null;
    public static bool ServerIPFetched = false;
    public static string ServerIP = string.Empty;
    /// <summary>
    /// On error ServerIP and the fetched flag keep their old values, yet callers still get the
    /// given address and error flag.
    /// </summary>
    private static void SettupServerIp(string adr, bool error = false)
    {
        if (!error)
        {
            ServerIPFetched = true;
            ServerIP = adr;
        }

        if (_finishCallback != null)
        {
            // Cleared before firing so each caller is answered once, and one that asks again from
            // its callback waits for the next run.
            System.Action<string, bool> finish = _finishCallback;
            _finishCallback = null;
            finish(adr, error);
        }
    }

    public static void GetServerIp(System.Action<string, bool> call)
    {
        if (ServerIPFetched && !NeedUpdateIpAdresses())
        {
            call(ServerIP, false);
            return;
        }

        // Requests arriving during one run are chained into one delegate and all get the same
        // answer.
        if (_finishCallback == null)
        {
            _finishCallback = call;
        }
        else
        {
            _finishCallback += call;
        }

        ProccesPingServers();
    }

    private static void ProccesPingServers()
    {
        if (NeedUpdateIpAdresses())
        {
            // The request's result is unused; once it answers, the list source is chosen, falling
            // back to profile or defaults if ServersIPS stays empty.
            ServerAPIMng.Instance.loginRequest.RequestLoginInfo((v) =>
            {
                AddIPsToHandler();
            });
        }
        else
        {
            AddIPsToHandler();
        }
    }

    private static void AddIPsToHandler()
    {
        List<string> ips = null;
        if (ServersIPS.Count > 0)
        {
            ips = ServersIPS;
        }
        else if (PlayerProfile.GetServerIPs().Count > 0)
        {
            ips = PlayerProfile.GetServerIPs();
        }
        else
        {
            ips = DefaultsIpAdresses;
        }
        Singleton<ServerIPMng>.Instance.StartChooseBestIps(ips);
    }

    private void StartChooseBestIps(List<string> ips)
    {
        // Only one ping run at a time; requests during a run wait for its answer.
        if (_chooseBestIPsCoroutine == null)
        {
            try
            {
                _chooseBestIPsCoroutine = StartCoroutine(ChooseBestIPs(ips));
            }
            catch (System.Exception)
            {
            }
        }
    }

    private static void ResetPingStat()
    {
        _ipPingResult = string.Empty;
    }

    private static void AddPingStat(string ip, int time)
    {
        _ipPingResult = string.Format("{0}|({1}:{2}ms)", _ipPingResult, ip, time);
    }

    private static void SendPingStat()
    {
        Core.Debug.ServerLog("ping", _ipPingResult);
    }

    private IEnumerator ChooseBestIPs(List<string> ipAddresses)
    {
        PhotonPingManager pingManager = new PhotonPingManager();
        List<Region> regions = new List<Region>();
        foreach (var ip in ipAddresses)
        {
            Region r = new Region()
            {
                HostAndPort = ip + ":5055",
                Host = ip,
            };
            regions.Add(r);
        }
        foreach (Region region in regions)
        {
            StartCoroutine(pingManager.PingSocket(region));
        }

        while (!pingManager.Done)
        {
            yield return new WaitForSeconds(0.1f);
        }

        ResetPingStat();

        Region bestRegion = null;
        int bestRtt = int.MaxValue;
        foreach (Region region in regions)
        {
            // Zero pings are skipped, and a stat entry is written only on a new best: pings 80, 0,
            // 40, 60 record 80 and 40, best 40.
            if (region.Ping != 0 && region.Ping < bestRtt)
            {
                AddPingStat(region.Host, region.Ping);
                bestRtt = region.Ping;
                bestRegion = region;
            }
        }

        SendPingStat();
        // Cleared first so a request made from an answer can start a new run.
        _chooseBestIPsCoroutine = null;
        // With no usable ping, callers get an empty string and error true.
        SettupServerIp(bestRegion != null ? bestRegion.Host : string.Empty, bestRegion == null);
    }
}
