/*
 * Runs the pre-game window where the player picks a nickname and an avatar, sees level, experience
 * and coins, and chooses whether to start with extra mass. The avatar list and the selected index
 * are static, so CurrentAvatar and CurrentAvatarId can be read without the instance once Awake has
 * filled the list. The play button either starts a round through LifeCycleManager or, for a locked
 * avatar, routes to the VIP window, the inventory or a level notice. While shown, the window
 * listens to Hero experience and money changes and refreshes its texts and lock state; both hide
 * paths remove those listeners. A fixed-step countdown disables the object 0.4 seconds after
 * DisableDelayed.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using PlayerProperties;

public class StartGameWindowController : Singleton<StartGameWindowController>, IUIWindow
{
    /// <summary>
    /// OnNickNameEdited removes every character of the name that is not in this set; the leading
    /// space keeps spaces allowed.
    /// </summary>
    private const string mask = " АаБбВвГгДдЕеЁёЖжЗзИиЙйКкЛлМмНнОоПпРрСсТтУуФфХхЦцЧчШшЩщЪъЫыЬьЭэЮюЯяAaBbCcDdEeFfGgHhIiJjKkLlMmNnOoPpQqRrSsTtUuVvWwXxYyZz1234567890!@#$%^&*()_+\"№;%:?\\/.,<>'[]{}-=~";

    public Text _progressTextCoins;
	public Text _progressTextLevel;
	public Text _progressTextExp;
	public Image _progressImageFill;
	public Color _playColorNormal;
	public Color _playColorLocked;
	public Image _playImage;
	public Text _playButton;
	
	/// <summary>
	/// Set and cleared through SetShowindAnimationFlagTrue and SetShowindAnimationFlagFalse; while
	/// true, the navigation, swipe, start and locked-animation handlers return early.
	/// </summary>
	bool _showingAnimationRunning = false;
	private CanvasGroup _canvasGroup;


	//List with possible player names if player leaves his empty
	//
	public List<string> _predefinedNickNames = new List<string>();

	/// <summary>
	/// Static and shared by all callers; CurrentSkinIndex must stay within this list's bounds for
	/// CurrentAvatar to work.
	/// </summary>
	protected static List<AvatarManager.AvatarInfo> _avatarsForChoose;
	protected static int CurrentSkinIndex = 0;

	public static string CurrentNickname {
		get { 
			return Singleton<StartGameWindowController>.Instance.TryGetNickName();
		}
	}

	public static AvatarManager.AvatarInfo CurrentAvatar {
		get {
			return _avatarsForChoose[CurrentSkinIndex];
		}
	}

	public static int CurrentAvatarId {
		get {
			return CurrentAvatar.AvatarId;
		}
	}


    //Images of current and next skins
    //
    public Image _skinMainImage;
    public Image _skinBufferImage;
    public Image _loadingImage;

	public GameObject _lockedInfoObject;
	public Text _lockedInfoText;

    private Color _skinColor = Color.white;

    //Name texts
    //
    public Animator _animator;

	public Text _textBufferName;
	public InputField _textMainName;

    private int _swipeLeft = Animator.StringToHash("SwipeAvatarLeft");
    private int _swipeRight = Animator.StringToHash("SwipeAvatarRight");

    private int _windowShow = Animator.StringToHash("ShowWindow");
    private int _windowHideFast = Animator.StringToHash("HideWindowFast");
    private int _windowHide = Animator.StringToHash("HideWindow");
    private int _avatarLocked = Animator.StringToHash("AvatarLocked");

    public CustomUIText _mainButtonLabel;
    public CustomUIText _loadingButtonLabel;
    public CustomUIText _labelStartWithMass200;
    public CustomUIText _labelStartWithMass400;

    public Toggle _toggleStartWithMass;

    public static bool NeedToShowTutorial = false;

    public void OnSettingButton() {
		// Each navigation button is ignored during the show animation, then opens its window and
		// hides this one with the instant hide.
		if (_showingAnimationRunning) {
			return;
		}

        UIManager.Instance.ShowWindow<SettingWindow>();
		UIManager.Instance.HideWindow<StartGameWindow> (true);
    }

	public void OnVipVButton() {
		
		if (_showingAnimationRunning) {
			return;
		}

		UIManager.Instance.ShowWindow<VipWindow>();
		UIManager.Instance.HideWindow<StartGameWindow> (true);
		
	}

    public void OnTutorialButton()
    {
		if (_showingAnimationRunning) {
			return;
		}
		
        UIManager.Instance.ShowWindow<TutorialWindow>();
		UIManager.Instance.HideWindow<StartGameWindow> (true);
    }

    public void OnShopButton() {

		if (_showingAnimationRunning) {
			return;
		}

        UIManager.Instance.ShowWindow<ShopWindow>();
		UIManager.Instance.HideWindow<StartGameWindow> (true);
    }

	public void OnFreeCoins() {

		if (_showingAnimationRunning) {
			return;
		}
		
		UIManager.Instance.ShowWindow<FreeCoinsWindow>();
		UIManager.Instance.HideWindow<StartGameWindow> (true);
	}

    private void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
		_avatarsForChoose = Singleton<AvatarManager>.Instance.AvatarsForStartGameWindow;
    }

    private void Start()
    {
        // ShowWindow recomputes this colour, using a default when ServerGuid is 0.
        _skinColor = MicrobeSkinManager.GetPlayerColor(PhotonNetwork.player.ServerGuid);

		SetupSkinSpites ();
    }

    private string TryGetNickName() 
    {
		// An empty field means nothing was typed, so the buffer text, a random predefined name,
		// becomes the nickname.
		if (_textMainName.text.Length != 0) {
			return _textMainName.text;
		}

		return _textBufferName.text;
    }

    public void OnSkinLeftSwipe() 
    {
		if (_showingAnimationRunning) {
			return;
		}

        // The main image is reset to the current avatar before the index moves, so the swipe
        // animates from the old avatar to the buffer showing the new one.
        SetupSkinSpites();
        CurrentSkinIndex--;

		bool repeatEddit;
		do {
			repeatEddit = false;
			
			// Wraps to the last avatar: from index 0 with five avatars, the index becomes 4. After
			// a wrap the loop runs once more, and the index is then in range.
			if (CurrentSkinIndex < 0) {
				CurrentSkinIndex = _avatarsForChoose.Count - 1;
				repeatEddit = true;
			}
			
		} while (repeatEddit);

        SetupBufferImage(CurrentSkinIndex);
        _animator.Play(_swipeLeft, 0, 0.001f);

		UpdateAvatarInfoState ();
    }

    public void OnSkinRightSwipe() 
    {
		if (_showingAnimationRunning) {
			return;
		}

        SetupSkinSpites();

        CurrentSkinIndex++;

		bool repeatEddit;
		do {
			repeatEddit = false;

			// Wraps past the end back to the first avatar; index 4 of five becomes 0.
			if (CurrentSkinIndex >= _avatarsForChoose.Count) {
				CurrentSkinIndex = 0;
				repeatEddit = true;
			}

		} while (repeatEddit);

        SetupBufferImage(CurrentSkinIndex);
        _animator.Play(_swipeRight, 0, 0.001f);

		UpdateAvatarInfoState ();
    }

	public void SetupMassToggle ()
	{
		// If mass 400 is allowed, its label shows and the toggle is forced on; otherwise the mass
		// 200 label shows and the toggle follows VIP status. GetStartParams later reads which
		// label is visible.
		var isValid = PlayerProfile.CanStartWithMass400;
		
		_labelStartWithMass200.gameObject.SetActive (!isValid);
		_labelStartWithMass400.gameObject.SetActive (isValid);

		if (isValid) {
			_toggleStartWithMass.isOn = true;
		} else {
			_toggleStartWithMass.isOn = Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipActive();
		}
	}

    public void OnStartGameButtonPressed() 
    {
		if (_showingAnimationRunning) {
			return;
		}

		// сначала ask push
		var isAskPushShown = AppConfigManager.Instance.NotificationWindowCanShow ();

		// The push-permission popup takes priority, and this press does not start the round.
		if (isAskPushShown) {
			UIManager.Instance.ShowPopup<NotificationWindow> (new BaseWindowOpenArgsCloseCallback (null));
			return;
		}

		// A locked avatar is checked in order: VIP need, then purchase, then level; a lock meeting
		// none of these does nothing.
		if (_avatarsForChoose [CurrentSkinIndex].Pack.IsLocked) {
			// Opens the VIP window when the pack is VIP-only or mass 200 is selected without
			// active VIP.
			if (SettupVipRequed () || _avatarsForChoose [CurrentSkinIndex].Pack.IsVip) {
				OnVipVButton ();
			} else if (_avatarsForChoose [CurrentSkinIndex].Pack.NeedToBePurchased ()) {
				UIManager.Instance.HideWindow<StartGameWindow> (true); // блокируем экран и беспокоим пользователя моделью покупки (если она есть)
				UIManager.Instance.ShowWindow<InventoryWindow> (new InventoryWindowOpenArgs (InventoryWindow.InventoryWindowShowState.Avatars));
			} else if (_avatarsForChoose [CurrentSkinIndex].Pack.NeedHigherLevel ()) {
				UIManager.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.notEnoughLevel);
			}
		} else {
			GetStartParams (); // stores the mass toggle in PlayerProfile, which the round start reads
			Singleton<LifeCycleManager>.Instance.TryStartRound ();
		}
    }

	private bool SettupVipRequed ()
	{
		// True when the toggle is on, the mass 200 label is visible and VIP is inactive; the call
		// also writes the toggle state to PlayerProfile through GetStartParams.
		return GetStartParams ().startWithMass200 && !Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipActive();
	}

	public void UpdateAvatarInfoState() 
	{
		// Run after swipes, toggle changes and every experience or coin change, because lock state
		// and level requirements can change with them.
		if (SettupVipRequed() || _avatarsForChoose [CurrentSkinIndex].Pack.IsLocked) {
			SetupAvatarIsLockedState();
		} else {
			SetupAvatarIsNotLcoekedState();		
		}
	}

	private void SetupAvatarIsNotLcoekedState()
	{
		_lockedInfoObject.SetActive (false);
		_playImage.color = _playColorNormal;
		LangStorage.Translate ("[startGameWindow_btnPlay]", v => {
			_playButton.text = v;
		});
	}

	private void SetupAvatarIsLockedState()
	{
		_lockedInfoObject.SetActive (true);
		_playImage.color = _playColorLocked;
		
		// Uses the same order as the start button: VIP, then purchase, then level.
		if (SettupVipRequed() || _avatarsForChoose [CurrentSkinIndex].Pack.IsVip) {
			LangStorage.Translate ("[startGameWindow_playButton_needVip]", v => {
				_playButton.text = v;
			});
			
			LangStorage.Translate ("[avatarPack_customVip]", v => {
				_lockedInfoText.text = v;
			});
		} else if (_avatarsForChoose [CurrentSkinIndex].Pack.NeedToBePurchased ()) {
			LangStorage.Translate ("[startGameWindow_playButton_needAvatar]", v => {
				_playButton.text = v;
			});
			
			LangStorage.Translate (_avatarsForChoose [CurrentSkinIndex].Pack.Name, v => {
				_lockedInfoText.text = v;
			});
		} else if (_avatarsForChoose [CurrentSkinIndex].Pack.NeedHigherLevel ()) {
			LangStorage.Translate ("[startGameWindow_playButton_needLvl]", v => {
				// The #level token becomes the pack's MinLevel, so a MinLevel of 5 turns "#level"
				// into "5".
				_playButton.text = v.Replace ("#level", string.Format ("{0}", _avatarsForChoose [CurrentSkinIndex].Pack.MinLevel));
			});
			
			LangStorage.Translate ("[avatarPack_customLevel]", v => {
				_lockedInfoText.text = v.Replace ("#level", string.Format ("{0}", _avatarsForChoose [CurrentSkinIndex].Pack.MinLevel));
			});
		}
	}

	public static ServerSyncManager.StartGameParams GetStartParams() 
	{
		var result = new ServerSyncManager.StartGameParams();

		// Every call stores the toggle state, including the checks made by SettupVipRequed and
		// OnToggle.
		PlayerProfile.StartWithBigMass = Singleton<StartGameWindowController>.Instance._toggleStartWithMass.isOn;

		// With the toggle on, the visible label picks the mode: a visible mass 200 label gives
		// startWithMass200, otherwise startWithMass400. With the toggle off, both are false.
		if (Singleton<StartGameWindowController>.Instance._toggleStartWithMass.isOn) {
			result.startWithMass200 = Singleton<StartGameWindowController> .Instance._labelStartWithMass200.gameObject.GetActive();
			result.startWithMass400 = !result.startWithMass200;
		} else {
			result.startWithMass200 = false;
			result.startWithMass400 = false;
		}

		return result;
	}


    private void SetupSkinSpites() 
    {
        SetupMainImage(CurrentSkinIndex);
        SetupBufferImage(CurrentSkinIndex);
    }

    private void SetupNickName() 
    {
		string name = PlayerProfile.GetLastPlayerName ();

		// The stored last name fills the field and a random predefined name fills the buffer,
		// which TryGetNickName uses if the field is empty.
		_textMainName.text = name;
		_textBufferName.text = GetRandomPredefinedName();

    }

	private string GetRandomPredefinedName() 
	{
		// Unity's integer Random.Range excludes its maximum, so the index falls in 0 to Count-1.
		int index = UnityEngine.Random.Range (0, _predefinedNickNames.Count);
		return _predefinedNickNames [index];
	}

    private void SetupBufferImage(int i) 
    {
        _skinBufferImage.color = _skinColor;
        // The avatar texture goes into the material's _BaseTex slot, while the tint is the player
        // colour set in Start or ShowWindow.
        _skinBufferImage.material.SetTexture("_BaseTex", _avatarsForChoose[i].Texture);
    }

	public void OnToggle() 
	{
		UpdateAvatarInfoState ();

		// Opens the VIP window as soon as the toggle is on with mass 200 selected and no active
		// VIP.
		if (GetStartParams ().startWithMass200 && !Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipActive() && _toggleStartWithMass.isOn) {
			OnVipVButton ();
		}
	}

    private void SetupMainImage(int i) 
    {
        _skinMainImage.color = _skinColor;
        _skinMainImage.material.SetTexture("_BaseTex", _avatarsForChoose[i].Texture);
    }

    /// <summary>
    /// Called at the end of the swipe animation so the main image shows the avatar the buffer
    /// displayed.
    /// </summary>
    public void OnSwipeAnimationDone() {
        SetupMainImage(CurrentSkinIndex);
    }

	public void AnimateLockedAvatar() {

		// Animator View не инициализируется, не можем играть анимацию.
		if (_showingAnimationRunning) {
			return;
		}

		_animator.Play(_avatarLocked, 0, 0.0001f);
	}

    public void ShowLoadingState() 
    {
        _loadingImage.gameObject.SetActive(true);
        _loadingButtonLabel.gameObject.SetActive(true);
        _mainButtonLabel.gameObject.SetActive(false);
    }

    public void HideLoadingState() 
    {
        _loadingImage.gameObject.SetActive(false);
        _loadingButtonLabel.gameObject.SetActive(false);
        _mainButtonLabel.gameObject.SetActive(true);
    }

    public void GenerateRandomPlayerName()
    {
		_textMainName.text = string.Empty;
		_textBufferName.text = GetRandomPredefinedName();
    }


	public void SetupNickName(string name)
	{
		_textMainName.text = name;
		_textBufferName.text = name;
	}

    public void ToInitState() 
    {
		_canvasGroup.blocksRaycasts = false;

       // Normalized time 1 jumps to the end of the hide clip, so the window starts hidden without
       // animating.
       _animator.Play(_windowHide, 0, 1);
    }

    public void HideWindow(bool instant = false) 
    {
		// Listeners are removed before hiding, so progress changes stop refreshing a hidden
		// window.
		OnWindowHideProgresshandler ();

		PlayerProfile.SetLastPlayerSkin(CurrentSkinIndex);

		_canvasGroup.blocksRaycasts = false;
        // An instant hide starts the clip at 90 percent, so only its last part plays.
        _animator.Play(_windowHide, 0, instant ? 0.9f : 0.0001f);
    }

    public void HideFastWindow() 
    {
		OnWindowHideProgresshandler ();

		// Unlike HideWindow, the fast hide also saves the current nickname.
		PlayerProfile.SetLastPlayerName(CurrentNickname);
		PlayerProfile.SetLastPlayerSkin(CurrentSkinIndex);
		
		_canvasGroup.blocksRaycasts = false;
        _animator.Play(_windowHideFast, 0, 0.0001f);
    }

    public void ShowWindow() 
    {
		// Pairs with OnWindowHideProgresshandler, which both hide methods call.
		OnWindowShowProgressHandler ();

		SoundMng.OnGameFinished();

        // A ServerGuid of 0 gets the default colour instead of a per-player one.
        _skinColor = PhotonNetwork.player.ServerGuid == 0 ? MicrobeSkinManager.GetDefaultPlayerColor() : MicrobeSkinManager.GetPlayerColor(PhotonNetwork.player.ServerGuid);

        StartGameWindowController.Instance.HideLoadingState();
        SetupNickName();

		// The saved index is used as is, so it must fall within the avatar list or the avatar
		// lookups throw.
		CurrentSkinIndex = PlayerProfile.GetLastPlayerSkin ();
		SetupSkinSpites ();
		UpdateAvatarInfoState ();

		SetupMassToggle ();

		// Input reaches the window only while shown; ToInitState and both hide methods turn
		// raycasts off again.
		_canvasGroup.blocksRaycasts = true;
        _animator.Play(_windowShow, 0, 0.00001f);
    }

    private IEnumerator ShowResetCoroutine() 
    {
        // Waits 1.3 seconds before resetting the local position; it runs only when started with
        // StartCoroutine.
        yield return new WaitForSeconds(1.3f);
        gameObject.transform.localPosition = Vector3.zero;
    }

	//////////////////// LIFE CYCLE STUFF
	private float _iWinActiveTimeout = 0.4f;
	/// <summary>
	/// Matches the timeout: 0.4 seconds, about 20 fixed steps at 0.02 s.
	/// </summary>
	private float _iWinActiveTimeRemaining = 0.4f;
	private bool _iWinActiveActive = true;
	
	void FixedUpdate() 
	{
		LifeCycleFixedUpdate();
	}

	public bool IsWinActive() 
	{
		return gameObject.activeInHierarchy;
	}
	
	public void DisableDelayed() 
	{
		if (gameObject.GetActive()) {
			_iWinActiveTimeRemaining = _iWinActiveTimeout;
			_iWinActiveActive = false;
		}
	}
	
	public void Enable() 
	{
		_iWinActiveActive = true;
		gameObject.SetActive(true);
	}
	
	private void LifeCycleFixedUpdate() {
		if (!_iWinActiveActive) {
			_iWinActiveTimeRemaining = _iWinActiveTimeRemaining - Time.fixedDeltaTime;
			
			if (_iWinActiveTimeRemaining <= 0) {
				gameObject.SetActive(false);
				_iWinActiveActive = true;
			}
		}
	}
	////////////////////


	public void SetShowindAnimationFlagTrue()
	{
		_showingAnimationRunning = true;
		// The nickname fields are refilled from the profile when the show animation starts.
		SetupNickName ();
	}

	public void SetShowindAnimationFlagFalse()
	{
		_showingAnimationRunning = false;
	}

	// ограничения для ввода имени
	public void OnNickNameEdited() 
	{


		var currText = _textMainName.text;
		var valid = true;

		// Remove invalid chars.
		foreach (var k in _textMainName.text) {
			if (!mask.Contains (k.ToString ())) {
				currText = currText.Replace (k.ToString (), string.Empty);
				valid = false;
			}
		}

		// Censoring runs on the stripped text, and any change it makes also marks the name
		// invalid.
		var censoredText = CensorMng.Censore (currText);

		if (!currText.Equals (censoredText)) {
			valid = false;
			currText = censoredText;
		}

		// The field is written only when stripping or censoring changed something.
		if (!valid) {
			_textMainName.text = currText;
		}
	}

	//
	// Animation updates секция

	public void OnWindowShowProgressHandler() {
		Singleton<Hero>.Instance.LocalExperience.AddListenerOnChange (OnLevelExperienceChanged);
		Singleton<Hero>.Instance.TotalMoney.AddListenerOnChange (OnLevelCoinsChanged);
		
		HandleProgressInfo ();
		HandleCoinsInfo ();
	}

	public void OnWindowHideProgresshandler() {
		Singleton<Hero>.Instance.LocalExperience.RemoveListenerOnChange (OnLevelExperienceChanged);
		Singleton<Hero>.Instance.TotalMoney.RemoveListenerOnChange (OnLevelCoinsChanged);
	}

	private void HandleProgressInfo ()
	{
		var levelExpPoints = Singleton<Hero>.Instance.LocalExperience;
			
		if (levelExpPoints.IsValid) {
			LangStorage.Translate ("[startGameWindonw_expInfo]", v => {
				if (Singleton<Hero>.Instance.CurrentLevel != null) {
					var exp = Singleton<Hero>.Instance.CurrentLevel;
					// The #curr and #max tokens take the current and maximum local experience;
					// with 30 of 120, "#curr/#max" becomes "30/120".
					var sourceString = v.Replace ("#curr", string.Format ("{0}", levelExpPoints.GetValue ())).Replace ("#max", string.Format ("{0}", exp.MaxLocalExp));

					if (!Singleton<BotMng>.Instance.Enabled) {
						// Level 1 asks for the tutorial only outside bot mode.
						NeedToShowTutorial = Singleton<Hero>.Instance.CurrentLevel.Number == 1;
					}
						
					_progressTextExp.text = sourceString;
					_progressTextLevel.text = string.Format ("{0}", Singleton<Hero>.Instance.CurrentLevel.Number);

					// Skips the bar when the maximum is zero; with 30 of 120, the bar animates
					// from its current fill to 0.25.
					if (exp.MaxLocalExp != 0) {
						var progressAmount = (float)levelExpPoints.GetValue () / exp.MaxLocalExp;
							
						StartCoroutine (AnimateProgressCourutine (_progressImageFill.fillAmount, progressAmount));
					}
				}
			});
		} else {
			// Until experience data is valid, the bar is emptied and a loading text is shown.
			_progressImageFill.fillAmount = 0f;
			_progressTextLevel.text = string.Empty;
			LangStorage.Translate ("[loading]", v => {
				_progressTextExp.text = v;	
			});
		}
		
	}

	private void HandleCoinsInfo ()
	{
		var playerTotalMoney = Singleton<Hero>.Instance.TotalMoney;
		// Coins are updated only once the money value is valid; until then the previous text
		// stays.
		if (playerTotalMoney.IsValid) {
			_progressTextCoins.text = string.Format ("{0}", StringUtils.CreateNumericStringWithCutback (playerTotalMoney.GetValue (), 3));
		}
	}

	private void OnLevelExperienceChanged(int v) {
		HandleProgressInfo ();
		UpdateAvatarInfoState ();
	}

	private void OnLevelCoinsChanged(int v) {
		HandleCoinsInfo ();
		UpdateAvatarInfoState();
	}

	private IEnumerator AnimateProgressCourutine (float from_, float to_)
	{
		// The fill is linearly interpolated from from_ to to_ as t grows by one fixed step per
		// fixed update, so with a 0.02 s step the animation takes about 50 updates, roughly one
		// second.
		var step = Time.fixedDeltaTime;
		var t = 0f;

		while (t <= 1f) {
			t += step;
			var delta = from_ + (to_ - from_) * t;

			_progressImageFill.fillAmount = delta;

			yield return new WaitForFixedUpdate ();
		}
	}
}
