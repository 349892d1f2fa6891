/*
 * Prompts the player about a hat. Either button closes the prompt, and the hat button also opens
 * the inventory on its hats tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class NeedHatWindow : BaseWindow
{
	[SerializeField]
	private UIButton _btnClose;
	
	[SerializeField]
	private UIButton _btnHat;

	protected override void OnShow(BaseWindowOpenArgs args)
	{
		SubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
		SubscribeToEvent(_btnHat, _btnHat.onClick, OnButtonHat);
	}

	protected override void OnHide()
	{
        UnSubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
        UnSubscribeToEvent(_btnHat, _btnHat.onClick, OnButtonHat);
    }
	
	private void OnButtonClose()
	{
		UIManager.Instance.HideWindow<NeedHatWindow>();
	}

	private void OnButtonHat()
	{
        // This window is hidden first, then curOpenedWindow is checked: an inventory that is
        // already open is only switched to the hats state; otherwise a new inventory window opens
        // with hats args.
        UIManager.Instance.HideWindow<NeedHatWindow>();
		if (UIManager.Instance.curOpenedWindow is InventoryWindow) 
			((InventoryWindow)UIManager.Instance.curOpenedWindow).ChangeState(InventoryWindow.InventoryWindowShowState.Hats);
		else
			UIManager.Instance.ShowWindow<InventoryWindow>(new InventoryWindowOpenArgs(InventoryWindow.InventoryWindowShowState.Hats));
    }
}
