/*
 * Confirmation shown when a round is interrupted: showing it switches the game to lobby state and
 * hides the round controls. No restores both and closes. Yes runs the ad flow first, then closes
 * the window and tries to finish the round whatever the ad result.
 */
using UnityEngine;

public class StopRoundWindow : BaseWindow {
  [SerializeField]
  UIButton _btnYes;

  [SerializeField]
  UIButton _btnNo;

  protected override void OnShow(BaseWindowOpenArgs args) {
    Singleton<LifeCycleManager>.Instance.State = LifeCycleManager.GameState.gameLobby;
    Singleton<RoundControls>.Instance.HandleHide();
    SubscribeToEvent(_btnYes, _btnYes.onClick, OnButtonYes);
    SubscribeToEvent(_btnNo, _btnNo.onClick, OnButtonNo);
  }

  protected override void OnHide() {
    UnSubscribeToEvent(_btnYes, _btnYes.onClick, OnButtonYes);
    UnSubscribeToEvent(_btnNo, _btnNo.onClick, OnButtonNo);
  }

  void OnButtonYes() {
    Singleton<AdsManager>.Instance.HandleAdsShow(OnAdsShown);
  }

  void OnButtonNo() {
    Singleton<RoundControls>.Instance.HandleShow(true);
    Singleton<LifeCycleManager>.Instance.State = LifeCycleManager.GameState.gameRound;
    Singleton<UIManager>.Instance.HideWindow<StopRoundWindow>(true);
  }

  void OnAdsShown(bool result) {
    Singleton<UIManager>.Instance.HideWindow<StopRoundWindow>(true);
    Singleton<LifeCycleManager>.Instance.TryFinishRound();
  }
}
