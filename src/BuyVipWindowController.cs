/*
 * Drives the VIP purchase window. Show plays the open animation, hides the loading indicator,
 * clears the status text and fills the prices; it also asks the server for login info and then
 * refreshes the VIP-until text. Timed tiers are bought with coins through the server's buy-item
 * request, and the forever tier through InnapMng. The static purchase callbacks act only while the
 * window is active. Deactivation is deferred: DisableDelayed arms a countdown that FixedUpdate
 * runs down, and Enable cancels it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;


public class BuyVipWindowController : Singleton<BuyVipWindowController>
{
	#region Properies

	const float _iWinActiveTimeout = 0.3f;

	/// <summary>
	/// Coin prices per tier, shared statically. If any of them is zero, UpdatePrice requests login
	/// info before displaying them.
	/// </summary>
	public static int PriceDay1 = 0;
	public static int PriceDay7;
	public static int PriceDay30;
	

	[SerializeField]
	public Animator _animator;

	int _windowShow = Animator.StringToHash("ShowWindow");
	int _windowHide = Animator.StringToHash("HideWindow");


	public Text TextActive;

	public GameObject LoadingText;
	public GameObject LoadingImage;

	public Text Price1;
	public Text Price7;
	public Text Price30;
	public Text PriceForever;

	public List<GameObject> _buttons = new List<GameObject>();

	#endregion

	#region InGame properties

	float _iWinActiveTimeRemaining = _iWinActiveTimeout;
	bool _iWinActiveActive = true;

	#endregion
	#region Private

	void ShowLoading()
	{
		LoadingImage.SetActive(true);
		LoadingText.SetActive(true);
		TextActive.gameObject.SetActive(false);
	}

	void HideLoading()
	{
		LoadingImage.SetActive(false);
		LoadingText.SetActive(false);
		TextActive.gameObject.SetActive(true);
	}

	/// <summary>
	/// Turns every buy button back on first. The forever branch of UpdateUntilText hides them, so
	/// it only sticks if it runs after this.
	/// </summary>
	void UpdatePrice()
	{
		SetButtonActive(true);
		if (PriceDay1 == 0 || PriceDay7 == 0 || PriceDay30==0)
		{
			ServerAPIMng.Instance.loginRequest.RequestLoginInfo((ServerRequestArgs v)=>
			{
				SetupCoinsPrice();
			});
		}
		else
		{
			SetupCoinsPrice();
		}

		// Store price for the forever SKU, with the "руб" currency word shortened to "р" for the
		// label.
		string priceStr = InnapMng.GetInnapPrice("com.valdafen.yummywars.vip_forever");
		priceStr = priceStr.Replace("руб", "р");
		PriceForever.text = priceStr;
	}


	void SetupCoinsPrice()
	{
		Price1.text = string.Format("{0}", PriceDay1);
		Price7.text = string.Format("{0}", PriceDay7);
		Price30.text = string.Format( "{0}", PriceDay30);
	}

	/// <summary>
	/// Does nothing while the window is inactive. Otherwise it picks the status text from
	/// vipLenght. A value of 0 clears the text. Above 518400000 it shows the translated forever
	/// text and hides the buy buttons. Any other value shows the translated prefix and vipUntil,
	/// day-first (dd.MM H:mm) for Russia and month-first otherwise.
	/// </summary>
	void UpdateUntilText()
	{
		if (Singleton<BuyVipWindowController>.Instance.IsWinActive())
		{
			if (Singleton<PlayerModelManager>.Instance.vipStatusModel.vipLenght == 0)
			{
				TextActive.text = string.Empty;
			}
			else if (Singleton<PlayerModelManager>.Instance.vipStatusModel.vipLenght > 518400000)
			{
				LangStorage.Translate("[buyVipWindow_vipForever]", delegate(string v)
				{
					TextActive.text = v;
					SetButtonActive(false);
				});
			}
			else
			{
				LangStorage.Translate("[buyVipWindow_button_active]", delegate(string v)
				{
					if (LangStorage.IsRussia())
					{
						TextActive.text = string.Format("{0} {1:dd.MM H:mm}", v, Singleton<PlayerModelManager>.Instance.vipStatusModel.vipUntil);
					}
					else
					{
						TextActive.text = string.Format("{0} {1:MM.dd H:mm}", v, Singleton<PlayerModelManager>.Instance.vipStatusModel.vipUntil);
					}
				});
			}
		}
	}

	void SetButtonActive(bool b)
	{
		foreach(GameObject go in _buttons){
			go.SetActive(b);
		}
	}

	#endregion
	#region Public interface

	public void ToInitState()
	{
		_animator.Play(_windowHide, 0, 1f);
	}

	public void Show()
	{
		_animator.Play(_windowShow, 0, 0.00001f);
		HideLoading();
		TextActive.text = string.Empty;

		ServerAPIMng.Instance.loginRequest.RequestLoginInfo((ServerRequestArgs v) =>
		{
			UpdateUntilText();
		});
		UpdatePrice();
	}

	public void Hide()
	{
		_animator.Play(_windowHide, 0, 0.00001f);
	}

	public void OnCloseButton()
	{
		Hide();
		UIManager.Instance.ShowWindow<StartGameWindow>();
	}
	public void OnBuyButton1()
	{
		ProcessBuyVipForCoins("1", PriceDay1);
	}

	public void OnBuyButton7()
	{
		ProcessBuyVipForCoins("7", PriceDay7);
	}

	public void OnBuyButton30()
	{
		ProcessBuyVipForCoins("30", PriceDay30);
	}

	/// <summary>
	/// id_ is the tier sent to the server: "1", "7" or "30". If Hero.CanBuy(price) fails, the
	/// window closes and ShopWindow opens instead. Otherwise the server reply shows a success or
	/// failure notification, then login info is fetched again so the status text reflects the new
	/// VIP period.
	/// </summary>
	void ProcessBuyVipForCoins(string id_, int price)
	{
		if (Hero.Instance.CanBuy(price))
		{
			ServerAPIMng.Instance.buyItemRequest.RequestBuyItem(BuyItemRequest.BuyItemTypes.vip, id_, (BuyItemServerRequestArgs v) =>
			{
				if (v.isSuccess)
				{
					UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapSucceded);
				}
				else
				{
					UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapFailed);
				}
				ServerAPIMng.Instance.loginRequest.RequestLoginInfo((ServerRequestArgs s) =>
				{
					Singleton<BuyVipWindowController>.Instance.UpdateUntilText();
				});
			});
		}
		else
		{
			Hide();
			UIManager.Instance.ShowWindow<ShopWindow>();
		}
	}

	public void OnBuyForever()
	{
		InnapMng.ProcessBuy(InnapMng.InnapSKUType.vip_forever);
	}

	/// <summary>
	/// Static, so it can be called without a window reference. It is ignored unless the window is
	/// active; then it hides loading, notifies, and refreshes the status text after fetching login
	/// info again.
	/// </summary>
	public static void OnPurchaseSucceded()
	{
		if (Singleton<BuyVipWindowController>.Instance.IsWinActive())
		{
			Singleton<BuyVipWindowController>.Instance.HideLoading();
			UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapSucceded);
			ServerAPIMng.Instance.loginRequest.RequestLoginInfo((ServerRequestArgs v) =>
			{
				Singleton<BuyVipWindowController>.Instance.UpdateUntilText();
			});
		}
	}

	public static void OnPurchaseFailed()
	{
		if (Singleton<BuyVipWindowController>.Instance.IsWinActive())
		{
			Singleton<BuyVipWindowController>.Instance.HideLoading();
			UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapFailed);
			ServerAPIMng.Instance.loginRequest.RequestLoginInfo((ServerRequestArgs v) =>
			{
				Singleton<BuyVipWindowController>.Instance.UpdateUntilText();
			});
		}
	}


	public bool IsWinActive()
	{
		return gameObject.activeInHierarchy;
	}

	#endregion

	#region Unity lifecycle

	void FixedUpdate()
	{
		LifeCycleFixedUpdate();
	}

	#endregion

	#region LifeCycleMethods

	/// <summary>
	/// Arms the 0.3 s deferred deactivation only when GetActive() reports the object active. A
	/// later Enable cancels it.
	/// </summary>
	public void DisableDelayed()
	{
		if (gameObject.GetActive())
		{
			_iWinActiveTimeRemaining = _iWinActiveTimeout;
			_iWinActiveActive = false;
		}
	}

	public void Enable()
	{
		_iWinActiveActive = true;
		gameObject.SetActive(true);
	}

	void LifeCycleFixedUpdate()
	{
		if (!_iWinActiveActive)
		{
			_iWinActiveTimeRemaining -= Time.fixedDeltaTime;
			if (_iWinActiveTimeRemaining <= 0f)
			{
				gameObject.SetActive(false);
				_iWinActiveActive = true;
			}
		}
	}

	#endregion
}
