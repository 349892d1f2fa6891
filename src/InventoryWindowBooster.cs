/*
 * A draggable booster icon in the boosters tab. SettupItem shows the image, the owned count and
 * the level requirement of one bonus type. A click opens that bonus's info in the parent tab. A
 * drop onto a slot whose name matches the drop surface equips the booster through that slot's
 * UserSetup. If none of that booster are owned, the drop opens the info instead. After any drop
 * the icon returns to the position and scale saved in Start.
 */
using UnityEngine;

public class InventoryWindowBooster : UIDragDropItem
{
	#region Variables public

	private const float _scaledFactor = 1.2f;

	#endregion

	#region Variables private

	private InventoryBoostersTab boostersWindowTab;

	public GameObject _bgLevel;
	public GameObject _bgZero;
	public GameObject _bgFull;
	public UILabel _textCount;
	public UITexture _imageBooster;
	public UILabel _textLevel;

	#endregion
	
	#region Variables DragDro

	private Vector3 _originalPosition;
	private Vector3 _draggOffset;
	private bool _draggedTrigger = false;
	private Vector3 _originalScale;

	#endregion

	#region Variables inner

	private bool _needLevel;
	private BonusConfigMng.BonusConfigType _currentType;

	#endregion

	#region Methods base engine
	
	protected override void Start()
	{
		base.Start();

		_originalPosition = transform.localPosition;
		_originalScale = transform.localScale;
	}
	
	/// <summary>
	/// Must be called before any click or drop, because both go through boostersWindowTab.
	/// </summary>
	public void Init(InventoryBoostersTab parent)
	{
		boostersWindowTab = parent;
	}

	//-----------------------------------------------------

	public void SettupItem(BonusConfigMng.BonusConfigType type_)
	{
		_currentType = type_;

		int hero_level = 0;

		if (Singleton<Hero>.Instance.GlobalExperience.IsValid)
		{
			hero_level = Singleton<Hero>.Instance.CurrentLevel.Number;
		}

		// While the hero's experience is not valid the level counts as 0, so any minLevel above 0
		// counts as not reached.
		_needLevel = (hero_level < type_.minLevel);
		
		SpriteRemoteManager.SetupRemoteSprite(type_.imageUrl, delegate(Sprite v, string s) {
			_imageBooster.mainTexture = v.texture;
		});
		
		int bonus_cnt = 0;
		if (Singleton<BonusConfigMng>.Instance.BonusAmounts.ContainsKey(type_._type))
		{
			bonus_cnt = Singleton<BonusConfigMng>.Instance.BonusAmounts[type_._type];
		}

		// Below the required level the count is hidden when none are owned. At or above that level
		// a zero count still shows as "#0".
		if (_needLevel)
		{
			if (bonus_cnt > 0)
			{
				_textCount.text = string.Format ("#{0}", bonus_cnt);
			} else
			{
				_textCount.text = string.Empty;
			}
		} else
		{
			_textCount.text = string.Format ("#{0}", bonus_cnt);
		}

		_bgZero.SetActive (bonus_cnt == 0);
		_bgFull.SetActive (bonus_cnt > 0);

		LangStorage.Translate("[inventoryWindow_bonusLevel]", delegate(string v) {
			_textLevel.text = v.Replace("#n", string.Format("{0}", type_.minLevel));
		});

		// The level banner shows only when the level is not reached and no boosters of this type
		// are owned.
		_bgLevel.SetActive(_needLevel && bonus_cnt == 0);
	}

	//-----------------------------------------------------

	public void OnClick()
	{
		if (_draggedTrigger)
		{
			_draggedTrigger = false;
			return;
		}
		
		boostersWindowTab.SettupBonusInfo (_currentType);
	}

	//-----------------------------------------------------

	protected override void OnDragDropRelease(GameObject surface)
	{
		if (surface != null)
		{
			Debug.Log (surface.name);
		}

		foreach (var v in boostersWindowTab.Slots)
		{
			// Slots are matched by GameObject name. The break means only the first slot with the
			// surface's name is used.
			if (surface != null && v.gameObject.name == surface.name)
			{
				int bonus_cnt = 0;
				if (Singleton<BonusConfigMng>.Instance.BonusAmounts.ContainsKey(_currentType._type))
				{
					bonus_cnt = Singleton<BonusConfigMng>.Instance.BonusAmounts[_currentType._type];
				}

				// Dropping a booster the player has none of opens its info and leaves the slot
				// unchanged.
				if (bonus_cnt == 0)
				{
					boostersWindowTab.SettupBonusInfo (_currentType);
				} else
				{
					v.UserSetup (_currentType._type);
				}

				break;
			}
		}

		// Scale and position are restored for every drop, including drops onto no surface or a
		// surface that is not a slot.
		transform.localScale = _originalScale;
		transform.localPosition = _originalPosition;
		
		base.OnDragDropRelease(surface);
	}

	#endregion

	#region Methods Utils

	//-----------------------------------------------------

	private Vector2 GetTappCoords()
	{
		return Input.GetTouch(0).position;
	}

	//-----------------------------------------------------

	private Vector2 GetRealCoord(Vector3 r)
	{
		return (Vector2)Singleton<MainUICamera>.Instance.Camera.ScreenToWorldPoint(r);
	}

	#endregion
}
