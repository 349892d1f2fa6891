/*
 * Tracks the avatar skin packs the user owns and the selected avatar id. Ownership checks treat
 * "open" as always owned and "vip" as owned while the VIP status model reports VIP active. Any
 * other id must be in skinPacks. Setting the avatar also stores it through PlayerProfile.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SkinPacksModel
{
    public ExtendedInteger curAvatarId;
    public List<string> skinPacks;
    
    public SkinPacksModel()
    {
        curAvatarId = new ExtendedInteger();
        skinPacks = new List<string>();
    }

    public void SetupUserSkinPacks(string json)
    {
        // Replaces the whole list; a null payload leaves it empty.
        skinPacks = JsonUtils.GetObjectFromJson<List<string>>(json) ?? new List<string>();
    }

    public void UserBuyAvatarPack(string packDefId)
    {
        // Keeps skinPacks free of duplicates.
        if(skinPacks.Contains(packDefId))
            return;
        
        skinPacks.Add(packDefId);
    }

    public void SetAvatarId(int newAvatarId)
    {
        curAvatarId.Value = newAvatarId;
        PlayerProfile.SetLastPlayerSkin((int)curAvatarId);
    }
    
    public bool IsUserHasAvatarPack(string packId)
    {
        // These two ids are answered before the list is read, so they never need to be in
        // skinPacks.
        if (packId == "open")
            return true;

        if (packId == "vip")
        {
            return Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipActive();
        }
        
        return skinPacks.Contains(packId);
    }
}
