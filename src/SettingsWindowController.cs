/*
 * Drives the settings window: music and sound toggles, the eject-on-double-click option, and a
 * restore-purchases button that reveals a support id once the server login reply arrives. Each
 * toggle writes PlayerProfile first, then SoundMng is reconfigured and the button sprites are
 * redrawn from the stored values. Show hides the support labels and loads the eject toggle from
 * the profile before playing the show animation. The close button hides this window and shows the
 * start window. A fixed-step countdown started by DisableDelayed deactivates the object 0.3
 * seconds later, using the same flag and timer pattern as the other windows.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SettingsWindowController : Singleton<SettingsWindowController> {

	private const float _iWinActiveTimeout = 0.3f;

	public Sprite _musicSpriteOn;
	public Sprite _musicSpriteOff;
	public Sprite _soundSpriteOn;
	public Sprite _soundSpriteOff;
	public Image _musicImage;
	public Image _soundImage;

	public CustomUIText _supportDesc;
	public Text _supportId;

	public Animator _animator;
	
	private int _windowShow = Animator.StringToHash("ShowWindow");   
	private int _windowHide = Animator.StringToHash("HideWindow");   
	
	public void ToInitState() {
		_animator.Play(_windowHide, 0, 1);
	}
	
	void Start () {
		
	}
	
	void Update () {
		
	}

	public void Show() {
		UpdateSoundMusicButtons();

		// The support id stays hidden on each show until a restore request returns a non-empty
		// server user id.
		_supportDesc.gameObject.SetActive(false);
		_supportId.gameObject.SetActive (false);

		_animator.Play(_windowShow, 0, 0.00001f);

		// The toggle is loaded from the profile on every show, so it matches the stored option
		// even if it was changed elsewhere.
		EjectOptionToggle.isOn = PlayerProfile.UseEjectOnDoubleClick;
	}

	public void Hide() {
		_animator.Play(_windowHide, 0, 0.00001f);
	}

	
	//////////////////// LIFE CYCLE STUFF
	private float _iWinActiveTimeRemaining = _iWinActiveTimeout;
	private bool _iWinActiveActive = true;
	
	public bool IsWinActive() {
		return gameObject.activeInHierarchy;
	}
	
	void FixedUpdate() {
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
		if (!_iWinActiveActive) {
			_iWinActiveTimeRemaining = _iWinActiveTimeRemaining - Time.fixedDeltaTime;
			
			if (_iWinActiveTimeRemaining <= 0) {
				gameObject.SetActive(false);
				_iWinActiveActive = true;
			}
		}
	}

	////////////////////

	public Toggle EjectOptionToggle;

	public CustomUIText LoadingRecoverLabel;
	public CustomUIText NormalRecoverLabel;

	public GameObject LoadingImage;

	public void OnRecoverPurchasesButtonClicked() {
		ShowLoading ();

		// Restore is requested first and login info second; the callback always leaves the loading
		// state, whatever the reply holds.
		NativeManager.InnapRestorePurchase ();

		ServerAPIMng.Instance.loginRequest.RequestLoginInfo (delegate(ServerRequestArgs iAmPremium) {
			HideLoading();
			// The support labels appear only when the config holds a non-empty server user id; an
			// empty id leaves them hidden.
			if(Singleton<AppConfigManager>.Instance.serverUserId.Length > 0)
			{
				_supportId.text = Singleton<AppConfigManager>.Instance.serverUserId; 
				_supportDesc.gameObject.SetActive(true);
				_supportId.gameObject.SetActive(true);
			}
		});
	}

	// Loading
	private void ShowLoading()
	{
		LoadingImage.SetActive (true);

		LoadingRecoverLabel.gameObject.SetActive (true);
		NormalRecoverLabel.gameObject.SetActive (false);
	}

	private void HideLoading()
	{
		LoadingImage.SetActive (false);
		
		LoadingRecoverLabel.gameObject.SetActive (false);
		NormalRecoverLabel.gameObject.SetActive (true);
	}

	/// <summary>
	/// Shows the loading state for waitTime seconds, then hides it and closes the window; it runs
	/// only when started with StartCoroutine.
	/// </summary>
	private IEnumerator ShowAndCloseLoading(float waitTime)
	{
		ShowLoading ();

		yield return new WaitForSeconds (waitTime);

		HideLoading ();
		OnCloseButtonClicked ();
	}


	public void OnCloseButtonClicked() 
	{
		UIManager.Instance.HideWindow<SettingWindow> ();
		UIManager.Instance.ShowWindow<StartGameWindow> ();
	}

	public void OnEjectOptionValueChanged(bool value)
	{
		// Reads the toggle's current isOn rather than the passed value.
		PlayerProfile.UseEjectOnDoubleClick = EjectOptionToggle.isOn;
	}

	public void OnMusicButton() {
		// The profile flips before Configure and the sprite refresh, so both see the new setting.
		PlayerProfile.SetMusicToogle ();
		Singleton<SoundMng>.Instance.Configure();
		UpdateSoundMusicButtons ();
	}

	public void OnSoundButton() {
		PlayerProfile.SetSoundToogle ();
		Singleton<SoundMng>.Instance.Configure();
		UpdateSoundMusicButtons ();
	}

	public void UpdateSoundMusicButtons() {
		// Each sprite follows its stored flag, so the icons match the profile after any toggle and
		// on every Show.
		var m = PlayerProfile.GetMusicIsEnabled ();
		var s = PlayerProfile.GetSoundIsEnabled ();
		
		_musicImage.sprite = m ? _musicSpriteOn : _musicSpriteOff;
		_soundImage.sprite = s ? _soundSpriteOn : _soundSpriteOff;
	}
}
