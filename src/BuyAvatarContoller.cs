/*
 * Runs a purchase window for an avatar pack. Show stores the pack, fills up to five preview
 * images, the translated title and the price, then plays the show animation. OnBuy checks that the
 * hero can afford the price and sends a server purchase request, which ends with a success or
 * failure notice; if the hero can't afford it, the window hides and opens the shop. DisableDelayed
 * and FixedUpdate deactivate the object after a short countdown, which Enable cancels.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyAvatarContoller : Singleton<BuyAvatarContoller>
{
	public Image[] _avatars = new Image[5];

	public Animator _animator;

	public Text _price;

	public Text _title;

	private AvatarManager.AvatarPack _pack;

	private int _windowShow = Animator.StringToHash("ShowWindow");

	private int _windowHide = Animator.StringToHash("HideWindow");

	private void OnShow()
	{
		int index = 0;
		foreach (AvatarManager.AvatarInfo avatar in _pack.Avatars)
		{
			// Packs with more than five avatars show only the first five, matching the five image
			// slots.
			if (index < 5)
			{
				_avatars[index].material.SetTexture("_BaseTex", avatar.Texture);
				_avatars[index].color = avatar.DefaultColor;
			}
			index++;
		}
		LangStorage.Translate(_pack.Name, delegate(string v)
		{
			_title.text = v;
		});
		_price.text = $"{_pack.Price}";
	}

	public void OnClose()
	{
		Hide();
		UIManager.Instance.ShowWindow<StartGameWindow>();
	}

	public void OnBuy()
	{
		if (Singleton<Hero>.Instance.CanBuy(_pack.Price))
		{
			ServerAPIMng.Instance.buyAvatarsPackRequest.RequestBuyAvatarsPack($"{(int)_pack.PackId}", delegate(BuyItemServerRequestArgs v)
			{
				if (v.isSuccess)
				{
					OnClose();
					UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapSucceded, null);
				}
				else
				{
					UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapFailed, null);
				}
			});
		}
		else
		{
			Hide();
			UIManager.Instance.ShowWindow<ShopWindow>();
		}
	}

	public void ToInitState()
	{
		// Normalized time 1 jumps to the end of the hide animation, so the window starts hidden
		// without playing it.
		_animator.Play(_windowHide, 0, 1f);
	}

	public void Show(AvatarManager.AvatarPack p_)
	{
		// A null argument keeps the previously stored pack.
		if (p_ != null)
		{
			_pack = p_;
		}
		OnShow();
		_animator.Play(_windowShow, 0, 1E-05f);
	}

	public void Hide()
	{
		_animator.Play(_windowHide, 0, 1E-05f);
	}

	public bool IsWinActive()
	{
		return base.gameObject.activeInHierarchy;
	}

	private void FixedUpdate()
	{
		LifeCycleFixedUpdate();
	}

	private const float _iWinActiveTimeout = 0.3f;

	private float _iWinActiveTimeRemaining = _iWinActiveTimeout;

	private bool _iWinActiveActive = true;

	public void DisableDelayed()
	{
		if (base.gameObject.GetActive())
		{
			_iWinActiveTimeRemaining = _iWinActiveTimeout;
			_iWinActiveActive = false;
		}
	}

	public void Enable()
	{
		_iWinActiveActive = true;
		base.gameObject.SetActive(value: true);
	}

	private void LifeCycleFixedUpdate()
	{
		if (!_iWinActiveActive)
		{
			// With Unity's default 0.02 second fixed step, the 0.3 second timeout runs out after
			// about 15 steps.
			_iWinActiveTimeRemaining -= Time.fixedDeltaTime;
			if (_iWinActiveTimeRemaining <= 0f)
			{
				base.gameObject.SetActive(value: false);
				_iWinActiveActive = true;
			}
		}
	}
}
