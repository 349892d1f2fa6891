/*
 * Runs automated play on a countdown timer while Enabled is true. Each time the countdown reaches
 * zero, a three-step state machine acts: start names the player and tries to start a round, then
 * moves to play. Play writes a random screen point into the static BotInputVector and may press
 * divide or eject. OnFinishGame moves to restart, which reopens the start window and loops back to
 * start.
 */
using UnityEngine;

public class BotMng : Singleton<BotMng>
{
    enum State
    {
        restart,
        start,
        play,
    }

    State _state;

    public bool Enabled = true;

    float _nextHandleTime = 2.0f;

    public static Vector2 BotInputVector = Vector2.zero;

    void Start()
    {
        // Overrides the 2-second field default, so the first round begins 3 seconds after startup.
        _nextHandleTime = 3.0f;
        _state = State.start;
    }

    void Update()
    {
        if (!Enabled)
        {
            return;
        }
        _nextHandleTime -= Time.deltaTime;

        if (_nextHandleTime <= 0.0f)
        {
            switch (_state)
            {
                case State.restart:
                    RestartGame();
                    _nextHandleTime = 2.0f;
                    _state = State.start;
                    break;

                case State.start:
                    StartGame();
                    _nextHandleTime = 2.0f;
                    _state = State.play;
                    break;

                case State.play:
                    // The next move comes 1 to 5 seconds later.
                    _nextHandleTime = Random.Range(1.0f, 5.0f);
                    BotInputVector = new Vector2(Random.Range(0.0f, Screen.width), Random.Range(0.0f, Screen.height));

                    // Integer Random.Range(0, 2) returns 0 or 1, so each button has an even
                    // chance, and both may fire in the same step.
                    if (Random.Range(0, 2) == 0)
                    {
                        Singleton<SimplePlayerInput>.Instance.OnDivideButtonClicked();
                    }
                    if (Random.Range(0, 2) == 0)
                    {
                        Singleton<SimplePlayerInput>.Instance.OnEjectButtonClicked();
                    }
                    break;
            }
        }
    }

    void StartGame()
    {
        Singleton<StartGameWindowController>.Instance.GenerateRandomPlayerName();
        Singleton<LifeCycleManager>.Instance.TryStartRound();
    }

    void RestartGame()
    {
        Singleton<UIManager>.Instance.ShowWindow<StartGameWindow>();
    }

    public void OnFinishGame()
    {
        // While disabled, the state stays unchanged.
        if (Enabled)
        {
            _nextHandleTime = 3.0f;
            _state = State.restart;
        }
    }
}
