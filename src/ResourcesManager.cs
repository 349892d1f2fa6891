/*
 * Resolves the texture for a resource or booster and hands it to a callback. Coins and diamonds
 * use textures set on the component and call back at once. Any other resource name, and every
 * booster, fetches an image by url through SpriteRemoteManager, so the callback may run later.
 */
using UnityEngine;
using System;

public class ResourcesManager : Singleton<ResourcesManager>
{
    public const string TXT_COINS = "coins";
    public const string TXT_DIAMONDS = "diamonds";
    public Texture   noHatTexture;
    public Texture   noTieTexture;

    public Texture   textureResourceCoin;
    public Texture   textureResourceDiamonds;
    
    public void GetResourseTexture(string resource, Action<Texture> callback_ )
    {
        if (resource == TXT_COINS)
        {
            callback_(textureResourceCoin);
            return;
        }
        if (resource == TXT_DIAMONDS)
        {
            callback_(textureResourceDiamonds);
            return;
        }

        // The wallet definition supplies the image url for resource names other than the two
        // built-in ones.
        string url = DefinitionsManager.Instance.walletsDefinition.GetWalletImageUrl(resource);
        SpriteRemoteManager.SetupRemoteSprite(url, (s,v) => { if(callback_!=null)callback_(s.texture); });
    }
    public void GetBoosterTexture(long boost, Action<Texture> callback_)
    {
        SpriteRemoteManager.SetupRemoteSprite(BonusConfigMng.GetBonusConfig(boost).imageUrl, (s, v) => 
        {
            if (callback_ != null) callback_(s.texture); 
        });
    }
}
