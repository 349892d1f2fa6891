/*
 * Splash screen that stretches its background to cover the screen and offers an optional social
 * login. The login and skip buttons stay hidden until OnLoginDone is called from outside, which
 * fills the prize and localized texts. Login shows the loading popup, listens for the auth result
 * and starts the social login. Whatever the result, OnSocialResult closes the popup and continues
 * exactly as skip does.
 */
using UnityEngine;

public class SplashWindow : BaseWindow {
  const string LOGO_RU = "mobile-splash-ru-logo";
  const string LOGO_EN = "mobile-splash-en-logo";

  [SerializeField]
  UISprite bg;

  [SerializeField]
  UISprite logo;

  [SerializeField]
  UISprite iconSocial;

  [SerializeField]
  UILabel textLogin;

  [SerializeField]
  UILabel textPrize;

  [SerializeField]
  UIButton loginButton;

  [SerializeField]
  UIButton skipButton;

  protected override void OnShow(BaseWindowOpenArgs args) {
    Debug.Log("Start SplashWindow");
    SubscribeToEvent(loginButton, loginButton.onClick, OnButtonLogin);
    SubscribeToEvent(skipButton, skipButton.onClick, OnButtonSkip);

    NGUITools.SetActive(loginButton.gameObject, false);
    NGUITools.SetActive(skipButton.gameObject, false);

    // Screen size is converted to UI units and truncated, and the background keeps a 1920:1080
    // ratio, fits the wider side and adds 10%. With w=2400 and h=1080 the ratio is 2.22, so
    // width=2640 and height=2400/1.778*1.1=1485. With w=1440 and h=1080, height=1188 and
    // width=2112.
    var w = Screen.width * Singleton<UIManager>.Instance.UIRoot.GetPixelSizeAdjustment(Screen.height);
    var h = Screen.height * Singleton<UIManager>.Instance.UIRoot.GetPixelSizeAdjustment(Screen.height);

    w = (int)w;
    h = (int)h;

    var ar = w / h;
    var mAr = 1920.0f / 1080.0f;

    if (ar >= mAr) {
      bg.width = (int)(w * 1.1f);
      bg.height = (int)(w / mAr * 1.1f);
    } else {
      bg.height = (int)(h * 1.1f);
      bg.width = (int)(h * mAr * 1.1f);
    }
  }

  protected override void OnHide() {
    UnSubscribeToEvent(loginButton, loginButton.onClick, OnButtonLogin);
    UnSubscribeToEvent(skipButton, skipButton.onClick, OnButtonSkip);

    // Also removed here in case the window hides before the login result arrives.
    SocialManager.RemoveSocialAuthListener(OnSocialResult);
  }

  public void OnLoginDone() {
    textPrize.text = "+" + Singleton<AppConfigManager>.Instance.remoteConfig.coins_connect_vk;

    logo.spriteName = LangStorage.IsRussia() ? LOGO_RU : LOGO_EN;
    iconSocial.spriteName = "vk_simple";

    LangStorage.Translate("[vkSplash_login]", v => {
      textLogin.text = v;
    });

    NGUITools.SetActive(loginButton.gameObject, true);
    NGUITools.SetActive(skipButton.gameObject, true);
  }

  void OnButtonLogin() {
    Singleton<UIManager>.Instance.ShowPopup<LoadingWindow>();
    SocialManager.AddSocialAuthListener(OnSocialResult);
    SocialManager.ProcessSocialLogin();
  }

  void OnSocialResult(bool result) {
    Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();
    SocialManager.RemoveSocialAuthListener(OnSocialResult);
    OnButtonSkip();
  }

  void OnButtonSkip() {
    Singleton<ApplicationManager>.Instance.OnSkipSocialLogin();
  }
}
