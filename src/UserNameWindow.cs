/*
 * Lets the player rename themselves. Showing loads the current name and resets the colors, error
 * text and layout. Save stores the name and closes only when the name is non-empty, while Close
 * tries the same save but hides the window either way. The container is raised while the input has
 * focus, and the buy button only shows a not-implemented notice.
 */
using UnityEngine;

public class UserNameWindow : BaseWindow {
  [SerializeField]
  UIButton _btnClose;

  [SerializeField]
  UIButton _btnSave;

  [SerializeField]
  UIButton _btnBuy;

  [SerializeField]
  UIInput _input;

  [SerializeField]
  UILabel _labelName;

  [SerializeField]
  UILabel _labelFixName;

  [SerializeField]
  UILabel _labelError;

  [SerializeField]
  Transform _container;

  [SerializeField]
  Color _colorNameError;

  [SerializeField]
  Color _colorNameNormal;
  bool _selectedHandled;
  readonly Vector3 _selectedPosition = new Vector3(0, 250, 0);

  protected override void OnShow(BaseWindowOpenArgs args_) {
    SubscribeToEvent(_btnBuy, _btnBuy.onClick, OnButtonBuy);
    SubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
    SubscribeToEvent(_btnSave, _btnSave.onClick, OnButtonSave);
    LoadName();
    LoadFixedPrice();
    NameLabelToColor(true);
    _container.transform.localPosition = Vector3.zero;
    _selectedHandled = false;
    _labelError.text = string.Empty;
  }

  protected override void OnHide() {
    UnSubscribeToEvent(_btnBuy, _btnBuy.onClick, OnButtonBuy);
    UnSubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
    UnSubscribeToEvent(_btnSave, _btnSave.onClick, OnButtonSave);
  }

  void OnButtonClose() {
    SaveName();
    Singleton<UIManager>.Instance.HideWindow<UserNameWindow>();
  }

  void NameLabelToColor(bool normal) {
    _input.activeTextColor = normal ? _colorNameNormal : _colorNameError;
    _input.caretColor = normal ? _colorNameNormal : _colorNameError;
    _input.defaultColor = normal ? _colorNameNormal : _colorNameError;
    _labelFixName.color = normal ? _colorNameNormal : _colorNameError;
  }

  void LoadFixedPrice() {
    _labelFixName.text = string.Format("Зафиксировать(Скоро)");
  }

  void OnButtonBuy() {
    Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.featureNotImplemented);
  }

  void OnButtonSave() {
    if (SaveName()) Singleton<UIManager>.Instance.HideWindow<UserNameWindow>();
  }

  bool SaveName() {
    // The check reads the label text. An empty name keeps the window open with an error, and a
    // non-empty one passes through CensorMng.Censore before it is stored.
    if (string.IsNullOrEmpty(_labelName.text)) {
      _labelError.text = "Имя не может быть пустым";

      return false;
    }

    Singleton<PlayerModelManager>.Instance.userInfoModel.SetUserName(CensorMng.Censore(_labelName.text));

    return true;
  }

  void LoadName() {
    _input.defaultText = Singleton<PlayerModelManager>.Instance.userInfoModel.userName;
    _labelName.text = Singleton<PlayerModelManager>.Instance.userInfoModel.userName;
  }

  void Update() {
    // _selectedHandled makes this edge-triggered: the container moves 250 units up once when focus
    // arrives and back once when it leaves, not every frame.
    if (_input.isSelected && !_selectedHandled) {
      _selectedHandled = true;
      _container.transform.localPosition = _selectedPosition;
    } else if (!_input.isSelected && _selectedHandled) {
      _selectedHandled = false;
      _container.transform.localPosition = Vector3.zero;
    }
  }
}
