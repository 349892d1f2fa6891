/*
 * Controls the round chat panel: a talk button opens smile buttons, and timers close them and
 * bring the panel back. _smileShown means the smile buttons are open. _heroSmileShown means a
 * smile was sent or the buttons closed, and Update then counts down to reshow the panel during a
 * round.
 */
using UnityEngine;

public class TalkButtonController : Singleton<TalkButtonController>
{
    public Animator _animator;
    public int _autoHideTime = 10;
    public int _smileShowTime = 5;

    private int _windowShow = Animator.StringToHash("ShowControlls");
    private int _windowHide = Animator.StringToHash("HideControlls");
    private int _buttonsShow = Animator.StringToHash("ShowButtons");
    private int _buttonsHide = Animator.StringToHash("HideButtons");

    private float _handleTimerAutoHide;
    private float _handleTimerReShow;
    private bool _smileShown;
    private bool _heroSmileShown;

    void Update()
    {
        if (_smileShown)
        {
            // Open buttons close after _autoHideTime seconds through the same toggle a press uses,
            // which also starts the reshow timer.
            _handleTimerAutoHide += Time.deltaTime;

            if (_handleTimerAutoHide > _autoHideTime)
            {
                OnTalkButtonPressed();
                _handleTimerAutoHide = 0.0f;
            }
        }

        if (_heroSmileShown)
        {
            _handleTimerReShow += Time.deltaTime;

            // After _smileShowTime seconds, e.g. 5, the panel is shown again.
            if (_handleTimerReShow > _smileShowTime)
            {
                _heroSmileShown = false;
                _handleTimerReShow = 0.0f;

                ReShowControls();
            }
        }
    }

    public void ToInitState()
    {
        // Normalized time 1 jumps to the end of the hide animation; elsewhere times near 0 play a
        // transition from its start.
        _animator.Play(_windowHide, 0, 1f);

        _smileShown = false;
    }

    public void ShowWindow()
    {
        _animator.Play(_buttonsHide, 0, 1f);
        _animator.Play(_windowShow, 0, 0.000001f);

        _smileShown = false;
        _heroSmileShown = false;
    }

    public void HideWindow()
    {
        _animator.Play(_buttonsHide, 0, 1f);
        _animator.Play(_windowHide, 0, 0.000001f);
        _smileShown = false;
    }

    public void OnTalkButtonPressed()
    {
        // First press opens the smile buttons; the second closes them and starts the reshow
        // countdown.
        if (!_smileShown)
        {
            _smileShown = true;

            _animator.Play(_buttonsShow, 0, 0.000001f);
        }
        else
        {
            _smileShown = false;

            _heroSmileShown = true;
            _handleTimerReShow = 0.0f;

            _animator.Play(_buttonsHide, 0, 0.000001f);
        }
    }

    void ReShowControls()
    {
        if (Singleton<LifeCycleManager>.Instance.State == LifeCycleManager.GameState.gameRound)
        {
            ShowWindow();
        }
    }

    public void OnSmilePressed(int index_)
    {
        // Ignored unless the smile buttons are open; the index is passed to LifeCycleManager.
        if (_smileShown)
        {
            Singleton<LifeCycleManager>.Instance.OnTalkSmilePressed(index_);

            _smileShown = false;

            _heroSmileShown = true;
            _handleTimerReShow = 0.0f;

            _animator.Play(_buttonsHide, 0, 0.000001f);
        }
    }

    /// <summary>
    /// Parameterless wrappers passing fixed indices 1 to 9.
    /// </summary>
    public void OnSmile_1()
    {
        OnSmilePressed(1);
    }

    public void OnSmile_2()
    {
        OnSmilePressed(2);
    }

    public void OnSmile_3()
    {
        OnSmilePressed(3);
    }

    public void OnSmile_4()
    {
        OnSmilePressed(4);
    }

    public void OnSmile_5()
    {
        OnSmilePressed(5);
    }

    public void OnSmile_6()
    {
        OnSmilePressed(6);
    }

    public void OnSmile_7()
    {
        OnSmilePressed(7);
    }

    public void OnSmile_8()
    {
        OnSmilePressed(8);
    }

    public void OnSmile_9()
    {
        OnSmilePressed(9);
    }
}
