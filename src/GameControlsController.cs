/*
 * Shows and hides the in-game control panel by playing Animator states. The _hided flag makes
 * repeated show or hide calls do nothing. OnStartShow and OnStartHide forward to
 * TalkButtonController's window.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameControlsController : Singleton<GameControlsController>
{
    public Image _ejectBtnImage;
    public Image _devideBtnImage;

    public static bool CanEject = false;
    public static bool CanDevide = false;

    bool _hided = false;

    public Animator _animator;
    int _windowShowInstant = Animator.StringToHash("ShowControlsInstant");
    int _windowShow = Animator.StringToHash("ShowControls");
    int _windowHide = Animator.StringToHash("HideControls");

    public void ToInitState()
    {
        _hided = true;
        // Normalized time 1 jumps straight to the hide state's last frame, so the initial state is
        // hidden without animating.
        _animator.Play(_windowHide, 0, 1);
        TalkButtonController.Instance.ToInitState();
    }

    public void ShowControls(bool instant = false)
    {
        if (!_hided)
        {
            return;
        }
        _hided = false;
        if (!instant)
        {
            _animator.Play(_windowShow, 0, 0.0001f);
        }
        else
        {
            _animator.Play(_windowShowInstant, 0, 0.0001f);
        }
    }

    public void HideControls()
    {
        if (_hided)
        {
            return;
        }
        _hided = true;
        _animator.Play(_windowHide, 0, 0.0001f);
    }

    public void OnStartHide()
    {
        TalkButtonController.Instance.HideWindow();
    }

    public void OnStartShow()
    {
        TalkButtonController.Instance.ShowWindow();
    }
}
