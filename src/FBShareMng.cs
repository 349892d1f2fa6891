/*
 * Runs Facebook sharing and friend invites behind two entry points, FBInvite and FBShareForCoins.
 * Each stores its result callback in a static field. When the user is logged out, it records the
 * pending step in _onLoginAction, logs in, and OnFBAuthComplete either resumes that step or
 * reports failure. FBShareInfo opens a feed dialog or app request from either Setup JSON or
 * translated strings. The invite callback counts recipients and records the ones not yet stored in
 * PlayerProfile.
 */
using UnityEngine;
using System;
using System.Linq;
using Facebook;
using System.Collections.Generic;

public class FBShareMng : Singleton<FBShareMng>
{
	public enum ShareType
	{	 
		share,
		request
	}
	/// <summary>
	/// One prepared dialog, filled either by Setup or by translations looked up from its key
	/// template on demand.
	/// </summary>
	public class FBShareInfo
	{
		ShareType _type = ShareType.share;
		string _title = string.Empty;
		string _message = string.Empty;
		string _link = string.Empty;
		string _caption = string.Empty;
		string _picture = string.Empty;
		string _data = string.Empty;
        /// <summary>
        /// #row is replaced by a field name, so "[socialShare_fb_#row_invite_coin]" with "text"
        /// becomes "[socialShare_fb_text_invite_coin]".
        /// </summary>
        string _translateKey = "socialShare_fb_#row_x2";
        public FBShareInfo(ShareType t,string translateKey)
		{
			_type = t;
            _translateKey = translateKey;
        }

		/// <summary>
		/// A share reads message, title, link, caption and attachment, with attachment going into
		/// the picture. A request reads title, message and data. A non-empty message from here
		/// makes Handle skip translation.
		/// </summary>
		public void Setup(ShareType t,JSONObject v_data)
		{
			_type = t;
			if(_type == ShareType.share )
			{
				_message = Utils.DecodeUTF(v_data.GetField("message").str);
				_title = Utils.DecodeUTF(v_data.GetField("title").str);
				_link = Utils.DecodeUTF(v_data.GetField("link").str);
				_caption = Utils.DecodeUTF(v_data.GetField("caption").str);
				_picture = Utils.DecodeUTF(v_data.GetField("attachment").str);

			}
			if(_type ==ShareType.request)
			{
				_title = Utils.DecodeUTF(v_data.GetField("title").str);
				_message = Utils.DecodeUTF(v_data.GetField("message").str);
				_data  = Utils.DecodeUTF(v_data.GetField("data").str);

			}

		}

		/// <summary>
		/// Applies the caller's replacements first, then replaces every "#userId" with FB.UserId.
		/// </summary>
		string ReplaceStr(string s,Dictionary<string,string> replacement)
		{
			if(replacement!=null)
			{
				foreach( var pair in replacement)
				{
					s = s.Replace(pair.Key,pair.Value);
				}
			}
			s = s.Replace("#userId",FB.UserId);
			return s;

		}

