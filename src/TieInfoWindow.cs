/*
 * Information popup whose close and OK buttons both hide it; the handlers are added on show and
 * removed on hide, so repeated showings do not stack them.
 */
using UnityEngine;

public class TieInfoWindow : BaseWindow {
  [SerializeField]
  UIButton _btnClose;

  [SerializeField]
  UIButton _btnOk;

  protected override void OnShow(BaseWindowOpenArgs args_) {
    SubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
    SubscribeToEvent(_btnOk, _btnOk.onClick, OnButtonClose);
  }

  protected override void OnHide() {
    UnSubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
    UnSubscribeToEvent(_btnOk, _btnOk.onClick, OnButtonClose);
  }

  void OnButtonClose() {
    Singleton<UIManager>.Instance.HidePopup<TieInfoWindow>();
  }
}
