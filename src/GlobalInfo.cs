/*
 * Holds the player's name and level. Awake and ResetDatas clear only the name and leave
 * PlayerLevel unchanged.
 */
using UnityEngine;
public class GlobalInfo : Singleton<GlobalInfo>
{
    public string PlayerName = string.Empty;
    public int PlayerLevel;
    void Awake()
    {
        ResetDatas();
    }

    public void ResetDatas()
    {
        PlayerName = string.Empty;
    }
}
