/*
 * Shows a window that offers to double the coins just earned. On show it copies the hero's round
 * coins, experience and level into Config, fills the labels and animates an experience bar from
 * its position before the gain to the current one. The Take button shows a loading popup and
 * starts a VK invite. The invite callback grants the coins through a salted server request only on
 * success, then always hides the popup and closes the window. Button handlers subscribed in OnShow
 * are removed in OnHide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DoubleCoinsWindow : BaseWindow
{
    /// <summary>
    /// Clip-offset range of the progress panels: an offset of FILL_START shows an empty bar and
    /// FILL_START + FILL_SIZE (480) shows a full one.
    /// </summary>
    private const float FILL_SIZE = 960;
    private const float FILL_START = -480;

    [SerializeField] UIButton _btnClose;
    [SerializeField] UIButton _btnTake;
    [SerializeField] UIButton _btnNextNoCoins;
    [SerializeField] UIPanel _progressPrev;
    [SerializeField] UIPanel _progressCurr;
    [SerializeField] UILabel _textExpPerGame;
    [SerializeField] UILabel _textPrevLevel;
    [SerializeField] UILabel _textNextLevel;
	[SerializeField] UILabel _textCoinForGame;
	[SerializeField] UILabel _textDoubleCoins;
    [SerializeField] UILabel _textProgressExp;
    [SerializeField] List<GameObject> _listDivHasCoins;
    [SerializeField] List<GameObject> _listDivNoCoins;

    /// <summary>
    /// Snapshot rebuilt on each show. OnShow and UserInvitedForDoubleCoins both read it, so the
    /// coins granted are the ones displayed.
    /// </summary>
    private DoubleCoinsWindowConfig Config;

    protected override void OnShow(BaseWindowOpenArgs args)
    {
        SubscribeToEvent(_btnNextNoCoins, _btnNextNoCoins.onClick, OnButtonClose);
        SubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
        SubscribeToEvent(_btnTake, _btnTake.onClick, OnButtonTake);

        // Must run before the label code below, which reads Config.
        ConfigurateDoubleCoinsWindow();

        _textExpPerGame.text = string.Format( "+{0}", Config._expForGame );
		_textCoinForGame.text = string.Format( "{0}", Config._coinsForGame );
		_textDoubleCoins.text = string.Format( "+{0}", Config._coinsForGame );
        _textPrevLevel.text = string.Format( "[{0}]", Config._prevLevel );
        _textNextLevel.text = string.Format( "[{0}]", Config._nextLevel );
        _textProgressExp.text = string.Format( "{0}/{1}", Config._progressCurr, Config._progressMax );

        // Experience held before this round's gain. For example, 10 current and 3 gained gives 7,
        // which places the previous bar at -480 + 7/20*960 = -144 when the max is 20.
        int diff = Config._progressCurr - Config._expForGame;
        // The previous bar starts empty when the levels are not consecutive or the gain exceeds
        // current experience. With a zero max the offset is left as it was, which avoids a
        // division by zero.
        if( (Config._prevLevel + 1 != Config._nextLevel) || (diff < 0) )
        {
            _progressPrev.clipOffset = new Vector2( FILL_START, 0f );
        }
        else
        {
            if( Config._progressMax != 0 )
            {
                _progressPrev.clipOffset = new Vector2( FILL_START + ((float)diff / (float)Config._progressMax) * FILL_SIZE, 0f );
            }
        }

        // The current bar starts where the previous one ends, so the animation shows only the
        // gain.
        _progressCurr.clipOffset = new Vector2( _progressPrev.clipOffset.x, 0f );

        if( Config._progressMax != 0 )
        {
            // Target offset. For example, 10 of 20 gives -480 + 0.5*960 = 0, the midpoint of the
            // bar.
            float progress = FILL_START + ((float)Config._progressCurr / (float)Config._progressMax) * FILL_SIZE;
            StartCoroutine( AnimateProgressCourutine( _progressCurr.clipOffset.x, progress ) );
        }

        // The has-coins group shows only for a positive amount and the no-coins group only for
        // exactly zero, so a negative amount hides both.
        for( int i = 0; i < _listDivHasCoins.Count; i++ )
        {
            NGUITools.SetActive( _listDivHasCoins[i], Config._coinsForGame > 0 );
        }
		
        for( int i = 0; i < _listDivNoCoins.Count; i++ )
        {
            NGUITools.SetActive( _listDivNoCoins[i], Config._coinsForGame == 0 );
        }
    }

    protected override void OnHide()
    {
        UnSubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
        UnSubscribeToEvent(_btnTake, _btnTake.onClick, OnButtonTake);
        UnSubscribeToEvent(_btnNextNoCoins, _btnNextNoCoins.onClick, OnButtonClose);
    }

    void OnButtonClose()
    {
        UIManager.Instance.HideWindow<DoubleCoinsWindow>(false);
    }

    /// <summary>
    /// The loading popup stays up until UserInvitedForDoubleCoins hides it.
    /// </summary>
    void OnButtonTake()
    {
        UIManager.Instance.ShowPopup<LoadingWindow>( null );

        VKShareMng.InviteUserForDoubleCoins( UserInvitedForDoubleCoins );
    }

    /// <summary>
    /// Moves the current bar's offset linearly from from_ to to_, advancing t by the fixed time
    /// step once per fixed update. With a 0.02 s step this takes about 50 steps, roughly one
    /// second.
    /// </summary>
    private IEnumerator AnimateProgressCourutine(float from_, float to_)
    {
        float step = Time.fixedDeltaTime;
        float t = 0.0f;
        
        while( t <= 1.0f )
        { 
            t += step;
            float delta = from_ + ((to_ - from_) * t);
            
            _progressCurr.clipOffset = new Vector2( delta, 0f );
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Copies the hero's state into Config. Round money defaults to 0 when RoundMoney is not valid,
    /// and the next level is the current level plus one.
    /// </summary>
    private void ConfigurateDoubleCoinsWindow()
    {
        Hero hero = Hero.Instance;
        
        ChangableProperty<int> expr = hero.LocalExperience;
        ChangableProperty<int> erinc = hero.GameRoundExperience;
        ExpLevel lvl = hero.CurrentLevel;
        
        int money = 0;
        
        if( hero.RoundMoney.IsValid )
        {
            money = hero.RoundMoney.GetValue();
        }

        Config = new DoubleCoinsWindowConfig( money, erinc.GetValue(), lvl.Number, lvl.Number + 1, expr.GetValue(), lvl.MaxLocalExp );
    }

    /// <summary>
    /// Coins are granted and the show time recorded only when r_ is true. The popup is hidden and
    /// the window closed in both cases.
    /// </summary>
    private void UserInvitedForDoubleCoins( bool r_ )
    {
        if( r_ )
        {
            HandleDoubleCoins( Config._coinsForGame );

            PlayerProfile.AddSocialDoubleCoinsShowdTime();
        }

        UIManager.Instance.HidePopup<LoadingWindow>();
        OnButtonClose();
    }

    /// <summary>
    /// Fetches a salt first, then sends the add-coins request tagged "double_coins" from the salt
    /// callback. Its null callback means the outcome is not handled here.
    /// </summary>
    private void HandleDoubleCoins( int coinsToAdd_ )
    {
        ServerAPIMng.Instance.getSaltRequest.GetSalt( salt =>
            {
                ServerAPIMng.Instance.addCoinsRequest.RequestAddCoins( coinsToAdd_, "double_coins", salt.salt, null );
            }
        );
    }


    /// <summary>
    /// Value snapshot of the six figures the window shows. Because it is a struct, assigning it
    /// copies every field.
    /// </summary>
    public struct DoubleCoinsWindowConfig
    {
        public int _coinsForGame;
        public int _expForGame;
        public int _prevLevel;
        public int _nextLevel;
        public int _progressCurr;
        public int _progressMax;

        /// <summary>
        /// Fills the struct without reading game state. Coins come from Random.Range(1, 10), which
        /// for ints yields 1 to 9, and the other fields get fixed values.
        /// </summary>
        public DoubleCoinsWindowConfig(bool random)
        {
            _coinsForGame = UnityEngine.Random.Range( 1, 10 );
            _expForGame = 3;
            UnityEngine.Random.Range( 1, 10 );
            _prevLevel = 2;
            UnityEngine.Random.Range( 1, 10 );
            _nextLevel = 3;
            UnityEngine.Random.Range( 1, 10 );
            _progressCurr = 10;
            UnityEngine.Random.Range( 1, 10 );
            _progressMax = 20;
            UnityEngine.Random.Range( 1, 10 );
        }

        public DoubleCoinsWindowConfig(int coinsForGame_, int expForGame_, int prevLevel_, int nextLevel_, int progressCurr_, int progressMax_ )
        {
            _coinsForGame = coinsForGame_;
            _expForGame = expForGame_;
            _prevLevel = prevLevel_;
            _nextLevel = nextLevel_;
            _progressCurr = progressCurr_;
            _progressMax = progressMax_;
        }
    }

}
