/*
 * Renders one friend row of a social request list and runs its send flow. Setup may be called
 * again on the same item: it resets the visuals, then fills in the name, level, avatar and, for
 * invites, the prize icon, and picks texts and widgets by request type. The button builds a
 * translated message, shows the loading popup and passes the message to
 * NativeManager.vkSendRequest. OnSocialRequestResult then asks the server to confirm, and
 * OnServerResult closes the popup and updates the row; the failure branches also hide the popup.
 */
using System.Collections;
using UnityEngine;

public class SocialRequestWindowItem : MonoBehaviour {
  [SerializeField]
  UIButton _buttonNext;

  [SerializeField]
  UITexture _imageAvatar;

  [SerializeField]
  UITexture _imagePrize;

  [SerializeField]
  UILabel _textName;

  [SerializeField]
  UILabel _textLevel;

  [SerializeField]
  UILabel _textGiftCount;

  [SerializeField]
  UILabel _textButton;

  [SerializeField]
  UILabel _textTaken;

  [SerializeField]
  UITexture _imageGift;

  [SerializeField]
  GameObject _objectButton;

  [SerializeField]
  GameObject _objectTaken;

  [SerializeField]
  GameObject _objectExp;

  [SerializeField]
  GameObject _objectGift;

  [SerializeField]
  GameObject _objectBallon;
  /// <summary>
  /// Optional callback from Setup, invoked only after a successful server reply for the request
  /// type.
  /// </summary>
  System.Action _onRequestDone;
  SocialRequestWindow.SocialRequestFriendData _friend;
  SocialRequestWindow.RequestType _type;

  public void Setup(SocialRequestWindow.RequestType type, SocialRequestWindow.SocialRequestFriendData friend, System.Action OnRequestDone = null) {
    Reset();

    _onRequestDone = OnRequestDone;
    _type = type;
    _friend = friend;

    _textName.text = _friend.Name;

    // Coroutines cannot start on an inactive object, so an inactive item or an empty avatar string
    // leaves the avatar untouched.
    if (_friend.Avatar.Length > 0 && GameObjectExtensions.GetActive(gameObject))
      StartCoroutine(LoadPlayerAvatarVkontakte(_friend.Avatar));

    // Translations arrive through callbacks, so button and taken texts may be filled after Setup
    // returns.
    if (type == SocialRequestWindow.RequestType.invite) {
      LangStorage.Translate("[vkRequest_invite_btn]", v => {
        _textButton.text = v;
      });

      LangStorage.Translate("[vkRequest_invite_taken]", v => {
        _textTaken.text = v;
      });

      NGUITools.SetActive(_objectGift, true);
      _textGiftCount.text = string.Format("#{0}", _friend.GiftCount);
      SetupPrize();
    }

    if (type == SocialRequestWindow.RequestType.request) {
      LangStorage.Translate("[vkRequest_request_btn]", v => {
        _textButton.text = v;
      });

      LangStorage.Translate("[vkRequest_request_taken]", v => {
        _textTaken.text = v;
      });

      NGUITools.SetActive(_objectBallon, true);
    }

    if (friend.Level > 0) {
      NGUITools.SetActive(_objectExp, true);
      _textLevel.text = string.Format("{0}", _friend.Level);
    }

    // An already invited friend gets the taken label instead of the button, so the row cannot send
    // again.
    if (friend.Invited) {
      NGUITools.SetActive(_objectButton, false);
      NGUITools.SetActive(_objectTaken, true);
    }
  }

  void Awake() {
    // Registered once in Awake rather than in Setup, so reusing the item does not stack click
    // handlers.
    _buttonNext.onClick.Add(new EventDelegate(OnButtonSend));
  }

  /// <summary>
  /// Run first by Setup: stopping coroutines keeps a previous friend's avatar download from landing
  /// on this row, and all optional widgets return to hidden with the button shown.
  /// </summary>
  void Reset() {
    StopAllCoroutines();
    NGUITools.SetActive(_objectExp, false);
    NGUITools.SetActive(_objectTaken, false);
    NGUITools.SetActive(_objectGift, false);
    NGUITools.SetActive(_objectBallon, false);
    NGUITools.SetActive(_objectButton, true);
  }

  void SetupPrize() {
    // Cleared first so the previous icon is not shown while the new one loads; a gift type
    // matching none of the three branches leaves it empty.
    _imageGift.mainTexture = null;
    _textGiftCount.text = string.Format("#{0}", _friend.Count);

    // An empty or null Booster skips the lookup, while non-numeric text makes long.Parse throw.
    if (_friend.GiftType == SocialRequestWindow.SocialRequestGiftType.booster && !string.IsNullOrEmpty(_friend.Booster))
      Singleton<ResourcesManager>.Instance.GetBoosterTexture(long.Parse(_friend.Booster), SettupIconTexture);

    if (_friend.GiftType == SocialRequestWindow.SocialRequestGiftType.coin)
      Singleton<ResourcesManager>.Instance.GetResourseTexture("coins", SettupIconTexture);

    if (_friend.GiftType == SocialRequestWindow.SocialRequestGiftType.diamond)
      Singleton<ResourcesManager>.Instance.GetResourseTexture("diamonds", SettupIconTexture);
  }

  void SettupIconTexture(Texture t) {
    _imageGift.mainTexture = t;
  }

  IEnumerator LoadPlayerAvatarVkontakte(string url) {
    var www = new WWW(Utils.DecodeUTF(url));
    yield return www;
    _imageAvatar.gameObject.SetActive(true);
    _imageAvatar.mainTexture = www.texture;
  }

  void OnButtonSend() {
    LangStorage.Translate(_type == SocialRequestWindow.RequestType.invite ? "[vkRequestText_invite]" : "[vkRequestText_request]", s => {
      s = s.Replace("#name", _friend.Name);
      s = s.Replace("#id", _friend.Id);
      Singleton<UIManager>.Instance.ShowPopup<LoadingWindow>();
      NativeManager.vkSendRequest(_friend.Id, s, _type == SocialRequestWindow.RequestType.invite ? "invite" : "request", OnSocialRequestResult);
    });
  }

  void OnSocialRequestResult(bool result, int resultCode) {
    // A failed call with result code 15 is handled like success; any other failure shows the error
    // notification.
    if (result || (!result && resultCode == 15)) {
      // Unity's == treats destroyed objects as null, so if the row was destroyed during the native
      // call only the popup is closed.
      if (_friend == null || _objectButton == null || _objectTaken == null) {
        Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();
        return;
      }

      PlayerProfile.AddVKRequestedFriend(_friend.Id);
      Singleton<ServerAPIMng>.Instance.vkSocialOnTakeRequest.RequestVKSocialOnTake(_type, _friend.Id, OnServerResult);
    } else {
      Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();
      Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.vkError, new object[] { 15 });
    }
  }

  void OnServerResult(ServerRequestArgs args_) {
    Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();
    Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.socialPrizeOk);

    // Only a successful request-type reply marks the friend invited, swaps the button for the
    // taken label and fires the callback; the invite type opens the prize window without checking
    // success.
    if (_type == SocialRequestWindow.RequestType.request && args_.isSuccess) {
      _friend.Invited = true;
      Singleton<ParticleScaleManager>.Instance.ShowConfetti();
      NGUITools.SetActive(_objectButton, false);
      NGUITools.SetActive(_objectTaken, true);

      if (_onRequestDone != null)
        _onRequestDone();
    }

    if (_type == SocialRequestWindow.RequestType.invite) {
      Singleton<UIManager>.Instance.ShowWindow<SocialRequestPrizeWindow>();
    }
  }
}