		/// <summary>
		/// An empty _message selects the translated path. Each Translate call starts inside the
		/// previous one's callback, so the dialog opens only after all strings have arrived. The
		/// link gets only the #userId substitution; the message also gets the caller's
		/// replacements.
		/// </summary>
		public void Handle(FacebookDelegate _callback, Dictionary<string,string> replacement)
		{
			if (_type == ShareType.share )
			{
				if(string.IsNullOrEmpty(_message))
				{
					LangStorage.Translate(_translateKey.Replace("#row","text"),(string message)=>{
						LangStorage.Translate(_translateKey.Replace("#row","title"),
							(string title)=>{
								LangStorage.Translate(_translateKey.Replace("#row","link"), 
									(string link)=>{
										LangStorage.Translate(_translateKey.Replace("#row","caption"), 
											(string caption) =>{
												LangStorage.Translate(_translateKey.Replace("#row","picture"), 
													(string picture)=>{
														string linkName = ReplaceStr(link,null);
														FB.Feed (string.Empty,
															linkName,
															title,
															caption,
															ReplaceStr(message,replacement),

															picture, string.Empty,string.Empty,string.Empty,string.Empty,null,
															_callback
														);
													}
												);
											}
										);
									}
								);
							}
						);
					});
				}
				else
				{
					string linkName = ReplaceStr(_link,null);
					FB.Feed (string.Empty,
						linkName,
						_title,
						_caption,
						ReplaceStr(_message,replacement),
						
						_picture, string.Empty,string.Empty,string.Empty,string.Empty,null,
						_callback
					);
				}
			}

			if (_type == ShareType.request)
			{
				if(string.IsNullOrEmpty(_message))
				{
					// A request needs three translated strings (text, title and data) before
					// FB.AppRequest is called.
					LangStorage.Translate(_translateKey.Replace("#row","text"),(string message)=>{
						LangStorage.Translate(_translateKey.Replace("#row","title"),
							(string title)=>{
								LangStorage.Translate(_translateKey.Replace("#row","data"), 
									(string data) =>{
										FB.AppRequest(
											ReplaceStr(message,replacement),
											null,
											null,
											null,
											null,
											data,
											title,
											_callback
										);
									}
								);
							}
						);
					});
				}
				else
				{
					FB.AppRequest(
						ReplaceStr(_message,replacement),
						null,
						null,
						null,
						null,
						_data,
						_title,
						_callback
					);
				}
			}
		}
	}

	/// <summary>
	/// Two request templates for invites and two share templates for feed posts, shared by all
	/// callers.
	/// </summary>
	public static FBShareInfo fb_friendsInviteWnd = new FBShareInfo(ShareType.request, "[socialShare_fb_#row_invite_coin]");
    public static FBShareInfo fb_mass400Wnd = new FBShareInfo(ShareType.request, "[socialShare_fb_#row_invite_mass]");

    public static FBShareInfo fb_coins2xWnd = new FBShareInfo(ShareType.share, "[socialShare_fb_#row_x2]");
    public static FBShareInfo fb_resultsWnd = new FBShareInfo(ShareType.share, "[socialShare_fb_#row]");

	#region Invite & Login
	enum LoginAction
	{
		none,
        inviteForCoins,
		inviteForMass,
		shareForCoins
	};
	/// <summary>
	/// Records which step to resume once the login dialog completes.
	/// </summary>
	LoginAction _onLoginAction  = LoginAction.none;
	/// <summary>
	/// Reports the login state to SocialManager first. A failed login routes the pending step to
	/// its handler with error set, which reports failure through the stored callback.
	/// </summary>
	void OnFBAuthComplete(FBResult result)
	{
		SocialManager.OnSocialAuth(FB.IsLoggedIn);
		if(FB.IsLoggedIn)
		{
			switch (_onLoginAction)
			{
				case LoginAction.shareForCoins:
					{
						HandleShareForCoins();
						break;
					}
				case LoginAction.inviteForMass:
					{
						HandleInvite(EndGameInviteFriendsController.InviteType.forMass);
                        break;
                    }
                case LoginAction.inviteForCoins:
                    {
                        HandleInvite(EndGameInviteFriendsController.InviteType.forCoins);
                        break;
                    }
            }
		}
		else
		{
			switch (_onLoginAction)
			{
				case LoginAction.shareForCoins:
					{
						HandleShareForCoins(true);
						break;
					}
				case LoginAction.inviteForMass:
					{
						HandleInvite(EndGameInviteFriendsController.InviteType.forMass,true);
                        break;
                    }
                case LoginAction.inviteForCoins:
                    {
                        HandleInvite(EndGameInviteFriendsController.InviteType.forCoins, true);
                        break;
                    }
            }
		}
	}
	public  void HandleLogin()
	{ 
		// Requests the email and publish_actions permissions.
		FB.Login("email,publish_actions",OnFBAuthComplete);
    }
	/// <summary>
	/// Only one invite can be pending: a new FBInvite call overwrites the previous callback.
	/// </summary>
	static System.Action<int,int>  _invitingCallback = null;
    public void FBInvite(EndGameInviteFriendsController.InviteType t, System.Action<int,int> callback_ )
	{
		_invitingCallback = callback_;
		if(!FB.IsLoggedIn)
		{
			if (t == EndGameInviteFriendsController.InviteType.forCoins)
			{
				_onLoginAction = LoginAction.inviteForCoins;
			}
			if (t == EndGameInviteFriendsController.InviteType.forMass)
			{
				_onLoginAction = LoginAction.inviteForMass;
			}
			HandleLogin();
		}
		else
		{
			HandleInvite(t); 
		}
	}
	static System.Action<bool>  _shareCallback = null;
	public void FBShareForCoins(System.Action<bool> callback_ )
	{
		_shareCallback = callback_;
		if(!FB.IsLoggedIn)
		{
			_onLoginAction= LoginAction.shareForCoins;
			HandleLogin();
		}
		else
		{
			HandleShareForCoins(); 
		}	
	}
	
	
	
