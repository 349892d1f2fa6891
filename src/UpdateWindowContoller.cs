/*
 * Controls a popup that either prompts for an app update or shows a custom title and text with a
 * single button. ToInitState hides it and saves the labels' current texts as static defaults,
 * which ShowUpdateWindow restores. ToInitState therefore has to run before custom texts are
 * written, or those texts would become the defaults. _customCase decides whether the main button
 * opens the update link or just closes. Hiding and deactivation follow the same animator and
 * delayed-deactivation pattern as the other windows.
 */
using System;
using UnityEngine;

public class UpdateWindowContoller : Singleton<UpdateWindowContoller> {

    public string _iosUpdateLink;
    public string _androidUpdateLink;

    public CustomUIText _lblTitle;
    public CustomUIText _lblText;
    public CustomUIText _lblButton;

    private static string _defaultTitle = string.Empty;
    private static string _defaultText = string.Empty;
    private static string _defaultButton = string.Empty;

    public Animator _animator;
    public string _textButtonCustom = "OK";
    int _windowShow = Animator.StringToHash("ShowWindow");
    int _windowHide = Animator.StringToHash("HideWindow");


    // Window active toggle timeout values
    const float _iWinActiveTimeout = 0.3f;
    float _iWinActiveTimeRemaining = _iWinActiveTimeout;
    bool _iWinActiveActive = true;

    /// <summary>
    /// True after ShowCustomWindow, false after ToInitState or ShowUpdateWindow.
    /// </summary>
    private bool _customCase = false;

    public void ToInitState() {
        _animator.Play(_windowHide, 0, 1f);
        _defaultText = _lblText.text;
        _defaultTitle = _lblTitle.text;
        _defaultButton = _lblButton.text;
        _customCase = false;
    }

    public void OnCloseButton() {
        HideUpdateWindow();
    }

    public void OnDownloadButton() {
        if (_customCase) {
            HideUpdateWindow();
            return;
        }

        // In the update case the button opens the URL and leaves the window showing.
        Application.OpenURL(_androidUpdateLink);
    }

    public void ShowCustomWindow(string title, string text) {
        _customCase = true;
        _lblText.text = text;
        _lblTitle.text = title;
        _lblButton.text = _textButtonCustom;

        _animator.Play(_windowShow, 0, 0.00001f);
    }

    public void ShowUpdateWindow() {
        _customCase = false;
        _lblText.text = _defaultText;
        _lblTitle.text = _defaultTitle;
        _lblButton.text = _defaultButton;

        _animator.Play(_windowShow, 0, 0.00001f);
    }

    public void HideUpdateWindow() {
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

    public void debugT1() {
        UIManager.Instance.ShowWindow<UpdateWindow>();
    }

    public void debugT2() {
        // Random title and text, used to try the custom layout with varying lengths.
        ShowCustomWindow(
            UnityEngine.Random.Range(0, 1000).ToString(),
            UnityEngine.Random.Range(0f, 10000000000f).ToString());
    }

}
