/*
 * Offers two promo coin packs. Awake spawns one shop item per pack and binds it to its SKU. Each
 * show resets the items and fills in their prices from the in-app config, syncing with the server
 * first when that info has not been fetched yet. Buy buttons start a store purchase behind a
 * loading popup; the purchase callbacks hide it and show a notification, and on success they close
 * the window. Showing the window also records the discount shown time for both round and shop.
 */
using System.Collections.Generic;
using UnityEngine;

public class DiscountWindow : BaseWindow
{
	[SerializeField] private GameObject _itemPrefab;
	[SerializeField] private UIGrid _itemGrid;
	[SerializeField] private UIButton _closeButton;
	private List<ShopWindowItem> _innaps = new List<ShopWindowItem>();
	private bool _flagShowShopWindowOnClose;

	public override void Awake()
	{
		for (int i = 0; i < 2; i++)
		{
			GameObject itemGo = _itemPrefab.Spawn(_itemGrid.transform);
			itemGo.transform.localScale = new Vector3(1f, 1f, 1f);
			ShopWindowItem item = itemGo.GetComponent<ShopWindowItem>();
			// Indices past 1 only log an error, so the loop count and the cases here have to
			// change together.
			ConfigureSkuBtn(item, i);
			_innaps.Add(item);
		}
		_itemGrid.enabled = true;
		base.Awake();
	}

	private void ConfigureSkuBtn(ShopWindowItem btn, int index)
	{
		switch (index)
		{
			case 0:
				btn.Initialize(InnapMng.InnapSKUType.coin_pack_promo_2500, index, false);
				break;
			case 1:
				btn.Initialize(InnapMng.InnapSKUType.coin_pack_promo_1100, index, false);
				break;
			default:
				Debug.LogError("ConfigureSkuBtn: Wrong Index");
				break;
		}
	}

	protected override void OnShow(BaseWindowOpenArgs args)
	{
		if (args == null || args.GetType() != typeof(BaseWindowOpenArgsInteger))
		{
			_flagShowShopWindowOnClose = false;
		}
		else
		{
			// An integer argument of 1 makes closing open ShopWindow in this window's place; any
			// other value, or missing args, just closes it.
			_flagShowShopWindowOnClose = ((BaseWindowOpenArgsInteger)args).IntParam == 1;
		}

		for (int i = 0; i < _innaps.Count; i++)
		{
			_innaps[i].SetOnButtonClick(OnButtonInnap);
		}
		InnapMng.AddOnSucceded(OnPurchaseSucceded);
		InnapMng.AddOnFailed(OnPurchaseFailed);
		SubscribeToEvent(_closeButton, _closeButton.onClick, OnButtonClose);

		// Items are reset first because the fill may come only after the server sync, when the
		// in-app info is not loaded yet.
		ResetInnapInfo();
		if (!InnapMng.InnapInfoGetted)
		{
			ServerAPIMng.Instance.syncServerRequest.SyncServer(OnServerRequest);
		}
		else
		{
			FillInnapInfo();
		}
		PlayerProfile.SetDiscountShownTimeRound();
		PlayerProfile.SetDiscountShownTimeShop();
	}

	protected override void OnHide()
	{
		// Mirrors OnShow: the item click handlers, purchase callbacks and close button are all
		// released, so a later show does not register them twice.
		for (int i = 0; i < _innaps.Count; i++)
		{
			_innaps[i].RemoveOnButtonClick();
		}
		InnapMng.RemoveOnSucceded(OnPurchaseSucceded);
		InnapMng.RemoveOnFailed(OnPurchaseFailed);
		UnSubscribeToEvent(_closeButton, _closeButton.onClick, OnButtonClose);
	}

	private void OnButtonClose()
	{
		if (_flagShowShopWindowOnClose)
		{
			UIManager.Instance.ShowWindowWithCloseWindow<ShopWindow, DiscountWindow>();
		}
		else
		{
			UIManager.Instance.HideWindow<DiscountWindow>(false);
		}
	}

	private void OnServerRequest(ServerRequestArgs c_)
	{
		FillInnapInfo();
	}

	private void OnButtonInnap(InnapMng.InnapSKUType t_)
	{
		UIManager.Instance.ShowPopup<LoadingWindow>(null);
		InnapMng.ProcessBuy(t_);
	}

	public void OnPurchaseSucceded(string sku_)
	{
		UIManager.Instance.HidePopup<LoadingWindow>();
		UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapSucceded);
		UIManager.Instance.HideWindow<DiscountWindow>();
	}

	public void OnPurchaseFailed(string sku_)
	{
		UIManager.Instance.HidePopup<LoadingWindow>();
		UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapFailed);
	}

	public void ResetInnapInfo()
	{
		foreach (ShopWindowItem btn in _innaps)
		{
			btn.Reset();
		}
	}

	public void FillInnapInfo()
	{
		// Each configured in-app entry fills the first item with the same SKU type. When a
		// discount id is given, that other SKU's price is shown as the item's old price.
		foreach(InnapMng.InnapInfo innap in AppConfigManager.Instance.Innaps)
		{
			foreach (ShopWindowItem btn in _innaps)
			{
				if (btn.GetSKUType() == innap._type)
				{
					btn.SetupInfo(innap._coins, innap._benefit, innap._price);
					if (innap._discountId.Length > 0)
					{
						btn.SetupOldPrice(InnapMng.GetInnapPrice(innap._discountId));
					}
					break;
				}
			}
		}
	}
}
