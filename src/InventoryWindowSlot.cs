/*
 * One booster slot of the boosters tab, which can also run in a simple mode. Setup shows a slot
 * config: the slot is locked while it has a price or while the hero's level is below its
 * requirement, and it shows its booster image when item is above 0. UserSetup equips a booster
 * through the server and clears the same booster from the tab's other slots. OnClick either opens
 * the boosters inventory in simple mode or, for a locked slot, checks level and gold, buys the
 * slot and asks the tab to rebuild its slots. IfPointOnItem hit-tests against a square that is
 * cached after each OnShow.
 */
using UnityEngine;

public class InventoryWindowSlot: MonoBehaviour
{
	#region Variables constant private

	/// <summary>
	/// Side length of the square hit area, centred on the slot's world position.
	/// </summary>
	const int _boundingSize = 140;
	
	#endregion

	#region Variables

	private InventoryBoostersTab boostersWindowTab;

	public bool _simpleMode = false;
	public int Index;

	private Rect _boundingRect;
	public GameObject _activeDiv;
	public GameObject _lockedDiv;
	public GameObject _levelDiv;
	public GameObject _priceDiv;
	public UILabel _textPrice;
	public UILabel _textLevel;
	public UILabel _textCount;
	public UITexture _imageBooster;
	public GameObject _hand;
	public GameObject _loading;

	public bool Locked = false;

	/// <summary>
	/// OnShow clears this flag so the hit rect is rebuilt from the current position on the next
	/// IfPointOnItem call.
	/// </summary>
	private bool _positionInited = false;
	
	#endregion

	#region Variables inner

	public BonusConfigMng.SlotConfigType CurrentSlot;
	private static Color _colorNormal = new Color(1f, 1f, 1f, 1f);
	private static Color _colorTransparent = new Color(0f, 0f, 0f, 0f);

	#endregion

	#region Methods

	public void OnShow()
	{
		_positionInited = false;
	}

	//-----------------------------------------------------

	public void Init(InventoryBoostersTab parent)
	{
		boostersWindowTab = parent;
	}

	//-----------------------------------------------------

	private void InitPositons()
	{
		if (!_positionInited)
		{
			var pos1 = transform.position;
			// Integer division gives 140/2 = 70, so a slot at (0,0) gets a rect from (-70,-70) to
			// (70,70).
			pos1.x -= _boundingSize/2;
			pos1.y -= _boundingSize/2;
			
			_boundingRect = new Rect ((Vector2)pos1, new Vector2(_boundingSize, _boundingSize));
			_positionInited = true;
		}
	}

	//-----------------------------------------------------

	public bool IfPointOnItem(Vector2 point_)
	{
		InitPositons ();

		return _boundingRect.Contains (point_);
	}

	//-----------------------------------------------------

	public void Reset()
	{
		_activeDiv.SetActive (false);
		_lockedDiv.SetActive (false);

		// In simple mode, Reset and Setup do not touch the hand, loading, price or level objects.
		if (!_simpleMode)
		{
			_hand.SetActive (false);
			_loading.SetActive(false);
		}
	}

	//-----------------------------------------------------

	public void Setup(BonusConfigMng.SlotConfigType slot_)
	{
		CurrentSlot = slot_;

		int hero_level = 0;
		
		if (Singleton<Hero>.Instance.GlobalExperience.IsValid)
		{
			hero_level = Singleton<Hero>.Instance.CurrentLevel.Number;
		}

		_lockedDiv.SetActive (slot_.price > 0);
		_activeDiv.SetActive (slot_.price <= 0);

		_textCount.text = string.Empty;		
		
		if (!_simpleMode)
		{
			_textPrice.text = string.Format ("{0}", slot_.price);
		}
		
		if (slot_.item > 0)
		{
			SpriteRemoteManager.SetupRemoteSprite(BonusConfigMng.GetBonusConfig(slot_.item).imageUrl, delegate(Sprite v, string s) {
				_imageBooster.mainTexture = v.texture;
				_imageBooster.color = _colorNormal;
			});
		} else
		{
			_imageBooster.mainTexture = null;
			_imageBooster.color = _colorTransparent;
		}

		if (!_simpleMode)
		{
			_levelDiv.SetActive(hero_level < slot_.level);
			LangStorage.Translate("[inventoryWindow_bonusLevel]", delegate(string v) {
				_textLevel.text = v.Replace("#n", string.Format("{0}", slot_.level));
			});
		}

		// Both conditions lock the slot: a slot with price 0 but level 12 is still locked for a
		// hero at level 5.
		Locked = slot_.price > 0 || hero_level < slot_.level;
		if (!_simpleMode)
		{
			_priceDiv.SetActive (slot_.price > 0);
			// When the previous slot is still for sale, this slot hides its price and level, so in
			// a run of priced slots only the first one shows them. Index - 1 must be a valid
			// position in the tab's Slots.
			if (Index > 0 && boostersWindowTab.Slots[Index-1].CurrentSlot.price > 0)
			{
				_priceDiv.SetActive(false);
				_levelDiv.SetActive(false);
			}
		}
	}
	
