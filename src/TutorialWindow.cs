/*
 * Paged tutorial in which the _lenta strip slides -900 units per page, the dots follow the current
 * page, and an animator shows or hides button hints by page and direction. Each swipe starts a
 * short slide coroutine that blocks further swipes until it ends. Swiping right from the last of
 * the four pages closes the window instead. A static timestamp set on show lets CanShowTime limit
 * how often the tutorial reappears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialWindow : BaseWindow {
  const string _dotSelected = "tutorial_slider_point_current";
  const string _dotNormal = "tutorial_slider_point";
  const int _maxSlide = 4;
  const int _paddingSlide = -900;

  readonly int _showDevideButton = Animator.StringToHash("ShowDevideButton");
  readonly int _hideDevideButton = Animator.StringToHash("HideDevideButton");
  readonly int _showEjectButton = Animator.StringToHash("ShowEjectButton");
  readonly int _hideEjectButton = Animator.StringToHash("HideEjectButton");

  [SerializeField]
  GameObject _lenta;

  [SerializeField]
  Animator _insideAnimator;

  [SerializeField]
  UIButton closeButton;

  [SerializeField]
  UIButton leftSwipeButton;

  [SerializeField]
  UIButton rightSwipeButton;

  [SerializeField]
  List<GameObject> _desc = new List<GameObject>();

  [SerializeField]
  List<UISprite> _dots = new List<UISprite>();
  int _currentSlide;
  bool _blockSwipe;

  /// <summary>
  /// Static, so it is shared by all instances; it stays 0 until the first showing.
  /// </summary>
  static double _lastShownTime = 0;

  protected override void OnShow(BaseWindowOpenArgs args) {
    SubscribeToEvent(closeButton, closeButton.onClick, OnPressClose);
    SubscribeToEvent(leftSwipeButton, leftSwipeButton.onClick, OnLeftSwipe);
    SubscribeToEvent(rightSwipeButton, rightSwipeButton.onClick, OnRightSwipe);

    _lastShownTime = PlayerProfile.GetCurrentTime();

    ResetSlide();
  }

  protected override void OnHide() {
    UnSubscribeToEvent(closeButton, closeButton.onClick, OnPressClose);
    UnSubscribeToEvent(leftSwipeButton, leftSwipeButton.onClick, OnLeftSwipe);
    UnSubscribeToEvent(rightSwipeButton, rightSwipeButton.onClick, OnRightSwipe);
  }

  public void SelectDot(int i) {
    foreach (UISprite dot in _dots)
      dot.spriteName = _dotNormal;

    _dots[i].spriteName = _dotSelected;
  }

  public void UpdateDesc() {
    foreach (GameObject desc in _desc)
      desc.SetActive(false);

    _desc[_currentSlide].SetActive(true);
  }

  void ResetSlide() {
    _blockSwipe = false;
    _currentSlide = 0;
    _lenta.transform.localPosition = Vector3.zero;
    SelectDot(0);
    UpdateDesc();

    // Playing at normalized time 0.9999 jumps to the end of each hide animation, so both hints
    // start hidden with no visible transition.
    _insideAnimator.Play(_hideDevideButton, 0, 0.9999f);
    _insideAnimator.Play(_hideEjectButton, 0, 0.9999f);
  }

  public void OnLeftSwipe() {
    if (_blockSwipe)
      return;

    if (_currentSlide == 0)
      return;

    _currentSlide--;

    if (_currentSlide < 0)
      _currentSlide = 0;

    StartCoroutine(AnimateSlideCourutine(_lenta.transform.localPosition.x, _paddingSlide * _currentSlide));
    HandleTutorialButtons(true);
  }

  /// <summary>
  /// toLeft tells which page was left. Page 2 reached from 3 hides the eject hint, and reached from
  /// 1 hides the divide hint; pages 1 and 3 always play their show animation.
  /// </summary>
  void HandleTutorialButtons(bool toLeft) {
    switch (_currentSlide) {
      case 0:
        if (toLeft) {
          _insideAnimator.Play(_hideDevideButton, 0, 0.00001f);
        }

        break;
      case 1:
        _insideAnimator.Play(_showDevideButton, 0, 0.00001f);

        break;
      case 2:
        _insideAnimator.Play(toLeft ? _hideEjectButton : _hideDevideButton, 0, 0.00001f);

        break;
      case 3:
        _insideAnimator.Play(_showEjectButton, 0, 0.00001f);

        break;
    }
  }

  public void OnRightSwipe() {
    if (_blockSwipe)
      return;

    _currentSlide++;

    // The index is left at 4 when closing, and ResetSlide sets it back to 0 on the next show.
    if (_currentSlide >= _maxSlide) {
      OnPressClose();

      return;
    }

    if (_currentSlide >= _maxSlide)
      _currentSlide = _maxSlide - 1;

    StartCoroutine(AnimateSlideCourutine(_lenta.transform.localPosition.x, _paddingSlide * _currentSlide));
    HandleTutorialButtons(false);
  }

  void OnPressClose() {
    Singleton<UIManager>.Instance.HideWindow<TutorialWindow>();
  }

  IEnumerator AnimateSlideCourutine(float from_, float to_) {
    Singleton<TutorialDescController>.Instance.PlayAnimation();
    SelectDot(_currentSlide);
    _blockSwipe = true;

    var step = Time.fixedDeltaTime;
    var t = 0.0f;

    // Moves linearly over about 0.4 s of fixed steps, since 2.5*0.4=1; from 0 to -900 with 0.02 s
    // steps, the first frame is at -45. The last pass can overshoot to_, so the position is
    // snapped afterwards.
    while (t <= 0.4f) {
      t += step;
      var delta = from_ + (to_ - from_) * 2.5f * t;
      _lenta.transform.localPosition = new Vector3(delta, 0, 0);
      yield return new WaitForFixedUpdate();
    }

    _lenta.transform.localPosition = new Vector3(to_, 0, 0);
    _blockSwipe = false;
  }

  public static bool CanShowTime() {
    // True once 180 or more units of PlayerProfile.GetCurrentTime have passed since the last
    // showing.
    return PlayerProfile.GetCurrentTime() - _lastShownTime >= 180;
  }
}