	/// <summary>
	/// With error set, reports (0,0) once, clears the callback and opens no dialog.
	/// </summary>
	public void HandleInvite(EndGameInviteFriendsController.InviteType t_, bool error = false)
	{
		if(error)
		{ 
			if(_invitingCallback != null)
			{
				_invitingCallback(0, 0);
				_invitingCallback = null;
			}
			return;
		}
		if (t_ == EndGameInviteFriendsController.InviteType.forCoins)
		{
			fb_friendsInviteWnd.Handle(HandleInviteCallback, null);
		}
		if (t_ == EndGameInviteFriendsController.InviteType.forMass)
		{
			fb_mass400Wnd.Handle(HandleInviteCallback, null);
		}
	}
	public void HandleShareForCoins(bool error = false)
	{
		if(error)
		{
			if(_shareCallback != null)
			{
				_shareCallback(false);
				_shareCallback = null;
			}
			return;
		}
        fb_coins2xWnd.Handle(HandleShareForCoinsCallback, null);
	}
	/// <summary>
	/// Counts recipients only when the response JSON has a "request" field and a "to" array. A
	/// friend counts as new when absent from the '|'-separated stored list. For example, stored
	/// "a|b" and to [b,c] give all 2 and real 1, and c is added to the store.
	/// </summary>
	void HandleInviteCallback (FBResult result)
	{
		UnityEngine.Debug.Log("HandleInviteCallback "+result.Text);
		string fb_invitedFriends = PlayerProfile.GetFBInvitedFriend();
		bool isRequestSuccess = false;
		int allCount = 0;
		int realyCount = 0;
		if (result!= null && result.Text!=null)
		{
			var jsonVal = new JSONObject(result.Text);
			if (jsonVal.HasField("request"))
			{
				isRequestSuccess = true;
				var toS = jsonVal.GetField("to");
				if (toS.IsArray)
				{
					foreach (var item in toS.list)
					{ 
						string friendId = item.str;
						allCount ++ ;
						if(!fb_invitedFriends.Split('|').Contains(friendId))
						{
							realyCount ++;
							PlayerProfile.AddFBInvitedFriend(friendId);
						} 
					}
				}
			}
		}
		UnityEngine.Debug.LogFormat("all:{0} real{1}",allCount,realyCount);
		if(_invitingCallback !=null)
		{
			_invitingCallback(allCount,realyCount);
			_invitingCallback = null;
		}
	}
	
	/// <summary>
	/// Reports true for any response without inspecting it, then clears the callback so it fires
	/// once.
	/// </summary>
	void HandleShareForCoinsCallback( FBResult result)
	{
		UnityEngine.Debug.Log("HandleShareForCoinsCallback "+result.Text);
		if(_shareCallback != null)
		{
			_shareCallback(true);
			_shareCallback = null;
		}
	}
	#endregion
}
