/*
 * Runs a yes/no confirmation for interrupting a round, with the static CurrentType selecting the
 * behavior. Showing it hides the round controls and moves the game state to the lobby. No restores
 * both and hides the window. Yes shows an ad and, once the ad call reports back, opens the start
 * window, tries to finish the round and hides. DisableDelayed also resets CurrentType to none.
 */
using UnityEngine;

public class YesNoWindowController : Singleton<YesNoWindowController> {

    public static UIManager.YesNoType CurrentType = UIManager.YesNoType.none;

    public Animator _animator;

    int _windowShow = Animator.StringToHash("ShowWindow");
    int _windowHide = Animator.StringToHash("HideWindow");

    // Window active toggle timeout values
    const float _iWinActiveTimeout = 0.3f;
    float _iWinActiveTimeRemaining = _iWinActiveTimeout;
    bool _iWinActiveActive = true;

    public void ToInitState() {
        _animator.Play(_windowHide, 0, 1f);
    }

    public void HideYesNoWindow() {
        _animator.Play(_windowHide, 0, 0.00001f);
    }

    public void OnYesButton() {
        // For any type other than interruptRound, Yes does nothing and the window stays open.
        if (CurrentType == UIManager.YesNoType.interruptRound) {

            // All three steps wait for the ad callback and run whether or not the ad was shown.
            Singleton<AdsManager>.Instance.HandleAdsShow((bool shown) => {
                UIManager.Instance.ShowWindow<StartGameWindow>();
                Singleton<LifeCycleManager>.Instance.TryFinishRound();
                HideYesNoWindow();
            });
        }
    }

    public void OnNoButton() {
        if (CurrentType == UIManager.YesNoType.interruptRound) {
            // Reverses ShowInteraptRoundWindow: the controls come back and the state returns to
            // gameRound.
            Singleton<RoundControls>.Instance.HandleShow(true);
            LifeCycleManager.Instance.State = LifeCycleManager.GameState.gameRound;
        }

        HideYesNoWindow();
    }

    public void ShowInteraptRoundWindow() {
        _animator.Play(_windowShow, 0, 0.00001f);
        Singleton<RoundControls>.Instance.HandleHide();
        LifeCycleManager.Instance.State = LifeCycleManager.GameState.gameLobby;
    }

    public bool IsWinActive() {
        return gameObject.activeInHierarchy;
    }

    private void FixedUpdate() {
        LifeCycleFixedUpdate();
    }

    public void DisableDelayed() {
        CurrentType = UIManager.YesNoType.none;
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
        UIManager.Instance.ShowWindow<StopRoundWindow>();
    }

}
