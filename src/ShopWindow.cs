/*
 * Builds a fixed grid of six coin-pack shop items once in Awake and, each time the window is
 * shown, binds their click handlers and the purchase result callbacks, then removes both bindings
 * on hide. Prices start as placeholders and are filled from the app config, either right away when
 * purchase info is already loaded or after a server sync finishes. A click shows a loading popup
 * and starts a purchase. Success hides the popup, shows a notification and closes the shop;
 * failure only hides the popup and notifies. ShowShopOrDiscount opens either this window or a
 * discount window.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopWindow : BaseWindow {
	#region Constants
	
	#endregion
	
	#region Types and enums
	public enum RouletteTicketsItemType
	{
		ticket5,
		ticket25,
		ticket130
	}
	#endregion
	
	#region Variables
	[SerializeField]
	private GameObject _itemPrefab;
	[SerializeField]
	private UIGrid _itemGrid;
	[SerializeField]
	private UIButton _closeButton;

	private List<ShopWindowItem> _innaps = new List<ShopWindowItem>();
	#endregion
	
	#region Properties
	#endregion
	
	#region Unity lifecycle
	public override void Awake () {
		// Six slots, one for each case in ConfigureSkuBtn; the loop index also picks which coin
		// icon each item shows.
		for ( int i = 0; i < 6; i++ ) {
			GameObject item = ObjectPoolExtensions.Spawn(_itemPrefab, _itemGrid.transform);
			item.transform.localScale = new Vector3(1f, 1f, 1f);
			ShopWindowItem itemComponent = item.GetComponent<ShopWindowItem>();
			ConfigureSkuBtn( itemComponent, i );
			_innaps.Add(itemComponent);
		}
		// The grid is enabled only after every item has been spawned, so it lays out all six
		// children at once.
		_itemGrid.enabled = true;
		
		base.Awake();
	}
	
	// Use this for initialization
	void Start () {
		SubscribeToEvent(_closeButton, _closeButton.onClick, OnButtonClose);
	}
	#endregion
	
	#region Public methods
	#endregion

	#region Private methods
	private void ConfigureSkuBtn ( ShopWindowItem btn, int index )
	{
		switch ( index ) {
			case 0:
				btn.Initialize( InnapMng.InnapSKUType.coin_pack_99999, index );
				break;

			case 1:
				btn.Initialize( InnapMng.InnapSKUType.coin_pack_20000, index );
				break;

			case 2:
				// Passing true marks the 7500 pack as the highlighted choice, with the violet
				// sprite and the chosen marker active.
				btn.Initialize( InnapMng.InnapSKUType.coin_pack_7500, index, true );
				break;

			case 3:
				btn.Initialize( InnapMng.InnapSKUType.coin_pack_2500, index );
				break;

			case 4:
				btn.Initialize( InnapMng.InnapSKUType.coin_pack_1100, index );
				break;

			case 5:
				btn.Initialize( InnapMng.InnapSKUType.coin_pack_200, index );
				break;

			default:
				Debug.LogError("ConfigureSkuBtn: Wrong Index");
				break;
		}
	}

	protected override void OnShow ( BaseWindowOpenArgs args ) {
		// SetOnButtonClick adds a delegate on each show, and OnHide clears them, so each show/hide
		// pair keeps one handler per button.
		for ( int i = 0; i < _innaps.Count; i++ ) {
			_innaps[ i ].SetOnButtonClick( OnButtonInnap );
		}
		
		InnapMng.AddOnSucceded( OnPurchaseSucceded );
		InnapMng.AddOnFailed( OnPurchaseFailed );
		
		// Labels go back to "..." first so stale prices are not shown while a server sync is
		// pending.
		ResetInnapInfo();
		// When purchase info has not been fetched yet, filling waits for the sync callback
		// OnServerRequest.
		if ( !InnapMng.InnapInfoGetted ) {
			ServerAPIMng.Instance.syncServerRequest.SyncServer(OnServerRequest);	
		} else {
			FillInnapInfo();
		}
	}
	protected override void OnHide () {
		for ( int i = 0; i < _innaps.Count; i++ ) {
			_innaps[ i ].RemoveOnButtonClick();
		}
		
		InnapMng.RemoveOnSucceded( OnPurchaseSucceded );
		InnapMng.RemoveOnFailed( OnPurchaseFailed );
	}
	
    private void OnButtonClose() {
        UIManager.Instance.HideWindow<ShopWindow>(false);
    }
	private void OnServerRequest ( ServerRequestArgs c_ ) {
		FillInnapInfo();
	}
	private void OnButtonInnap ( InnapMng.InnapSKUType t_ ) {
		UIManager.Instance.ShowPopup<LoadingWindow>();
		InnapMng.ProcessBuy(t_);
	}
	
	public void ResetInnapInfo () {
		foreach ( ShopWindowItem _innap in _innaps ) {
			_innap.Reset();
		}
	}
	public void FillInnapInfo () {
		// Each config entry is matched to the first item with the same SKU. Items with no matching
		// entry keep their "..." placeholders.
		foreach ( InnapMng.InnapInfo _innapInfo in AppConfigManager.Instance.Innaps ) {
			foreach ( ShopWindowItem _innap in _innaps ) {
				if ( _innap.GetSKUType() == _innapInfo._type ) {
					_innap.SetupInfo( _innapInfo._coins, _innapInfo._benefit, _innapInfo._price);
					break;
				}
			}
		}
	}
	public void OnPurchaseSucceded ( string sku_ ) {
		UIManager.Instance.HidePopup<LoadingWindow>();
		UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapSucceded);
		// Hiding the shop runs OnHide, which also removes these purchase callbacks.
		UIManager.Instance.HideWindow<ShopWindow>(false);
	}
	public void OnPurchaseFailed ( string sku_ ) {
		UIManager.Instance.HidePopup<LoadingWindow>();
		UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapFailed);
	}
	public static void ShowShopOrDiscount ( ) {
		if ( AppConfigManager.Instance.CanShowDiscountBeforeShop() ) {
			// The discount window receives an integer argument of 1 instead of the shop opening.
			UIManager.Instance.ShowWindow<DiscountWindow>(new BaseWindowOpenArgsInteger(1));
		} else {
			UIManager.Instance.ShowWindow<ShopWindow>();
		}
	}
	#endregion
}
