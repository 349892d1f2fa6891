/*
 * Shows a window with the experience gained, a level bar animated from its position before the
 * gain to the current one, and the image of a chest taken from the player's chest models. On show
 * it copies hero data into Config, fills the labels, clears the chest texture and requests the
 * chest image remotely, so the image appears only once the download callback runs. The Take button
 * shows a loading popup and starts a VK invite. Whatever the invite's result, its callback hides
 * the popup and closes the window, and no reward is granted here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

 public class EndRoundChestWindow : BaseWindow
{
    private const float FILL_SIZE = 960;
    private const float FILL_START = -480;

    [SerializeField] UIButton _btnClose;
    [SerializeField] UIButton _btnTake;
    [SerializeField] UIPanel _progressPrev;
    [SerializeField] UIPanel _progressCurr;
    [SerializeField] UILabel _textExpPerGame;
    [SerializeField] UILabel _textPrevLevel;
    [SerializeField] UILabel _textNextLevel;
	[SerializeField] UILabel _textProgressExp;
	[SerializeField] UITexture _texttureChest;


    /// <summary>
    /// Rebuilt on every show by ConfigurateEndRoundChestWindow. Its _model is null when there are
    /// no chests.
    /// </summary>
    private EndRoundChestWindowConfig Config;

    protected override void OnShow(BaseWindowOpenArgs args)
    {
        SubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
        SubscribeToEvent(_btnTake, _btnTake.onClick, OnButtonTake);

        ConfigurateEndRoundChestWindow();

		// Cleared so an image from an earlier show is not seen while the new one downloads, or at
		// all when there is no chest.
		_texttureChest.mainTexture = null;
        _textExpPerGame.text = string.Format( "+{0}", Config._expForGame );
        _textPrevLevel.text = string.Format( "[{0}]", Config._prevLevel );
        _textNextLevel.text = string.Format( "[{0}]", Config._nextLevel );
		_textProgressExp.text = string.Format( "{0}/{1}", Config._progressCurr, Config._progressMax );

        // With 10 of 20 and 3 gained, the previous bar sits at -480 + 7/20*960 = -144 and the
        // current bar animates from there to 0.
        int diff = Config._progressCurr - Config._expForGame;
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

        _progressCurr.clipOffset = new Vector2( _progressPrev.clipOffset.x, 0f );

        if( Config._progressMax != 0 )
        {
            float progress = FILL_START + ((float)Config._progressCurr / (float)Config._progressMax) * FILL_SIZE;
            StartCoroutine( AnimateProgressCourutine( _progressCurr.clipOffset.x, progress ) );
        }

		// The image is requested only when a chest model exists. SettupChestTexture applies it
		// once the sprite arrives.
		if(Config._model != null)
		{
			SpriteRemoteManager.SetupRemoteSprite( Config._model.image_small, SettupChestTexture );
		}
    }

    protected override void OnHide()
    {
        UnSubscribeToEvent(_btnClose, _btnClose.onClick, OnButtonClose);
        UnSubscribeToEvent(_btnTake, _btnTake.onClick, OnButtonTake);
    }

	/// <summary>
	/// Callback for the remote sprite. The url argument is not used, and fixedAspect keeps the
	/// chest image's proportions.
	/// </summary>
	private void SettupChestTexture(Sprite s,string url)
	{
		_texttureChest.mainTexture = s.texture;
        _texttureChest.fixedAspect = true;
	}

    void OnButtonClose()
	{
        UIManager.Instance.HideWindow<EndRoundChestWindow>(false);
    }

    void OnButtonTake()
    {
        UIManager.Instance.ShowPopup<LoadingWindow>( null );

        VKShareMng.InviteUserForDoubleCoins( UserInvitedForDoubleCoins );
    }

    /// <summary>
    /// Moves the current bar's offset linearly, adding Time.fixedDeltaTime to t once per fixed
    /// update until t passes 1.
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

    private void ConfigurateEndRoundChestWindow()
    {
        Hero hero = Hero.Instance;
        
        ChangableProperty<int> expr = hero.LocalExperience;
        ChangableProperty<int> erinc = hero.GameRoundExperience;
        ExpLevel lvl = hero.CurrentLevel;

		ChestModel _model = null;
        
		// Takes the last entry in the chests dictionary's enumeration order through
		// ElementAt(Count - 1). A null or empty collection leaves _model null.
		if( Singleton<PlayerModelManager>.Instance.chestsModel.chests != null && Singleton<PlayerModelManager>.Instance.chestsModel.chests.Count > 0 )
		{
			int _maxKey = Singleton<PlayerModelManager>.Instance.chestsModel.chests.Count - 1;
			_model = Singleton<PlayerModelManager>.Instance.chestsModel.chests.Values.ElementAt(_maxKey);
		}
        Config = new EndRoundChestWindowConfig( erinc.GetValue(), lvl.Number, lvl.Number + 1, expr.GetValue(), lvl.MaxLocalExp, _model );
    }

    /// <summary>
    /// The invite result r_ is ignored: the popup is hidden and the window closed either way.
    /// </summary>
    private void UserInvitedForDoubleCoins( bool r_ )
    {
        UIManager.Instance.HidePopup<LoadingWindow>();
        OnButtonClose();
    }


    public struct EndRoundChestWindowConfig
    {
        public int _expForGame;
        public int _prevLevel;
        public int _nextLevel;
        public int _progressCurr;
        public int _progressMax;
        public ChestModel _model;

        /// <summary>
        /// Builds a config from Random.Range(1, 10) values, each from 1 to 9, with no chest and no
        /// link to game state.
        /// </summary>
        public EndRoundChestWindowConfig(bool random)
        {
			_model = null;
			
            _expForGame = UnityEngine.Random.Range( 1, 10 );
            _prevLevel = UnityEngine.Random.Range( 1, 10 );
            _nextLevel = UnityEngine.Random.Range( 1, 10 );
            _progressCurr = UnityEngine.Random.Range( 1, 10 );
            _progressMax = UnityEngine.Random.Range( 1, 10 );
        }

		public EndRoundChestWindowConfig(int expForGame_, int prevLevel_, int nextLevel_, int progressCurr_, int progressMax_, ChestModel model_)
        {
            _expForGame = expForGame_;
            _prevLevel = prevLevel_;
            _nextLevel = nextLevel_;
            _progressCurr = progressCurr_;
            _progressMax = progressMax_;
			_model = model_;
        }
    }

}
