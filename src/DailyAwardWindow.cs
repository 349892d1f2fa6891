/*
 * Builds a fixed row of seven day items, with arrow items between them, once in Awake. On each
 * show it marks the days and arrows against the online step from the remote config and wires the
 * close and take buttons. Taking the award sends a server request behind a loading popup and
 * closes the window when the request returns.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyAwardWindow : BaseWindow
{
	[SerializeField] private UIButton _btnClose;
	[SerializeField] private UIButton _btnTake;
	[SerializeField] private GameObject _arrowPrefab;
	[SerializeField] private GameObject _dayPrefab;
	[SerializeField] private UIGrid _itemGrid;
	private List<DailyAwardWindowItem> _dayItems = new List<DailyAwardWindowItem>();
	private List<GameObject> _arrowItems = new List<GameObject>();

	public override void Awake()
	{
		InitializeDayItem(1); InitializeArrowItem();
		InitializeDayItem(2); InitializeArrowItem();
		InitializeDayItem(3); InitializeArrowItem();
		// A null entry after days 4 and 7 keeps _arrowItems at seven entries, so index i refers to
		// the place after day i + 1 even where no arrow is spawned.
		InitializeDayItem(4); _arrowItems.Add(null);
		InitializeDayItem(5); InitializeArrowItem();
		InitializeDayItem(6); InitializeArrowItem();
		InitializeDayItem(7); _arrowItems.Add(null);
		_itemGrid.enabled = true;
		base.Awake();
	}

	private void InitializeDayItem(int day)
	{
		GameObject itemGo = _dayPrefab.Spawn(_itemGrid.transform);
		itemGo.transform.localScale = new Vector3(1f, 1f, 1f);
		DailyAwardWindowItem item = itemGo.GetComponent<DailyAwardWindowItem>();
		item.SetupItemDay(day);
		_dayItems.Add(item);
	}

	private void InitializeArrowItem()
	{
		GameObject itemGo = _arrowPrefab.Spawn(_itemGrid.transform);
		itemGo.transform.localScale = new Vector3(1f, 1f, 1f);
		_arrowItems.Add(itemGo);
	}

	protected override void OnShow(BaseWindowOpenArgs args)
	{
		for (int i = 0; i < _dayItems.Count; i++)
		{
			_dayItems[i].SetupTodayDay(AppConfigManager.Instance.remoteConfig.onlineStep);
		}
		SetupArrowAlpha(AppConfigManager.Instance.remoteConfig.onlineStep);

		SubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
		SubscribeToEvent(_btnTake, _btnTake.onClick, OnButtonTake);
	}

	private void SetupArrowAlpha(int todayDay)
	{
		// Null slots are skipped, so only the five spawned arrows are tinted.
		for (int i = 0; i < _arrowItems.Count; i++)
		{
			if (_arrowItems[i] != null)
			{
				UISprite img = _arrowItems[i].GetComponent<UISprite>();
				// Arrows past today are dimmed. With todayDay 3, the arrows at indices 0 to 2 stay
				// opaque, while those at 4 and 5 get alpha 150.
				img.color = GetColorWithAlpha(img.color, (i + 1 > todayDay) ? 150 : 255);
			}
		}
	}

	private Color GetColorWithAlpha(Color c, float a)
	{
		// Alpha is given on a 0–255 scale and converted to Unity's 0–1 range, so 150 becomes about
		// 0.59.
		c.a = a / 255f;
		return c;
	}

	protected override void OnHide()
	{
		UnSubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
		UnSubscribeToEvent(_btnTake, _btnTake.onClick, OnButtonTake);
	}

	private void OnButtonClose()
	{
		UIManager.Instance.HideWindow<DailyAwardWindow>(false);
	}

	private void OnButtonTake()
	{
		UIManager.Instance.ShowPopup<LoadingWindow>();
		ServerAPIMng.Instance.takeDailyAwardRequest.TakeDailyAward(OnServerAwardTaked);
	}

	private void OnServerAwardTaked(ServerRequestArgs args_)
	{
		UIManager.Instance.HidePopup<LoadingWindow>();
		OnButtonClose();
	}
}
