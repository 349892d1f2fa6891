/*
 * Shows the details of one chest chosen by id. OnShow subscribes to the buttons, purchase results
 * and chest-model changes, spawns one prize widget per content entry, and then sets the price and
 * state; OnHide undoes the subscriptions and recycles the widgets. The action taken depends on the
 * chest's state: an openable chest is opened through the server, an unlockable one is unlocked,
 * and a locked or unlocking one is bought through the in-app purchase flow. The window keeps only
 * the chest id and re-reads the model before each redraw or action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChestWindow : BaseWindow
{
	private const string _prizeMask = "- {0}";
	private const string _timerOver = "00:00:00";
	[SerializeField] private GameObject _divCanUnlock;
	[SerializeField] private GameObject _divLocked;
	[SerializeField] private GameObject _divUnlocking;
	[SerializeField] private GameObject _divCanOpen;
	[SerializeField] private UIButton _buttonClose;
	[SerializeField] private UIButton _buttonCanUnlock;
	[SerializeField] private UIButton _buttonLocked;
	[SerializeField] private UIButton _buttonUnlocking;
	[SerializeField] private UIButton _buttonCanOpen;
	[SerializeField] private UITexture _chestTexture;
	[SerializeField] private UILabel _labelTitle;
	[SerializeField] private UILabel _labelPrizeUnlocking;
	[SerializeField] private UILabel _labelPrizeLocked;
	[SerializeField] private UILabel _labelTimer;
	[SerializeField] private GameObject _prefabPrizeItem;
	[SerializeField] private GameObject _containerPrizes;
	[SerializeField] private UIGrid _containerAligment;
	private List<ChestPrizeWidget> _prizes = new List<ChestPrizeWidget>();
	private string _modelId;
	private ChestModel _modelSaved;
	private double _chestTimer;
	private bool _chestTimerActive;

	protected override void OnShow(BaseWindowOpenArgs args)
	{
		SubscribeToEvent(_buttonClose, _buttonClose.onClick, OnButtonClose);
		SubscribeToEvent(_buttonLocked, _buttonLocked.onClick, OnButtonOpen);
		SubscribeToEvent(_buttonCanUnlock, _buttonCanUnlock.onClick, OnButtonOpen);
		SubscribeToEvent(_buttonUnlocking, _buttonUnlocking.onClick, OnButtonOpen);
		SubscribeToEvent(_buttonCanOpen, _buttonCanOpen.onClick, OnButtonOpen);
		InnapMng.AddOnSucceded(OnPurchaseSucceded);
		InnapMng.AddOnFailed(OnPurchaseFailed);
		PlayerModelManager.Instance.chestsModel.AddListenerOnChange(ChestModelsChanged);

		// Only args of exactly ChestWindowOpenArgs set the id; any other args leave the id from
		// the previous show in place.
		if (args != null && args.GetType() == typeof(ChestWindowOpenArgs))
		{
			_modelId = ((ChestWindowOpenArgs)args)._modelId;
		}

		// If the id no longer resolves, ConfigureModel has already hidden the window and no
		// widgets are spawned.
		if (!ConfigureModel()) return;
		for (int i = 0; i < _modelSaved.content.Count; i++)
		{
			// Widgets come from a pool and are tracked in _prizes so Reset can recycle them on
			// hide; without that, each show would add another set.
			GameObject go = _prefabPrizeItem.Spawn(_containerPrizes.transform);
			ChestPrizeWidget item = go.GetComponent<ChestPrizeWidget>();
			go.transform.localScale = new Vector3(1f, 1f, 1f);
			item.Reset();
			item.Settup(_modelSaved.content[i]);
			_prizes.Add(item);
		}
		_containerAligment.enabled = true;
		_labelTitle.text = _modelSaved.name;
		SpriteRemoteManager.SetupRemoteSprite(_modelSaved.image_small, SettupChestTexture);
		ConfigurePrice();
		ConfigureState();
	}

	/// <summary>
	/// The instant-open buttons for the locked and unlocking states stay hidden unless the chest's
	/// chestId names an SKU type that also appears in the configured in-app list. In that case both
	/// buttons appear and both labels show that entry's price.
	/// </summary>
	private void ConfigurePrice()
	{
		NGUITools.SetActive(_buttonUnlocking.gameObject, false);
		NGUITools.SetActive(_buttonLocked.gameObject, false);
		ChestModel model = PlayerModelManager.Instance.chestsModel.GetChestModelById(_modelId);
		if (model != null)
		{
			string outStr = string.Empty;
			try
			{
				// Enum.Parse throws ArgumentException when chestId is not a name in InnapSKUType;
				// the catch logs a warning and leaves both buttons hidden.
				InnapMng.InnapSKUType skuType = (InnapMng.InnapSKUType)Enum.Parse(typeof(InnapMng.InnapSKUType), model.chestId);
				foreach (InnapMng.InnapInfo innap in AppConfigManager.Instance.Innaps)
				{
					if (skuType == innap._type)
					{
						outStr = innap._price;
						NGUITools.SetActive(_buttonUnlocking.gameObject, true);
						NGUITools.SetActive(_buttonLocked.gameObject, true);
						_labelPrizeUnlocking.text = string.Format("Открыть сейчас - {0}", outStr);
						_labelPrizeLocked.text = string.Format("Открыть сейчас - {0}", outStr);
						break;
					}
				}
			}
			catch (ArgumentException)
			{
				Debug.LogWarning("ChestId NotFound:" + model.chestId);
			}
		}
	}

	protected override void OnHide()
	{
		UnSubscribeToEvent(_buttonClose, _buttonClose.onClick, OnButtonClose);
		UnSubscribeToEvent(_buttonLocked, _buttonLocked.onClick, OnButtonOpen);
		UnSubscribeToEvent(_buttonCanUnlock, _buttonCanUnlock.onClick, OnButtonOpen);
		UnSubscribeToEvent(_buttonUnlocking, _buttonUnlocking.onClick, OnButtonOpen);
		UnSubscribeToEvent(_buttonCanOpen, _buttonCanOpen.onClick, OnButtonOpen);
		PlayerModelManager.Instance.chestsModel.RemoveListenerOnChange(ChestModelsChanged);
		InnapMng.RemoveOnSucceded(OnPurchaseSucceded);
		InnapMng.RemoveOnFailed(OnPurchaseFailed);
		// Reset stops the timer and returns the pooled prize widgets, so the next OnShow starts
		// from an empty list.
		Reset();
	}

	/// <summary>
	/// Buying a chest takes two steps. A pending-chest request goes to the server first, and only
	/// its answer starts the store purchase in OnPendingChestRecieve. The loading popup shown here
	/// is hidden when the purchase fails or when the post-purchase server sync returns.
	/// </summary>
	private void ProcessBuyChest()
	{
		ChestModel model = PlayerModelManager.Instance.chestsModel.GetChestModelById(_modelId);
		if (model != null)
		{
			try
			{
				UIManager.Instance.ShowPopup<LoadingWindow>(null);
				ServerAPIMng.Instance.pendingChestRequest.PendingChest(model.id, OnPendingChestRecieve);
			}
			catch (ArgumentException)
			{
				Debug.LogError("ChestId NotFound:" + model.chestId);
			}
		}
	}

	private void OnPendingChestRecieve(ServerRequestArgs ans)
	{
		ChestModel model = PlayerModelManager.Instance.chestsModel.GetChestModelById(_modelId);
		if (model != null)
		{
			try
			{
				// The SKU is parsed from the model as read when the server answers. An unknown
				// chestId is logged and no purchase starts.
				InnapMng.InnapSKUType skuType = (InnapMng.InnapSKUType)Enum.Parse(typeof(InnapMng.InnapSKUType), model.chestId);
				InnapMng.ProcessBuy(skuType);
			}
			catch (ArgumentException)
			{
				Debug.LogError("ChestId NotFound:" + model.chestId);
			}
		}
	}

	private void OnPurchaseSucceded(string sku_)
	{
		UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapSucceded);
		// The loading popup is hidden only when this sync returns, in OnServerSyncRequest, which
		// then redraws the state from the synced model.
		ServerAPIMng.Instance.syncServerRequest.SyncServer(OnServerSyncRequest);
	}

	private void OnPurchaseFailed(string sku_)
	{
		UIManager.Instance.HidePopup<LoadingWindow>();
		UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.innapFailed);
	}

	private void OnServerSyncRequest(ServerRequestArgs args)
	{
		UIManager.Instance.HidePopup<LoadingWindow>();
		ChestModelsChanged();
	}

	private void ChestModelsChanged()
	{
		ConfigureState();
	}

	private void SettupChestTexture(Sprite s, string url)
	{
		_chestTexture.mainTexture = s.texture;
		_chestTexture.fixedAspect = true;
	}

	/// <summary>
	/// Re-reads the model for _modelId. When it is missing, the window hides itself, and the false
	/// result tells callers to stop.
	/// </summary>
	private bool ConfigureModel()
	{
		_modelSaved = PlayerModelManager.Instance.chestsModel.GetChestModelById(_modelId);
		if (_modelSaved == null)
		{
			Debug.LogError("ChestWindow redraw error: model not found");
			UIManager.Instance.HideWindow<ChestWindow>(false);
			return false;
		}
		return true;
	}

	private void ConfigureState()
	{
		if (!ConfigureModel()) return;
		_divCanUnlock.SetActive(_modelSaved.state == ChestState.canUnlock);
		_divLocked.SetActive(_modelSaved.state == ChestState.locked);
		_divUnlocking.SetActive(_modelSaved.state == ChestState.unlocking);
		_divCanOpen.SetActive(_modelSaved.state == ChestState.canOpen);
		// The timer runs only for the unlocking state; the other states show a fixed value.
		_chestTimerActive = false;

		switch (_modelSaved.state)
		{
			case ChestState.canOpen:
				_labelTimer.text = _timerOver;
				break;
			case ChestState.canUnlock:
				// Locked and unlockable chests show their full duration as a still value. A
				// duration that parses to 0 takes UpdateTimerLabel's zero branch and marks the
				// chest openable.
				_chestTimer = double.Parse(_modelSaved.duration);
				UpdateTimerLabel();
				break;
			case ChestState.locked:
				_chestTimer = double.Parse(_modelSaved.duration);
				UpdateTimerLabel();
				break;
			case ChestState.unlocking:
				// For example, unlockedTime "5000" with corrected time 4880 gives 120 seconds,
				// which Update then counts down.
				_chestTimer = double.Parse(_modelSaved.unlockedTime) - ServerAPIMng.Instance.GetCorrectedUnixTime();
				UpdateTimerLabel();
				_chestTimerActive = true;
				break;
		}
	}

	private void Reset()
	{
		foreach (var item in _prizes)
		{
			item.gameObject.Recycle();
		}
		_prizes.Clear();
		_chestTexture.mainTexture = null;
		_chestTimerActive = false;
		_chestTimer = 0;
	}

	private void OnButtonClose()
	{
		UIManager.Instance.HideWindow<ChestWindow>(false);
	}

	private void Update()
	{
		if (_chestTimerActive)
		{
			_chestTimer -= Time.deltaTime;
			UpdateTimerLabel();
		}
	}

	private void UpdateTimerLabel()
	{
		if (_chestTimer <= 0)
		{
			_chestTimer = 0;
			_chestTimerActive = false;
			// Reaching zero sets canOpen in the shared chest model directly, without a server
			// round trip. Clearing the flag above keeps this to one call per countdown.
			PlayerModelManager.Instance.chestsModel.UpdateChestStateManual(_modelId, ChestState.canOpen);
		}
		_labelTimer.text = TimeUtils.StringifyTime(TimeUtils.SecondsToMilliseconds(_chestTimer));
	}

	/// <summary>
	/// The model is read fresh because its state may have changed since the last redraw, and the
	/// action follows that current state.
	/// </summary>
	private void OnButtonOpen()
	{
		_modelSaved = PlayerModelManager.Instance.chestsModel.GetChestModelById(_modelId);
		if (_modelSaved == null)
		{
			Debug.LogError("ChestWindow button handler error: model not found");
			UIManager.Instance.HideWindow<ChestWindow>(false);
			return;
		}

		switch (_modelSaved.state)
		{
			case ChestState.canOpen:
				UIManager.Instance.ShowPopup<LoadingWindow>();
				// canOpen and canUnlock go straight to the server behind a loading popup, and
				// their callbacks hide it.
				ServerAPIMng.Instance.openChestRequest.OpenChest(_modelId, OnChestOpenedCallback);
				break;
			case ChestState.canUnlock:
				UIManager.Instance.ShowPopup<LoadingWindow>();
				ServerAPIMng.Instance.unlockChestRequest.UnlockChest(_modelId, OnChestUnlockCallback);
				break;
			case ChestState.locked:
				ProcessBuyChest();
				break;
			case ChestState.unlocking:
				ProcessBuyChest();
				break;
		}
	}

	private void OnChestOpenedCallback(OpenChestServerRequestArgs args)
	{
		UIManager.Instance.HidePopup<LoadingWindow>();
		if (args.isSuccess)
		{
			// On success the result window replaces this one; on failure a no-internet notice is
			// shown and the window closes. In both cases a server sync follows, with no callback.
			UIManager.Instance.ShowWindowWithCloseWindow<ChestResultWindow, ChestWindow>(new ChestResultWindowOpenArgs(args.model));
		}
		else
		{
			UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.noInternet);
			UIManager.Instance.HideWindow<ChestWindow>(false);
		}
		ServerAPIMng.Instance.syncServerRequest.SyncServer(null);
	}

	private void OnChestUnlockCallback(UnlockChestServerRequestArgs args)
	{
		// Only hides the loading popup; the window's state is not redrawn here.
		UIManager.Instance.HidePopup<LoadingWindow>();
	}
}
