/*
 * Shows a login splash that offers a VK or Facebook login, chosen by the social platform, with a
 * localized logo and the login coin bonus. It closes itself when the user is already authorised,
 * when bots are enabled, on skip, or two seconds after login starts, during which a loading view
 * is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VKSplashController : MonoBehaviour {

    public GameObject _objSocial;
    public GameObject _objLoading;

    public Image _imgLogo;
    public Sprite _logoEn;
    public Sprite _logoRu;

    public Image _imgSocial;
    public Sprite _socialVK;
    public Sprite _socialFB;

    public Text _loginText;
    public Text _Money;

    private void Awake()
    {
        // Shows the static login coin reward, for example "+100" with its initial value.
        _Money.text = "+" + SocialInviteManager.VkLimit_LoginCoins;
    }

    private void Start() {
        // Pins the panel to its anchor at position zero.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
        if (SocialManager.GetIsSocialAuthed()) {
            Close();
        }

        if (Singleton<BotMng>.Instance.Enabled) {
            Close();
        }

        _objSocial.SetActive(true);
        _objLoading.SetActive(false);
        _imgLogo.sprite = LangStorage.IsRussia() ? _logoRu : _logoEn;

        _imgSocial.sprite = SocialManager.IsVkontakte() ? _socialVK : _socialFB;

        if (SocialManager.IsVkontakte()) {
            _imgSocial.sprite = _socialVK;
            // The text arrives through a callback, so the label keeps its previous text until the
            // translation returns.
            LangStorage.Translate("[vkSplash_login]", (v) => {
                _loginText.text = v;
            });
        }
        else {
            _imgSocial.sprite = _socialFB;
            LangStorage.Translate("[fbSplash_login]", (v) => {
                _loginText.text = v;
            });
        }
    }

    private System.Collections.IEnumerator DelayClose() {
        yield return new WaitForSeconds(2f);
        Close();
    }

    public void OnLoginButton() {
        if (SocialManager.IsVkontakte()) {
            NativeManager.VKLogin();
        }
        else {
            Singleton<FBShareMng>.Instance.HandleLogin();
        }
        // Closes after 2 seconds regardless of the login outcome.
        StartCoroutine(DelayClose());
        _objSocial.SetActive(false);
        _objLoading.SetActive(true);
    }

    public void OnSkipButton() {
        Close();
    }

    public void Close() {
        gameObject.SetActive(false);
    }
}
