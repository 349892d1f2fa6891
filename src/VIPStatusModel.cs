/*
 * Tracks whether the player has VIP. The constructor starts from the status cached in
 * PlayerProfile, and UpdateModel later recomputes it from an expiry sent by the server. Both paths
 * go through SetVipActive or SetVipInactive, which pair the vip value with a PlayerProfile write.
 * GetIsVipActive also accepts a one-day flag or a very long remaining length.
 */
using System;
using UnityEngine;

public class VIPStatusModel
{
    public VIPStatusModel()
    {
        vip = VIP.Unknown;
        vipLenght = 0;
        vipUntil = DateTime.Now;
        vipServerChecked = false;
        if(PlayerProfile.GetLastVIPStatus())
        {
            SetVipActive();
        }
        else
        {
            SetVipInactive();
        }
    }

    public VIP vip { get; private set; }
    public int vipLenght { get; private set; }
    public DateTime vipUntil { get; private set; }
    public bool vipServerChecked { get; private set; }

    public bool GetIsVipActive()
    {
        return vip == VIP.Yes || PlayerProfile.IsActiveVipFor1Day || GetIsVipForefer();
    }

    public bool GetIsVipForefer()
    {
        return vipLenght > 518400000;
    }

    public void UpdateModel(double vip_till)
    {
        vipServerChecked = true;
        
        // The remaining length is the expiry minus server time, clamped at zero and used as
        // seconds. An expiry of 1000 and a server time of 400 give 600, set vipUntil to now plus
        // 600 seconds, and make VIP active.
        vipLenght = (int)(vip_till - Singleton<ServerAPIMng>.Instance.ServerTime);
        if(vipLenght<0)
        {
            vipLenght = 0;
        }
        vipUntil = DateTime.Now.AddSeconds(vipLenght);
                
        // A near-zero expiry counts as inactive whatever the subtraction gives.
        if (vipLenght > 0 && Math.Abs(vip_till)>0.1f)
        {
            SetVipActive();
        }
        else
        {
            SetVipInactive();
        }
    }
    
    private void SetVipActive()
    {
        vip = VIP.Yes;
        PlayerProfile.SetLastVIPStatus(true);
    }

    private void SetVipInactive()
    {
        vip = VIP.No;
        PlayerProfile.SetLastVIPStatus(false);
    }
}
