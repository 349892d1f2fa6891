/*
 * Lists the server rooms from the player model in a grid. It inserts a city header item whenever a
 * room's geoCity differs from the previous header, and recycles all items when the window hides.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChooseServerRoomWindow : BaseWindow
{
	[SerializeField] private UIButton closeButton;
	[SerializeField] private GameObject _scrollItemPrefab;
	[SerializeField] private UIGrid _scrollContent;
	[SerializeField] private List<ServerRoomSelectWindowItem> _scrollItems = new List<ServerRoomSelectWindowItem>();

	protected override void OnShow(BaseWindowOpenArgs args)
	{
		SubscribeToEvent(closeButton, closeButton.onClick, OnCloseButton);
		string tmpCity = string.Empty;
		for (int i = 0; i < PlayerModelManager.Instance.serverRoomsModel.rooms.Count; i++)
		{
			GameObject itemGo = _scrollItemPrefab.Spawn(_scrollContent.transform);
			itemGo.transform.localScale = new Vector3(1f, 1f, 1f);
			itemGo.transform.localPosition = new Vector3(0, 0, 0);
			ServerRoomSelectWindowItem item = itemGo.GetComponent<ServerRoomSelectWindowItem>();
			// When the city changes, this item becomes the header, and i-- makes the loop handle
			// the same room again, this time as a room entry. For example, rooms A and B in one
			// city and C in another give header, A, B, header, C.
			if (tmpCity != PlayerModelManager.Instance.serverRoomsModel.rooms[i].geoCity)
			{
				tmpCity = PlayerModelManager.Instance.serverRoomsModel.rooms[i].geoCity;
				item.SetupWithCity(tmpCity);
				i--;
			}
			else
			{
				item.Setup(PlayerModelManager.Instance.serverRoomsModel.rooms[i].id);
			}
			_scrollItems.Add(item);
		}
		_scrollContent.enabled = true;
	}

	protected override void OnHide()
	{
		UnSubscribeToEvent(closeButton, closeButton.onClick, OnCloseButton);
		foreach (ServerRoomSelectWindowItem item in _scrollItems)
		{
			item.Recycle();
		}
		_scrollItems.Clear();
	}

	public void OnCloseButton()
	{
		UIManager.Instance.HideWindow<ChooseServerRoomWindow>(false);
	}
}
