/*
 * Runs the swipeable tutorial window. A strip of slides moves horizontally by a fixed step per
 * slide, page dots and description objects track the current slide, and animator clips show or
 * hide extra buttons on certain slides. Show stores the time, keeps an optional callback and
 * resets to slide 0. Swiping right on the last slide closes the window and hands control to that
 * callback or to the start window. Swipes are ignored while a slide animation runs, and
 * CanShowTime limits how often the tutorial is shown, using the static last shown time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialWindowController : Singleton<TutorialWindowController> {

    /// <summary>
    /// Strip x offset per slide: for example, slide 2 sits at -1800.
    /// </summary>
    private const int _paddingSlide = -900;

    public List<GameObject> _desc = new List<GameObject>();
    public List<Image> _dots = new List<Image>();

    public Sprite _dotSelected;
    public Sprite _dotNormal;

    public Animator _animator;
    private readonly int _windowShow = Animator.StringToHash("ShowWindow");
    private readonly int _windowHide = Animator.StringToHash("HideWindow");
    private readonly int _showDevideButton = Animator.StringToHash("ShowDevideButton");
    private readonly int _hideDevideButton = Animator.StringToHash("HideDevideButton");
    private readonly int _showEjectButton = Animator.StringToHash("ShowEjectButton");
    private readonly int _hideEjectButton = Animator.StringToHash("HideEjectButton");

    public int _maxSlide;

    public GameObject _lenta;
    int _currentSlide;
    bool _blockSwipe;

    // Window active toggle timeout values
    const float _iWinActiveTimeout = 0.3f;
    float _iWinActiveTimeRemaining = _iWinActiveTimeout;
    bool _iWinActiveActive = true;


    private static double _lastShownTime;
    /// <summary>
    /// Static, so one pending callback is shared; OnClose calls it once and then clears it.
    /// </summary>
    static Action<bool> callback_ = null;

    public void SelectDot(int i) {
        foreach (var dot__ in _dots) {
            dot__.sprite = _dotNormal;
        }
        // i must be a valid index into _dots, just as _currentSlide must be valid for _desc in
        // UpdateDesc.
        _dots[i].sprite = _dotSelected;
    }

    public void UpdateDesc() {
        foreach (var desc__ in _desc) {
            desc__.SetActive(false);
        }
        _desc[_currentSlide].SetActive(true);
    }

    void ResetSlide() {
        _blockSwipe = false;
        _currentSlide = 0;
        _lenta.transform.localPosition = Vector3.zero;
        SelectDot(0);
        UpdateDesc();
    }

    public void OnLeftSwipe() {
        if (!_blockSwipe) {
            if (_currentSlide == 0) {
                return;
            }

            _currentSlide--;
            if (_currentSlide < 0) {
                _currentSlide = 0;
            }
            StartCoroutine(AnimateSlideCourutine(
                _lenta.transform.localPosition.x,
                _paddingSlide * _currentSlide)
                );

            // Going back, reaching slide 1 shows the divide button, reaching 0 hides it, and
            // reaching 2 hides the eject button.
            switch (_currentSlide) {
                case 1:
                    _animator.Play(_showDevideButton, 0, 0.00001f);
                    break;
                case 0:
                    _animator.Play(_hideDevideButton, 0, 0.00001f);
                    break;
                case 2:
                    _animator.Play(_hideEjectButton, 0, 0.00001f);
                    break;
                default:
                    break;
            }
        }
    }

    public void OnRightSwipe() {
        // A right swipe on the last slide, when no animation is running, closes the tutorial
        // instead of moving.
        if (_currentSlide >= _maxSlide - 1 && !_blockSwipe) {
            OnClose();
            return;
        }

        if (!_blockSwipe) {
            if (_currentSlide >= _maxSlide - 1) {
                return;
            }

            _currentSlide++;
            if (_currentSlide >= _maxSlide) {
                _currentSlide = _maxSlide - 1;
            }
            StartCoroutine(AnimateSlideCourutine(
                _lenta.transform.localPosition.x,
                _paddingSlide * _currentSlide)
                );

            // Going forward, slide 1 shows the divide button, 2 hides it and 3 shows the eject
            // button.
            switch (_currentSlide) {
                case 1:
                    _animator.Play(_showDevideButton, 0, 0.00001f);
                    break;
                case 2:
                    _animator.Play(_hideDevideButton, 0, 0.00001f);
                    break;
                case 3:
                    _animator.Play(_showEjectButton, 0, 0.00001f);
                    break;
                default:
                    break;
            }
        }
    }

    IEnumerator AnimateSlideCourutine(float from_, float to_) {
        Singleton<TutorialDescController>.Instance.PlayAnimation();
        SelectDot(_currentSlide);
        // Cleared only at the end of this coroutine, so both swipe handlers ignore input until the
        // strip has arrived.
        _blockSwipe = true;

        float step = Time.fixedDeltaTime;
        float t = 0;
        float time = 0.4f;

        while (t <= time) {
            t += step;
            // The factor 2.5 makes t = 0.4 cover the full distance; for example, moving from 0 to
            // -900, the strip is at -450 when t is 0.2.
            float delta = from_ + (to_ - from_) * t * 2.5f;
            _lenta.transform.localPosition = new Vector3(delta, 0, 0);
            yield return new WaitForFixedUpdate();
        }

        // Snaps to the exact target, since the stepped t rarely lands exactly on 0.4.
        _lenta.transform.localPosition = new Vector3(to_, 0, 0);
        _blockSwipe = false;
    }

    public void ToInitState() {
        _animator.Play(_windowHide, 0, 1f);
    }

    public void Show(Action<bool> call_) {
        _lastShownTime = PlayerProfile.GetCurrentTime();
        callback_ = call_;
        ResetSlide();
        _animator.Play(_windowShow, 0, 0.00001f);
    }

    public void Hide() {
        _animator.Play(_windowHide, 0, 0.00001f);
    }

    public bool IsWinActive() {
        return gameObject.activeInHierarchy;
    }

    private void FixedUpdate() {
        LifeCycleFixedUpdate();
    }

    public void DisableDelayed() {
        if (gameObject.GetActive()) {
            _iWinActiveTimeRemaining = _iWinActiveTimeout;
            _iWinActiveActive = false;
        }
    }

    public void Enable() {
        _iWinActiveActive = true;
        gameObject.SetActive(true);
    }

    private void LifeCycleFixedUpdate() {
        if (_iWinActiveActive == false) {
            _iWinActiveTimeRemaining -= Time.fixedDeltaTime;
            if (_iWinActiveTimeRemaining <= 0) {
                gameObject.SetActive(false);
                _iWinActiveActive = true;
            }
        }
    }

    public void OnClose() {
        Hide();
        if (callback_ != null) {
            callback_(true);
        }
        else {
            UIManager.Instance.ShowWindow<StartGameWindow>();
        }
        callback_ = null;
    }

    public bool CanShowTime() {
        // Measured from the last Show; _lastShownTime starts at 0, so the first check compares the
        // raw current time against 180.
        return (PlayerProfile.GetCurrentTime() - _lastShownTime) >= 3 * 60; // 3 mins
    }

}
