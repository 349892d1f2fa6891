/*
 * A booster slot that uses Text labels for price and level and follows the same Setup, hit-test
 * and equip flow as InventoryWindowSlot. It differs in four ways: the previous-slot check reads
 * BonusConfigMng's shared SlotConfigs, equipping does not clear the booster from other slots, a
 * purchase only updates the config with no loading popup and no rebuild, and with too little gold
 * it opens the shop without a notification.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryWindowSlotItem: MonoBehaviour
{
	#region Variables constant private

	const int _boundingSize = 140;
	
	#endregion

	#region Variables

	public bool _simpleMode = false;
	public int Index;

	private Rect _boundingRect;
	public GameObject _activeDiv;
	public GameObject _lockedDiv;
	public GameObject _levelDiv;
	public GameObject _priceDiv;
	public Text _textPrice;
	public Text _textLevel;
	public UITexture _imageBooster;
	public GameObject _hand;
	public GameObject _loading;

	public bool Locked = false;

	/// <summary>
	/// OnShow clears this flag so the next IfPointOnItem call rebuilds the rect from the slot's
	/// current position.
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

	private void InitPositons()
	{
		if (!_positionInited)
		{
			var pos1 = transform.position;
			// With the size at 140, the rect starts 70 units left of and below the slot's centre.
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

		// A slot with a price shows its locked object; a slot with no price shows its active
		// object, even if the level requirement is not met.
		_lockedDiv.SetActive (slot_.price > 0);
		_activeDiv.SetActive (slot_.price <= 0);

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
		
		// Locked is set only here, so it keeps this value until Setup runs again.
		Locked = slot_.price > 0 || hero_level < slot_.level;
		if (!_simpleMode)
		{
			_priceDiv.SetActive (slot_.price > 0);
			// This reads SlotConfigs by position, so Index must match the slot's place in that
			// list. For example, if configs 0 and 1 both have a price, slot 1 hides its price and
			// level.
			if (Index > 0 && Singleton<BonusConfigMng>.Instance.SlotConfigs[Index-1].price > 0)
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

			// The image and CurrentSlot.item update only after a successful reply and a loaded
			// sprite. The loading object is hidden again on success and on failure.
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

		// In simple mode, a hero below level 2 gets only a notification; otherwise the boosters
		// inventory window opens.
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

		if (Locked)
		{
			// The level check comes first, so a hero who is too low never reaches the gold check.
			if (hero_level < CurrentSlot.level)
			{
				Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.cannotBuySlotLevel, new object[] { CurrentSlot.level });
				return;
			}

			if (Singleton<Hero>.Instance.CanBuy(CurrentSlot.price))
			{
				// A successful purchase changes only the config's price and level. This slot's
				// Locked value and what it shows stay as they are until Setup is called again.
				Singleton<ServerAPIMng>.Instance.inventoryBuyPocketRequest.InventoryBuyPocket(delegate(ServerRequestArgs v) {
					if (v.isSuccess)
					{
						for(int i = 0; i < Singleton<BonusConfigMng>.Instance.SlotConfigs.Count; i++)
						{
							if(Singleton<BonusConfigMng>.Instance.SlotConfigs[i].id == CurrentSlot.id)
							{
								Singleton<BonusConfigMng>.Instance.SlotConfigs[i].price = 0;
								Singleton<BonusConfigMng>.Instance.SlotConfigs[i].level = 0;

								break;
							}
						}
					}
				});

			} else
			{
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
