/*
 * Controls the end-of-match window. ShowWindow stores place and score for the share buttons, fills
 * the texts, lets the CanvasGroup take input and plays the show animation. HideWindow and
 * ToInitState stop input and play the hide state. Deactivation is deferred 1.5 s by a countdown in
 * FixedUpdate. The static DisableSocialVK turns off the VK button until the next ShowWindow.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndGameWindowController : Singleton<EndGameWindowController>
{
	#region Public properties

	CanvasGroup _canvasGroup;
	[SerializeField]
	public Button _vkPostingButton;
	[SerializeField]
	public Animator _animator;								
	[SerializeField]
	public Text _textScorePlace;
	[SerializeField]
	public Text _textScoreTotal;

	int _currentScore;
	int _currentPlace;

	#endregion

	#region Private properties

	int _windowShow = Animator.StringToHash("ShowWindow");
	int _windowHide = Animator.StringToHash("HideWindow");

	#endregion

	#region Unity lifecycle

	void Awake()
	{
		_canvasGroup = GetComponent<CanvasGroup>();
	}

	void Update()
	{

	}

	void FixedUpdate()
	{
		LifeCycleFixedUpdate();
	}

	#endregion

	#region Private

	void SetupInitState()
	{

	}

	/// <summary>
	/// Left-pads the score with zeros to six digits, so 42 becomes "000042". Scores of six or more
	/// digits, such as 1234567, are returned unchanged.
	/// </summary>
	string GetBuityScore(int score)
	{
		string scoreStr = score.ToString();
		switch (scoreStr.Length)
		{
			case 0:
				return "000000" + scoreStr;
			case 1:
				return "00000" + scoreStr;
			case 2:
				return "0000" + scoreStr;
			case 3:
				return "000" + scoreStr;
			case 4:
				return "00" + scoreStr;
			case 5:
				return "0" + scoreStr;
			default:
				return scoreStr;
		}
	}

	#endregion

	#region Public events

	public void ShareWhatsApp()
	{
		Singleton<SocialManager>.Instance.WhataAppPublishScore(_currentScore, _currentPlace);
	}

	public void ShareTwitter()
	{
		Singleton<SocialManager>.Instance.TwitterPublishScore(_currentScore, _currentPlace);
	}

	public void ShareFacebook()
	{
		Singleton<SocialManager>.Instance.FBPublishScore(_currentScore, _currentPlace);
	}

	public void ShareVkontakte()
	{
		Singleton<SocialManager>.Instance.VkontaktePublishScore(_currentScore, _currentPlace);
	}

	#endregion

	#region Public methods

	public void ToInitState()
	{
		_canvasGroup.blocksRaycasts = false;
		// Normalized time 1 jumps to the end of the hide state, so the window starts hidden
		// without playing the animation.
		_animator.Play(_windowHide, 0, 1f);
	}

	public void ShowWindow(int place, int score)
	{
		SoundMng.OnGameFinished();

		_currentScore = score;
		_currentPlace = place;
		// The group blocks raycasts only while shown, so the hidden window does not catch touches
		// meant for controls beneath it.
		_canvasGroup.blocksRaycasts = true;

		_textScorePlace.text = "#"+place+".";
		_textScoreTotal.text = GetBuityScore(score);

		SetupInitState();
		_animator.Play(_windowShow, 0, 0.0001f);
		// Re-enabled on every show, undoing any earlier DisableSocialVK.
		_vkPostingButton.interactable = true;
	}

	public void HideWindow()
	{
		_canvasGroup.blocksRaycasts = false;
		_animator.Play(_windowHide, 0, 0.0001f);
	}

	#endregion

	#region LifeCycleMethods

	const float _iWinActiveTimeout = 1.5f;

	float _iWinActiveTimeRemaining = _iWinActiveTimeout;
	bool _iWinActiveActive = true;

	/// <summary>
	/// Arms the countdown only when GetActive() reports the object active. A later Enable cancels
	/// it.
	/// </summary>
	public void DisableDelayed()
	{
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
			if (_iWinActiveTimeRemaining <= 0f)
			{
				gameObject.SetActive(false);
				_iWinActiveActive = true;
			}
		}
	}

	#endregion

	public static void DisableSocialVK()
	{
		Singleton<EndGameWindowController>.Instance._vkPostingButton.interactable = false;
	}
}
