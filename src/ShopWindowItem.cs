/*
 * Controls one shop button. Initialize stores its SKU type, sets the normal or chosen sprite,
 * shows the coin icon that matches its slot index and clears its text to placeholders. SetupInfo
 * later fills in coins, benefit and price. Clicks are forwarded with the stored SKU to one
 * callback set by SetOnButtonClick. The benefit label, old-price label and chosen marker are
 * optional and are null-checked before use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopWindowItem : MonoBehaviour {
	#region Constants
	private const string SPRITE_BTN_NORMAL 	= "button_green";
	private const string SPRITE_BTN_CHOSE	= "button_violet";
	#endregion
	
	#region Types and enums
	#endregion
	
	#region Variables
	[SerializeField]
	private InnapMng.InnapSKUType _type;
	[SerializeField]
	private UILabel _textPriceOld;
	[SerializeField]
	private UILabel _textPrice;
	[SerializeField]
	private UILabel _textCoins;
	[SerializeField]
	private UILabel _textBenefit;
	
        [SerializeField]
        private List<GameObject> _coinsIcons;


        [SerializeField]
        private GameObject _userChoseItem;
	Action <InnapMng.InnapSKUType> _onClick;
	#endregion
	
	#region Properties
	#endregion
	
	#region Unity lifecycle
	#endregion
	
	#region Public methods
	/// <summary>
	/// index selects the coin icon. For example, index 2 activates only _coinsIcons[2], and an
	/// index at or beyond the list count leaves every icon hidden.
	/// </summary>
	public void Initialize ( InnapMng.InnapSKUType t, int index, bool _userChose = false ) {
            _type = t;
            if ( _userChoseItem != null ) {
                    _userChoseItem.SetActive(_userChose);
            }
            GetComponent<UISprite>().spriteName = _userChose ? SPRITE_BTN_CHOSE : SPRITE_BTN_NORMAL;
            for ( int i = 0; i < _coinsIcons.Count; i++ ) {
                NGUITools.SetActive(_coinsIcons[ i ], ( i == index ));
            }
            Reset();
	}

	public InnapMng.InnapSKUType GetSKUType () { 
		return _type; 
	}
	public void SetOnButtonClick ( Action <InnapMng.InnapSKUType> c_ ) {
		_onClick = c_;
		// A new delegate is added on each call, while RemoveOnButtonClick clears every delegate on
		// the button, so the two calls must be paired.
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnButtonClick));
	}
	public void RemoveOnButtonClick ( ) {
		_onClick = null;
		GetComponent<UIButton>().onClick.Clear ();
	}
	
	/// <summary>
	/// A click after RemoveOnButtonClick finds _onClick null and does nothing.
	/// </summary>
	private void OnButtonClick () {
		if ( _onClick != null ) {
			_onClick(_type);
		}
	}
	/// <summary>
	/// Resetting also hides the old price, which stays hidden until SetupOldPrice is called again.
	/// </summary>
	public void Reset () {
		_textPrice.text = "...";
		_textCoins.text = "...";
		if ( _textBenefit != null ) {
			_textBenefit.text 					= "...";
			_textBenefit.gameObject.SetActive 	(false);
		}
		if ( _textPriceOld != null ) {
			_textPriceOld.gameObject.SetActive 	(false);
		}
	}
	public void SetupInfo ( int coins, string benefit, string price ) {
		// Numbers are written as plain decimals, so 7500 becomes "7500".
		_textCoins.text 						= string.Format("{0}", coins);
		if ( _textBenefit != null ) {
			_textBenefit.text 					= string.Format("{0}", benefit);
			// The benefit label is shown only for a non-empty benefit string.
			_textBenefit.gameObject.SetActive	(benefit.Length > 0);
		}
		_textPrice.text 						= string.Format("{0}", price);
	}
	/// <summary>
	/// Puts the given title into the price label instead of a price.
	/// </summary>
	public void SetupManualy ( string title, int count )
	{
		_textPrice.text = title;
		_textCoins.text = string.Format ("{0}", count);
	}
	public void SetupOldPrice ( string price ) {
		if ( _textPriceOld != null ) {
			_textPriceOld.gameObject.SetActive 	(true);
			_textPriceOld.text 					= price;
		}
	}
	#endregion
	
	#region Private methods
	#endregion
}