	//-----------------------------------------------------

	public void HardReset()
	{
		Reset();
		CurrentSlot.item = 0;
	}

	//-----------------------------------------------------

	public void UserSetup(long bonus_)
	{
		if (!Locked)
		{
			_loading.SetActive(true);
			_activeDiv.SetActive(false);

			// CurrentSlot.item only changes after the request succeeds and the image has loaded.
			// If the request fails, the slot goes back to active with its old content.
			Singleton<ServerAPIMng>.Instance.inventoryEquipRequest.InventoryEquip(delegate(ServerRequestArgs v) {
				if (v.isSuccess)
				{
					SpriteRemoteManager.SetupRemoteSprite(BonusConfigMng.GetBonusConfig(bonus_).imageUrl, delegate(Sprite i, string s) {
						_imageBooster.mainTexture = i.texture;
						_imageBooster.color = _colorNormal;
						CurrentSlot.item = bonus_;
					});
				}
				_loading.SetActive(false);
				_activeDiv.SetActive(true);
			}, Index + 1, bonus_);

			// This loop runs right away, not in the reply, so another slot that holds the same
			// booster is emptied before the server answers.
			foreach (var n in boostersWindowTab.Slots)
			{
				if (n != this)
				{
					if (n.CurrentSlot.item == bonus_)
					{
						n.HardReset();
					}
				}
			}
		}
	}

	//-----------------------------------------------------

	public void OnClick()
	{
		int hero_level = 0;
		
		if (Singleton<Hero>.Instance.GlobalExperience.IsValid)
		{
			hero_level = Singleton<Hero>.Instance.CurrentLevel.Number;
		}

		if (_simpleMode)
		{
			if (hero_level < 2)
			{
				Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.boosterNeedLevel, null);
				return;
			}
			Singleton<UIManager>.Instance.ShowWindow<InventoryWindow>(new InventoryWindowOpenArgs(InventoryWindow.InventoryWindowShowState.Boosters));
			return;
		}
		
		// The tab handles the click first; when OnSlotClicked returns true the click goes no
		// further.
		if (boostersWindowTab.OnSlotClicked (Index))
		{
			return;
		}

		if (Locked)
		{
			// The level check runs before the gold check, so a hero who is below the level sees
			// only the level notification.
			if (hero_level < CurrentSlot.level)
			{
				Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.cannotBuySlotLevel, new object[] { CurrentSlot.level });
				return;
			}

			if (Singleton<Hero>.Instance.CanBuy(CurrentSlot.price))
			{
				Singleton<UIManager>.Instance.ShowPopup<LoadingWindow>();

				Singleton<ServerAPIMng>.Instance.inventoryBuyPocketRequest.InventoryBuyPocket(delegate(ServerRequestArgs v) {
					Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();
					if (v.isSuccess)
					{
						for(int i = 0; i < Singleton<BonusConfigMng>.Instance.SlotConfigs.Count; i++)
						{
							if(Singleton<BonusConfigMng>.Instance.SlotConfigs[i].id == CurrentSlot.id)
							{
								// Setting price and level to 0 in the shared config and rebuilding
								// the container makes this slot unlocked the next time Setup runs.
								Singleton<BonusConfigMng>.Instance.SlotConfigs[i].price = 0;
								Singleton<BonusConfigMng>.Instance.SlotConfigs[i].level = 0;

								boostersWindowTab.SettupSlotContainer();
								break;
							}
						}
					}
				});

			} else
			{
				// With too little gold, a notification is shown and the shop window opens.
				Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.notEnouthGoldCoins, null);
				Singleton<UIManager>.Instance.ShowWindow<ShopWindow>();
			}
		}
	}
	
	//-----------------------------------------------------

	public void SetHandleVisible(bool value)
	{
		_hand.SetActive (value);
	}

	#endregion

}
