/*
 * Shows one booster's icon and a background fill that drains as its remaining time counts down.
 * SetupBooster loads the image, sets the timer from TimeLeft and Duration, and makes the item
 * visible. Update then counts down and sets Done once the time is below zero, so the panel can
 * recycle the item.
 */
using UnityEngine;

public class BoosterVisualItem : MonoBehaviour
{
    public long Type;
    public bool Done;
    public UITexture _boosterImage;
    public UISprite _bgImage;
    /// <summary>
    /// Total duration, used as the divisor for the fill.
    /// </summary>
    private double _lenght;
    public double _time;
    private bool _show;
    private bool _lastVisibleState;

    public void SetupBooster(MicrobeBehaviour.ActiveBonus b, bool show)
    {
	    SpriteRemoteManager.SetupRemoteSprite(BonusConfigMng.GetBonusConfig(b.Type).imageUrl, (v, s) => { _boosterImage.mainTexture = v.texture;});

        Type = b.Type;
        _time = b.TimeLeft;
        _lenght = b.Duration;
        _show = show;

        SettupVisibility(true);
    }

    void Update()
    {
        if (_time >= 0)
        {
            _time -= Time.deltaTime;
            // Fill is remaining time over total, clamped to 0..1: 5 of 10 gives 0.5.
            _bgImage.fillAmount = Mathf.Clamp((float)(_time / _lenght), 0, 1);
            SettupVisibility(true);
        }
        else
        {
            SettupVisibility(false);
            
        }
    }

    private void SettupVisibility(bool visible)
    {
        // Acts only on a change of state. Done mirrors hidden, and the images also need _show to
        // appear.
        if (_lastVisibleState != visible)
        {
            Done = !visible;
            _lastVisibleState = visible;
            _boosterImage.enabled = visible && _show;
            _bgImage.enabled = visible && _show;
        }
    }

    public void UpdateXPosition(float x_)
    {
        gameObject.transform.localPosition = new Vector3(x_, 0, 0);
    }
}
