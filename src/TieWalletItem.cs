/*
 * Shows one currency or resource cost of a tie. Setup records the wallet id and required amount
 * and starts loading its image. UpdateInfo then compares the player's holdings with that
 * requirement, so Setup must come first.
 */
using UnityEngine;

public class TieWalletItem : MonoBehaviour {

    [SerializeField]
    private UITexture texrure;
    [SerializeField]
    private GameObject loaderGO;
    [SerializeField]
    private UILabel countText;
    [SerializeField]
    private GameObject walletEnouthGO;

    string walletId;
    int countRequared;
    
    public void Setup(string _walletId, int _countRequared)
    {
        this.walletId = _walletId;
        this.countRequared = _countRequared;

        WalletDefinition walletDef = Singleton<DefinitionsManager>.Instance.walletsDefinition.wallets[walletId];

        SpriteRemoteManager.SetupRemoteSprite(walletDef.image, this.OnTextureLoaded);
    }

    private void OnTextureLoaded(Sprite sp, string url)
    {
		this.texrure.mainTexture = sp.texture;
        this.texrure.MakePixelPerfect();
        // The loader placeholder is hidden only once the image has arrived.
        NGUITools.SetActive(loaderGO, false);
    }

    public void UpdateInfo()
    {
        // A wallet the player has no entry for counts as 0.
        int heroCount = Singleton<PlayerModelManager>.Instance.walletsModel.wallets.ContainsKey(walletId) ? Singleton<PlayerModelManager>.Instance.walletsModel.wallets[walletId] : 0;

        // Shows the amount held and the amount required. For example, 3 of 5 shows "3/5", and the
        // enough marker stays hidden because 3 < 5.
        this.countText.text = heroCount.ToString() + "/" + this.countRequared;

        NGUITools.SetActive(walletEnouthGO, heroCount >= this.countRequared);
    }
}
