/*
 * Shows the score of the round just finished, zero-padded to five digits, and lets the player
 * close it or publish that score with their best place to VK, Facebook, Twitter or WhatsApp
 * through SocialManager. OnShow wires the button handlers and reads the score and place into
 * fields once, and OnHide removes the same handlers, so every publish call sends the values
 * captured when the window opened.
 */
using UnityEngine;

/// <summary>
/// Results window
/// </summary>
public class GameResultWindow : BaseWindow
{
	[SerializeField]
	private UIButton _buttonClose;

	[SerializeField]
	private UIButton _buttonPlay;

	[SerializeField]
	private UIButton _buttonVk;

	[SerializeField]
	private UIButton _buttonFb;

	[SerializeField]
	private UIButton _buttonTwitter;

	[SerializeField]
	private UIButton _buttonWhatsapp;

	[SerializeField]
	private UILabel _textScore;
    

    private int _currentScore;
    private int _currentPlace;

	protected override void OnShow(BaseWindowOpenArgs args)
	{
		SubscribeToEvent(_buttonClose, _buttonClose.onClick, OnButtonClose);
		SubscribeToEvent(_buttonPlay, _buttonPlay.onClick, OnButtonPlay);
		SubscribeToEvent(_buttonVk, _buttonVk.onClick, OnButtonVk);
		SubscribeToEvent(_buttonFb, _buttonFb.onClick, OnButtonFb);
		SubscribeToEvent(_buttonTwitter, _buttonTwitter.onClick, OnButtonTw);
		SubscribeToEvent(_buttonWhatsapp, _buttonWhatsapp.onClick, OnButtonWs);

		SoundMng.OnGameFinished();

		// Captured here so the publish handlers send the values seen at show time, even if the
		// models change while the window is open.
		_currentScore = PlayerModelManager.Instance.scoreModel.prevRoundScore;
		_currentPlace = ServerSyncManager.Instance.HeroPlaceMng.BestPlace;
		_textScore.text = GetBuityScore(_currentScore);

        // Turns the VK button back on each time the window opens, because a VK publish turns it
        // off for the rest of that showing.
        _buttonVk.enabled = true;
    }

	protected override void OnHide()
	{
		UnSubscribeToEvent(_buttonClose, _buttonClose.onClick, OnButtonClose);
		UnSubscribeToEvent(_buttonPlay, _buttonPlay.onClick, OnButtonPlay);
		UnSubscribeToEvent(_buttonVk, _buttonVk.onClick, OnButtonVk);
		UnSubscribeToEvent(_buttonFb, _buttonFb.onClick, OnButtonFb);
		UnSubscribeToEvent(_buttonTwitter, _buttonTwitter.onClick, OnButtonTw);
		UnSubscribeToEvent(_buttonWhatsapp, _buttonWhatsapp.onClick, OnButtonWs);
	}
	
	private void OnButtonClose()
	{
		UIManager.Instance.HideWindow<GameResultWindow>();
	}
	
	/// <summary>
	/// Behaves like close: it only hides this window.
	/// </summary>
	private void OnButtonPlay()
	{
		UIManager.Instance.HideWindow<GameResultWindow>();
	}
	
	private void OnButtonVk()
	{
		SocialManager.Instance.VkontaktePublishScore(_currentScore, _currentPlace);
        DisableSocialVK();
    }
	
	private void OnButtonFb()
	{
		SocialManager.Instance.FBPublishScore(_currentScore, _currentPlace);
	}
	
	private void OnButtonTw()
	{
		SocialManager.Instance.TwitterPublishScore(_currentScore, _currentPlace);
	}
	
	private void OnButtonWs()
	{
		SocialManager.Instance.WhataAppPublishScore(_currentScore, _currentPlace);
	}

	/// <summary>
	/// Left-pads with zeros to five characters: 42 gives "00042" and 1234 gives "01234"; five or
	/// more digits come back unchanged, and a minus sign counts toward the length, so -5 gives
	/// "000-5".
	/// </summary>
	private string GetBuityScore(int score)
	{
		string str = score.ToString();
		switch (str.Length)
		{
			case 0:
				return "00000" + str;
			case 1:
				return "0000" + str;
			case 2:
				return "000" + str;
			case 3:
				return "00" + str;
			case 4:
				return "0" + str;
		}
		
		return str;
	}

    /// <summary>
    /// Turns off the VK UIButton component after one publish; OnShow turns it on again.
    /// </summary>
    private void DisableSocialVK()
    {
        _buttonVk.enabled = false;
    }
}
