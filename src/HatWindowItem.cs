/*
 * One pooled row of the hat list. Setup fills in the title, the description and the remote image
 * for a hat definition. UpdateState chooses which of the gear, locked and geared markers is shown.
 * OnToGear passes the hat id back to the owning tab.
 */
using UnityEngine;
using System.Collections.Generic;

public class HatWindowItem : MonoBehaviour {
	private HatInventoryWindowTab hatTab;
	
	public UITexture _hatImage;
	
	public UILabel _tTitle;
	public UILabel _tDesc1;
	
	public GameObject _cToGear;
	public GameObject _cGeared;
	public GameObject _cLocked;
	
	string _type;
	string _imageUrl;
	public List<GameObject> _infoObject = new List<GameObject>();
	
	public void Setup(HatDefinition c, HatInventoryWindowTab _hatTab) {
		hatTab = _hatTab;
		
		_type = c.id;
		// The texture is cleared so that the image of the hat this item showed before is not
		// visible while the new image loads.
		_hatImage.mainTexture = null;
		
		_imageUrl = c.image;
		SpriteRemoteManager.SetupRemoteSprite( c.image, OnHatTextureLoaded);
		
		_tTitle.text = c.title;
		_tDesc1.text = c.desc.Replace(",", "\n");
	}
	
	void OnHatTextureLoaded(Sprite hat, string url) {
		// A late image of the hat this pooled item showed before is dropped.
		if (url != _imageUrl) return;
		_hatImage.mainTexture = hat.texture;
		_hatImage.MakePixelPerfect();
	}
	
	public void UpdateState() {
		// Id "0" is the no-hat entry: it can be geared whenever it is not worn, it never shows the
		// locked marker, and it hides every info object.
		bool noHat = _type == "0";
		
		bool inStock = Singleton<PlayerModelManager>.Instance.hatsModel.GetIsAvalible (_type);
		bool inHat = Singleton<PlayerModelManager>.Instance.hatsModel.IsInHat() && Singleton<PlayerModelManager>.Instance.hatsModel.wearedHatId == _type;
		
		_cToGear.SetActive((inStock || noHat) && !inHat); 
		_cLocked.SetActive (!inStock && !inHat && !noHat);
		_cGeared.SetActive (inHat);
		
		foreach(GameObject g in _infoObject) {
			g.SetActive(!noHat);
		}
	}
	
	public void OnToGear() {
		hatTab.OnHatGeared(_type);
	}
	
	public void Remove() {
		gameObject.Recycle();
	}
}
