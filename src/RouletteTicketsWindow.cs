/*
 * Builds a fixed shop of three roulette-ticket purchase buttons and runs their purchase flow.
 * Awake spawns each button and binds it to an SKU. OnShow hooks the click and purchase-result
 * handlers and fills the labels from app config, first syncing with the server if purchase info
 * isn't loaded yet; OnHide unhooks them. A purchase shows a loading popup until InnapMng reports
 * the result: success closes the window, while failure leaves it open.
 */
using UnityEngine;
using System.Collections.Generic;

public class RouletteTicketsWindow : BaseWindow
{
    /// <summary>
    /// Filled with the ticket count first, then the price.
    /// </summary>
    private const string ITEM_TEXT_MASK = "{0} билетов - {1}";

    [SerializeField]
    private GameObject _itemPrefab;

    [SerializeField]
	private UIGrid _itemGrid;

	[SerializeField]
	private UIButton _closeButton;

    private List<ShopWindowItem> _innaps = new List<ShopWindowItem>();

    #region override

    public override void Awake()
	{
		// The loop index is also the button's position in _innaps and its slot for the ticket
		// amount in FillInnapInfo.
		for(int i = 0; i < 3; ++i)
        {
            GameObject _skuBtn = _itemPrefab.Spawn(_itemGrid.transform);
            _skuBtn.transform.localScale = new Vector3(1f, 1f, 1f);

            ShopWindowItem _skuBtnScript = _skuBtn.GetComponent<ShopWindowItem>();
            
            ConfigureSkuBtn(_skuBtnScript, i);

            _innaps.Add(_skuBtnScript);
        }
		_itemGrid.enabled = true;

        base.Awake();
    }

    private void ConfigureSkuBtn(ShopWindowItem btn, int index)
    {
        // The index is cast straight to the item type; an index that matches no case leaves the
        // button uninitialized.
        switch((ShopWindow.RouletteTicketsItemType) index)
        {
            case ShopWindow.RouletteTicketsItemType.ticket5: { btn.Initialize(InnapMng.InnapSKUType.tickets_4, index, false); break; }
            case ShopWindow.RouletteTicketsItemType.ticket25: { btn.Initialize(InnapMng.InnapSKUType.tickets_22, index, true); break; }
            case ShopWindow.RouletteTicketsItemType.ticket130: { btn.Initialize(InnapMng.InnapSKUType.tickets_120, index, false); break; }
        }
    }

    private void Start()
	{
		SubscribeToEvent(_closeButton, _closeButton.onClick, OnButtonClose);
	}

    /// <summary>
    /// Handlers are attached here and detached in OnHide, so they only run while the window is
    /// shown.
    /// </summary>
    protected override void OnShow(BaseWindowOpenArgs args)
    {
        for(int i = 0; i < _innaps.Count; i++)
        {
            _innaps[i].SetOnButtonClick(OnButtonInnap);
        }

        InnapMng.AddOnSucceded(OnPurchaseSucceded);
        InnapMng.AddOnFailed(OnPurchaseFailed);

        // When SKU info hasn't arrived yet, the labels are filled from the server sync callback
        // instead.
        if(!InnapMng.InnapInfoGetted)
        {
            Singleton<ServerAPIMng>.Instance.syncServerRequest.SyncServer(OnServerRequest);
        }
        else
        {
            FillInnapInfo();
        }
    }

    protected override void OnHide()
    {
        for(int i = 0; i < _innaps.Count; i++)
        {
            _innaps[i].RemoveOnButtonClick();
        }
        
        InnapMng.RemoveOnSucceded(OnPurchaseSucceded);
        InnapMng.RemoveOnFailed(OnPurchaseFailed);
    }

    private void OnButtonClose()
    {
        Singleton<UIManager>.Instance.HideWindow<RouletteTicketsWindow>(false);
    }

    private void OnButtonInnap(InnapMng.InnapSKUType t_)
    {
        // The loading popup stays up until OnPurchaseSucceded or OnPurchaseFailed hides it.
        Singleton<UIManager>.Instance.ShowPopup<LoadingWindow>(null);

        InnapMng.ProcessBuy(t_);
    }

    public void OnPurchaseSucceded(string sku_)
    {
        Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();
        Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapSucceded, null);
        Singleton<UIManager>.Instance.HideWindow<RouletteTicketsWindow>(false);
    }

    public void OnPurchaseFailed(string sku_)
    {
        Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();
        Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapFailed, null);
    }

    private void OnServerRequest(ServerRequestArgs c_)
    {
        FillInnapInfo();
    }

    private void FillInnapInfo()
    {
        for(int i = 0; i < _innaps.Count; i++)
        {
            ShopWindowItem btn = _innaps[i];

            foreach(InnapMng.InnapInfo info in Singleton<AppConfigManager>.Instance.Innaps)
            {
                if(btn.GetSKUType() == info._type)
                {
                    // The count comes from the button's position i, not from its SKU. For example,
                    // cnt 25 and price 0.99 give "25 билетов - 0.99". A button whose SKU has no
                    // config entry keeps its previous label.
                    int cnt = Singleton<AppConfigManager>.Instance.GetRouletteShopTicketsAmout(i);

                    btn.SetupManualy(string.Format(ITEM_TEXT_MASK, cnt, info._price), cnt);
                    break;
                }
            }
        }
    }

    #endregion
}
