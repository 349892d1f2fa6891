/*
 * Shows one free booster a tie grants. The icon is looked up by booster id and loaded remotely,
 * and the label shows the count with a plus sign.
 */
using UnityEngine;

public class TieBoosterItem : MonoBehaviour {

    [SerializeField]
    private UITexture texture;
    [SerializeField]
    private UILabel countText;

    public void Setup(string boosterId, int count) {
        // boosterId must be integer text; int.Parse throws otherwise.
        BonusConfigMng.BonusConfigType bonChonfigType = BonusConfigMng.GetBonusConfig(int.Parse(boosterId));
        SpriteRemoteManager.SetupRemoteSprite(bonChonfigType.imageUrl, this.OnTextureLoaded);
        this.countText.text = "+" + count.ToString();
    }

    public void OnTextureLoaded(Sprite sp, string url)
    {
		this.texture.mainTexture = sp.texture;
        this.texture.MakePixelPerfect();
	}
}
