/*
 * Left panel of the start screen, with roulette, social and free coins buttons and a social login
 * area. Each show subscribes the buttons and switches between the connected and unconnected groups
 * by VK auth state. It shows the connect reward only while the login bonus has not been received.
 * OnHide removes the same three subscriptions.
 */
using UnityEngine;

public class StartGameLeft : BaseWindow
{
    [SerializeField] UIButton _rouletteButton;
    [SerializeField] UIButton _socialButton;
    [SerializeField] GameObject _divSocialConnected;
    [SerializeField] GameObject _divSocialUnconnected;
	[SerializeField] UIButton _freeCoinsWindow;

    [SerializeField] UILabel _labelCoins;
    [SerializeField] GameObject _noCoins;

    protected override void OnShow(BaseWindowOpenArgs args)
    {
        SubscribeToEvent(_freeCoinsWindow, _freeCoinsWindow.onClick, OnButtonFreeCoins);
        SubscribeToEvent(_socialButton, _socialButton.onClick, OnButtonSocial);
        SubscribeToEvent(_rouletteButton, _rouletteButton.onClick, OnButtonRoulette);

        bool isAuthed = Singleton<NativeManager>.Instance.VKIsAuthed();
        bool receiveLoginBonus = Singleton<SocialManager>.Instance.SocialLoginBonusGetted;

        _divSocialConnected.SetActive(isAuthed);
        _divSocialUnconnected.SetActive(!isAuthed);

        // The label reads "+" plus the remote config amount, e.g. +100 for 100. Once the bonus is
        // received, the label hides and _noCoins shows instead.
        _labelCoins.text = ("+" + AppConfigManager.Instance.remoteConfig.coins_connect_vk);
        NGUITools.SetActive(_labelCoins.gameObject, !receiveLoginBonus);
        NGUITools.SetActive(_noCoins, receiveLoginBonus);
    }

    protected override void OnHide()
    {
        UnSubscribeToEvent(_freeCoinsWindow, _freeCoinsWindow.onClick, OnButtonFreeCoins);
        UnSubscribeToEvent(_socialButton, _socialButton.onClick, OnButtonSocial);
        UnSubscribeToEvent(_rouletteButton, _rouletteButton.onClick, OnButtonRoulette);
    }


    void OnButtonFreeCoins()
    {
        Singleton<UIManager>.Instance.ShowWindow<FreeCoinsWindow>();
    }

    void OnButtonRoulette()
    {
        Singleton<UIManager>.Instance.ShowWindow<RouletteWindow>();
    }

    void OnButtonSocial()
    {
        // Auth is read again at press time, so a login after the panel opened leads to the profile
        // window.
        if (Singleton<NativeManager>.Instance.VKIsAuthed())
        {
            Singleton<UIManager>.Instance.ShowWindow<ProfileWindow>();
        }
        else
        {
            Singleton<UIManager>.Instance.ShowWindow<NoSocialWindow>();
        }
    }
}
