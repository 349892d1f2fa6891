/*
 * Shows the end-of-round window offering doubled coins, using level and experience values from the
 * static Config. Show fills the texts and progress bars from Config, then animates the current bar
 * from the previous level's fill up to the current one. OnNext runs the social invite and, on
 * success, grants doubled coins before closing. Closing always hands over to the result window.
 * The object is deactivated by the same delayed countdown used by the other windows.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EndGameDoubleCoinsController : Singleton<EndGameDoubleCoinsController>
{
    public struct WindowConfig
    {
        public int _coinsForGame;
        public int _expForGame;
        public int _prevLevel;
        public int _nextLevel;
        public int _progressCurr;
        public int _progressMax;

        /// <summary>
        /// Int Random.Range excludes the upper bound, so the random values fall in 1..9.
        /// </summary>
        public WindowConfig(bool random)
        {
            _coinsForGame = UnityEngine.Random.Range(1, 10);
            _expForGame = 2;
            _prevLevel = 1;
            _nextLevel = 2;

            _progressCurr = UnityEngine.Random.Range(1, 10);
            _progressMax = UnityEngine.Random.Range(1, 10);
        }

        public WindowConfig(int coinsForGame_, int expForGame_, int prevLevel_, int nextLevel_, int progressCurr_, int progressMax_)
        {
            _coinsForGame = coinsForGame_;
            _expForGame = expForGame_;
            _prevLevel = prevLevel_;
            _nextLevel = nextLevel_;
            _progressCurr = progressCurr_;
            _progressMax = progressMax_;
        }
    }

    /// <summary>
    /// Holds the values the next Show displays; callers replace it before Show.
    /// </summary>
    public static WindowConfig Config = new WindowConfig(true);

    public Animator _animator;
    public Text _textExpPerGame;
    public Text _textPrevLevel;
    public Text _textNextLevel;
    public Text _textCoinForGamel;
    public Text _textDoubleCoins;
    public Text _textProgressExp;
    public Image _progressPrev;
    public Image _progressCurr;

    private int _windowShow = Animator.StringToHash("ShowWindow");
    private int _windowHide = Animator.StringToHash("HideWindow");

    public bool CanShow()
    {
        return true;
    }

    void OnShow()
    {
        _textExpPerGame.text = string.Format("+{0}", Config._expForGame);
        _textCoinForGamel.text = string.Format("{0}", Config._coinsForGame);
        // Shows the doubled amount, e.g. 4 coins displays "+8".
        _textDoubleCoins.text = string.Format("+{0}", Config._coinsForGame * 2);
        _textPrevLevel.text = string.Format("[{0}]", Config._prevLevel);
        _textNextLevel.text = string.Format("[{0}]", Config._nextLevel);
        _textProgressExp.text = string.Format("{0}/{1}", Config._progressCurr, Config._progressMax);

        // Progress before this game's experience: current 7 with 2 gained and max 10 gives 5, so
        // the previous bar fills to 0.5.
        int prog = Config._progressCurr - Config._expForGame;
        // Unless the level steps up by exactly one and the earlier progress is not negative, the
        // previous bar shows empty.
        if (Config._prevLevel + 1 != Config._nextLevel || prog < 0)
        {
            _progressPrev.fillAmount = 0;
        }
        else
        {
            if(Config._progressMax != 0)
            {
                _progressPrev.fillAmount = (float)prog / (float)Config._progressMax;
            }
        }

        // The current bar starts from the previous fill; if max is 0, the previous fill is left
        // untouched and no animation runs.
        _progressCurr.fillAmount = _progressPrev.fillAmount;
        if (Config._progressMax != 0)
        {
            // Continuing the example, the current bar then animates from 0.5 to 0.7.
            float currSmooth = (float)Config._progressCurr / (float)Config._progressMax;
            StartCoroutine(AnimateProgressCourutine(_progressCurr.fillAmount, currSmooth));
        }
    }

    IEnumerator AnimateProgressCourutine(float from_, float to_)
    {
        // t grows by one fixed step per fixed update, so the animation spans about one second of
        // fixed time whatever the step size.
        float step = Time.fixedDeltaTime;
        float t = 0;
        while(t <= 1)
        {
            t += step;
            float delta = from_ + (to_ - from_) * t;
            _progressCurr.fillAmount = delta;
            yield return new WaitForFixedUpdate();
        }
    }

    public void OnClose()
    {
        Hide();
        Singleton<SocialInviteManager>.Instance.ShowResultWindow();
    }

    public void OnNext()
    {
        SocialInviteManager.InviteUserForDoubleCoins((bool v) => {
            if (v)
            {
                SocialInviteManager.HandleDoubleCoins(Config._coinsForGame);
                PlayerProfile.AddSocialDoubleCoinsShowdTime();
            }
            // Closes whether or not the invite succeeded; coins and the shown-time are recorded
            // only on success.
            OnClose();
        });
    }

    public void ToInitState()
    {
        _animator.Play(_windowHide, 0, 1);
    }

    public void Show()
    {
        OnShow();
        _animator.Play(_windowShow, 0, 0.00001f);
    }

    public void Hide()
    {
        _animator.Play(_windowHide, 0, 0.00001f);
    }

    const float _iWinActiveTimeout = .3f;
    float _iWinActiveTimeRemaining = _iWinActiveTimeout;
    bool _iWinActiveActive = true;

    public bool IsWinActive()
    {
        return gameObject.activeInHierarchy;
    }

    void FixedUpdate()
    {
        LifeCycleFixedUpdate();
    }

    public void DisableDelayed()
    {
        // Arms the 0.3 countdown only when the object is active; Enable clears it again.
        if (gameObject.GetActive())
        {
            _iWinActiveTimeRemaining = _iWinActiveTimeout;
            _iWinActiveActive = false;
        }
    }

    public void Enable()
    {
        _iWinActiveActive = true;
        gameObject.SetActive(true);
    }

    void LifeCycleFixedUpdate()
    {
        if (!_iWinActiveActive)
        {
            _iWinActiveTimeRemaining -= Time.fixedDeltaTime;
            if (_iWinActiveTimeRemaining <= 0)
            {
                // Deactivates the object once the time runs out and disarms the countdown so it
                // fires only once.
                gameObject.SetActive(false);
                _iWinActiveActive = true;
            }
        }
    }

    public void DebugT1()
    {
        UIManager.Instance.ShowWindow<DoubleCoinsWindow>();
    }
}
