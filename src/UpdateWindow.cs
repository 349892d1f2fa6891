/*
 * Update prompt that cannot be closed; its single button, subscribed once in Start, opens the
 * Android store page from the app config.
 */
using UnityEngine;

public class UpdateWindow : BaseWindow {
  [SerializeField]
  UIButton _btnStore;

  void Start() {
    SubscribeToEvent(_btnStore, _btnStore.onClick, OnButtonUpdate);
  }

  protected override void OnShow(BaseWindowOpenArgs args_) {
    Unclosable = true;
  }

  protected override void OnHide() {
  }

  void OnButtonUpdate() {
    Application.OpenURL(Singleton<AppConfigManager>.Instance.GetAndroidMarketPage());
  }
}
