/*
 * Drives the turbo booster button: a countdown fills progress sprites, and three sprite groups
 * give its active, normal and inactive looks. SetupBooster starts the countdown from a bonus,
 * Update lowers it each frame, and HandleStop or game events halt it. The visibility groups change
 * only when the active state flips. Only VIP players send turbo on press.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurboButtonController : Singleton<TurboButtonController>
{
    public bool IsActive;

    private bool _handleUpdate;
    public List<UISprite> _spriteProgressImageActive;
    public List<UISprite> _spriteProgressImageNormal;
    public List<UISprite> _spriteInactive;
    private double _time;
    private int _activatedTime;
    /// <summary>
    /// Full duration that turns time left into a fill ratio; SetupBooster replaces it with the
    /// configured turbo duration.
    /// </summary>
    private double _lenght = 60;
    
    public void SetupBooster(MicrobeBehaviour.ActiveBonus bonus)
    {
        Debug.Log("SetupBooster:" + bonus.TimeLeft);
        if (bonus.TimeLeft == 0) return;

        Debug.Log("Turbo:SetupBooster " + bonus.TimeLeft);
        _time = bonus.TimeLeft;
        _lenght = Singleton<BonusConfigMng>.Instance.GetTurboDuration();
        // The info animation plays only for a new activation time, so repeated setups of one bonus
        // don't replay it.
        if (_activatedTime != bonus.ActivationTimeInMilliseconds)
        {
            Singleton<BoosterPanelController>.Instance.PlayAnimationInfo(bonus);
        }
        _activatedTime = bonus.ActivationTimeInMilliseconds;
        _handleUpdate = true;
    }

    public void HandleStop(int timeLeft)
    {
        Debug.Log("handleStop:" + timeLeft);
        // int over double gives a fractional ratio clamped to 0..1, e.g. 30 left of 60 fills half.
        ImageListSetFillAmount(_spriteProgressImageActive, Mathf.Clamp((float)(timeLeft / _lenght), 0f, 1f));
        ImageListSetFillAmount(_spriteProgressImageNormal, Mathf.Clamp((float)(timeLeft / _lenght), 0f, 1f));
        _handleUpdate = false;

        if (timeLeft == 0)
        {
            _time = timeLeft;
        }
    }

    public void OnButtonPressed()
    {
        if (Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipActive())
        {
            Singleton<ServerSyncManager>.Instance.SendTurbo();
        }
    }

    public void OnGameFinished()
    {
        _handleUpdate = false;
    }

    public void OnGameStarted()
    {
        _handleUpdate = false;

        // A continued game keeps the current sprites. A fresh one shows the normal group for VIP
        // players and the inactive group otherwise, with both bars full.
        if (Singleton<ServerSyncManager>.Instance.IsGameContinue())
        {
            return;
        }

        ImageListSetVisible(_spriteProgressImageActive, false);
        ImageListSetVisible(_spriteProgressImageNormal, Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipActive());
        ImageListSetVisible(_spriteInactive, !Singleton<PlayerModelManager>.Instance.vipStatusModel.GetIsVipActive());

        ImageListSetFillAmount(_spriteProgressImageActive, 1f);
        ImageListSetFillAmount(_spriteProgressImageNormal, 1f);
    }

    void Update()
    {
        // Counts down while running until _time drops below zero; any other case reports inactive.
        if (_handleUpdate && _time >= 0d)
        {
            _time -= Time.deltaTime;

            ImageListSetFillAmount(_spriteProgressImageActive, Mathf.Clamp((float)(_time / _lenght), 0f, 1f));
            ImageListSetFillAmount(_spriteProgressImageNormal, Mathf.Clamp((float)(_time / _lenght), 0f, 1f));

            SettupActive(true);
        }
        else
        {
            SettupActive(false);
        }
    }

    void SettupActive(bool active)
    {
        if (IsActive != active)
        {
            IsActive = active;

            // Below 0.2 the turbo counts as spent, hiding the active bar and showing the inactive
            // group; the normal bar shows whenever inactive.
            bool destroyed = _time < 0.2;
            ImageListSetVisible(_spriteProgressImageActive, !destroyed);
            ImageListSetVisible(_spriteProgressImageNormal, !active);
            ImageListSetVisible(_spriteInactive, destroyed);
        }
    }

    void ImageListSetVisible(List<UISprite> spritesList, bool isEnabled)
    {
        foreach (var progressImage in spritesList)
        {
            NGUITools.SetActive(progressImage.gameObject, isEnabled);
        }
    }

    void ImageListSetFillAmount(List<UISprite> _l, float v)
    {
        foreach (var progressImage in _l)
        {
            progressImage.fillAmount = v;
        }
    }
}
