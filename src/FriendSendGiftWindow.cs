/*
 * Shows a gift received from a VK friend and lets the player send a request back. On show it reads
 * friendGiftModel and closes at once if there is none. Otherwise it toggles the Send and login
 * buttons by auth state, fetches the friend's profile for the avatar and name, and picks the
 * reward icon and text. Sending, either directly or after a successful login through
 * OnSocialResult, issues a request for the friend's vkId and closes the popup. OnHide removes the
 * auth listener added in OnShow and drops _model.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;


public class FriendSendGiftWindow : BaseWindow
{
	[SerializeField] UIButton _btnClose;
	[SerializeField] UIButton _btnSocial;
	[SerializeField] UIButton _btnSend;
	[SerializeField] UITexture _textureAvatar;
	[SerializeField] UITexture _textureGift;
	[SerializeField] UILabel _labelDesc1;
	[SerializeField] UILabel _labelDesc2;
	[SerializeField] UILabel _labelCount;
	
	/// <summary>
	/// Set in ConfigurateWindow and read by both send paths. It is null after hide.
	/// </summary>
	private SocialFriendRequestPrizeModel _model;
	
    protected override void OnShow (BaseWindowOpenArgs args)
    {
        SocialManager.AddSocialAuthListener( OnSocialResult );
		ConfigurateWindow();
        SubscribeToEvent( _btnClose, _btnClose.onClick, OnButtonClose );
        SubscribeToEvent( _btnSocial, _btnSocial.onClick, OnButtonSocial );
        SubscribeToEvent( _btnSend, _btnSend.onClick, OnButtonSend );
    }
    protected override void OnHide ()
    {
		SocialManager.RemoveSocialAuthListener( OnSocialResult );
        _model = null;
        UnSubscribeToEvent( _btnClose, _btnClose.onClick, OnButtonClose );
        UnSubscribeToEvent( _btnSocial, _btnSocial.onClick, OnButtonSocial );
        UnSubscribeToEvent( _btnSend, _btnSend.onClick, OnButtonSend );
    }

    void OnButtonClose()
    {
		UIManager.Instance.HidePopup<FriendSendGiftWindow>();
    }
    
    /// <summary>
    /// The loading popup stays up until OnSocialResult hides it.
    /// </summary>
    void OnButtonSocial()
	{
		UIManager.Instance.ShowPopup<LoadingWindow>( null );
        SocialManager.ProcessSocialLogin();
    }
	
	void OnButtonSend()
	{	
		ServerAPIMng.Instance.vkSocialOnTakeRequest.RequestVKSocialOnTake( SocialRequestWindow.RequestType.request, _model.vkId,null );
		OnButtonClose();
	}
	
	/// <summary>
	/// The request is sent only when socialAuthed is true, but the popups close either way.
	/// </summary>
	private void OnSocialResult( bool socialAuthed )
    {	
		if (socialAuthed) {
			ServerAPIMng.Instance.vkSocialOnTakeRequest.RequestVKSocialOnTake( SocialRequestWindow.RequestType.request, _model.vkId,null );
		}
		UIManager.Instance.HidePopup<LoadingWindow>();
		OnButtonClose();
	}
	/// <summary>
	/// Parses the profile reply and uses only its first item. It starts the avatar download and
	/// puts the first name into the description in place of "#s". Parse errors are logged, not
	/// rethrown.
	/// </summary>
	private void OnVkAvatarRequest( HTTP.Request request )
    {
		if( request != null && request.response != null )
        {
            try
            {
				JSONObject jRes = new JSONObject(request.response.Text);
				foreach(JSONObject item in jRes.GetField("response").list){
					StartCoroutine( LoadPlayerAvatarVkontakte( item.GetField("photo_100").str) );
					string vkname = item.GetField("first_name").str;

					LangStorage.Translate("[vkRequestGift_desc]",(string s) => { _labelDesc1.text = s.Replace("#s",vkname); } );
					break;
				}
			}
			catch(Exception ex)
			{
				Debug.LogException(ex);
			}
		}
	}
	
	/// <summary>
	/// Waits for the download to finish, then shows the avatar object with the loaded texture.
	/// </summary>
	private IEnumerator LoadPlayerAvatarVkontakte(string url)
	{
		url = Utils.DecodeUTF(url);
		WWW www = new WWW (url);
        yield return www;
		_textureAvatar.mainTexture = www.texture;
			
		_textureAvatar.gameObject.SetActive(true);
	}
	
	private void SettupIconTexture(Texture t)
    {
        _textureGift.mainTexture = t;
        _textureGift.fixedAspect = true;
    }
	
	/// <summary>
	/// Without a gift model the popup is closed and the rest of the setup is skipped.
	/// </summary>
	private void ConfigurateWindow()
	{
		if (Singleton<PlayerModelManager>.Instance.friendGiftModel == null) {
			OnButtonClose();
			return;
		}
		
		NGUITools.SetActive(_btnSend.gameObject, SocialManager.GetIsSocialAuthed());
		NGUITools.SetActive(_btnSocial.gameObject, !SocialManager.GetIsSocialAuthed());
		_model = Singleton<PlayerModelManager>.Instance.friendGiftModel;
		// Both textures are cleared so an earlier gift's images are not seen while the new ones
		// load.
		_textureGift.mainTexture = null;
		_textureAvatar.mainTexture = null;
		// Asks the VK profile method for this friend's id with the photo_100 field.
		// OnVkAvatarRequest handles the reply.
		HTTP.Request request = new HTTP.Request("get", String.Format("https://api.vkontakte.ru/method/getProfiles?uid={0}&fields=photo_100", _model.vkId));
		request.Send(OnVkAvatarRequest);
					
			
			
			// Picks the reward to show: the first booster entry, else coins if positive, else
			// diamonds if positive. With none of these the icon stays empty and the labels keep
			// their old text.
			if ( _model.reward.boosters != null && _model.reward.boosters.Count > 0 )
			{
				// Booster keys are strings, parsed as long ids for the texture and config lookups.
				ResourcesManager.Instance.GetBoosterTexture( long.Parse(_model.reward.boosters.Keys.ElementAt(0)), SettupIconTexture );
				_labelDesc2.text = BonusConfigMng.GetBonusConfig(long.Parse(_model.reward.boosters.Keys.ElementAt(0))).title;
				_labelCount.text = String.Format("#{0}",_model.reward.boosters.Values.ElementAt(0));
			}
			else if(_model.reward.resources.coins>0)
			{
				ResourcesManager.Instance.GetResourseTexture( "coins", SettupIconTexture );
				_labelCount.text = String.Format("#{0}",_model.reward.resources.coins);
				LangStorage.Translate("[vkRequestGift_coins]",(string s) => { _labelDesc2.text = s.Replace("#n",_model.reward.resources.coins.ToString()); } );
			}
			else if(_model.reward.resources.diamonds>0)
			{
				ResourcesManager.Instance.GetResourseTexture( "diamonds", SettupIconTexture );
				_labelCount.text = String.Format("#{0}",_model.reward.resources.diamonds);
				LangStorage.Translate("[vkRequestGift_diamonds]",(string s) => { _labelDesc2.text = s.Replace("#n",_model.reward.resources.diamonds.ToString()); } );
			}
	}
}
