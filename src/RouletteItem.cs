/*
 * Draws one wedge of a roulette wheel. Settup sets the wedge's rotations and fill from its slot
 * index and angular width, chooses which of two text labels shows, loads a remote icon, and tints
 * the background from a color name. That tint becomes the wedge's real color: SetSelected swaps it
 * with a highlight color, and Reset restores it and turns the lamp off. AnimateWin either flies
 * the icon toward the matching prize panel of the open RouletteWindow or plays the "Win" animator
 * state. The flight coroutine reports back to the window through OnAnimationDone.
 */
using System.Collections;
using UnityEngine;

public class RouletteItem : MonoBehaviour
{
    private const float _courutineSpeed = 0.4f;
    private int _animation = Animator.StringToHash("Win");

    public UITexture _icon;
    public UILabel _text;
    public UILabel _textInverse;

    public GameObject _lampOn;
    public GameObject _lampOff;

    public Transform _tIcon;
    public Transform _tShadowLeft;
    public UISprite _tShadowTop;
    public UISprite _tBackground;
    public Transform _tMain;
    public Transform _tData;

    public GameObject _iconObject;

    private Color _realColor;
    private Vector3 _defaultPosition;

    public void Settup(int index, float angle, string image, string color, string text)
    {
        // One degree is taken off the slot width. For example, angle 45 gives 44, so fillAmount is
        // 44/360, about 0.122.
        float angle_ = angle - 1;
        float fillAmount = angle_ / 360f;

        _tMain.localScale = new Vector3(1f, 1f, 1f);
        _tShadowTop.fillAmount = fillAmount;
        _tBackground.fillAmount = fillAmount;
        // For index 2 and angle 45, the icon turns to 90 degrees and the main transform to 360 -
        // 90 = 270.
        _tIcon.localEulerAngles = new Vector3(0f, 0f, index * angle);
        _tMain.localEulerAngles = new Vector3(0f, 0f, 360 - index * angle);
        // Half the shortened arc, so the data sits in the middle of the filled part. For 44
        // degrees that is 22.
        _tData.localEulerAngles = new Vector3(0f, 0f, angle_ * 0.5f);
        _tShadowLeft.localEulerAngles = new Vector3(0, 0, angle_);

        _icon.mainTexture = null;
        _text.gameObject.SetActive(false);
        _textInverse.gameObject.SetActive(false);

        // Only wedges whose start angle lies in (0, 180] use the inverse label. Index 0 gives 0,
        // so it falls to the normal label, and so do angles above 180.
        if (index * angle > 0 && index * angle <= 180)
        {
            _textInverse.gameObject.SetActive(true);
            _textInverse.text = text;
        }
        else
        {
            _text.gameObject.SetActive(true);
            _text.text = text;
        }

        // The callback keeps the icon's width and sets the height from the texture's aspect ratio.
        // For example, width 100 with a 200x100 texture gives height 50.
        SpriteRemoteManager.SetupRemoteSprite(image, (v, s) =>
        {
            _icon.mainTexture = v.texture;
            _icon.height = (int)(_icon.width / ((float)v.texture.width / (float)v.texture.height));
        });

        // Any other color name leaves the background color as it was, and that color is then
        // stored as the real color.
        switch (color)
        {
            case ("red"):
                _tBackground.color = HexToColor("ec591f");
                break;
            case ("orange"):
                _tBackground.color = HexToColor("faae22");
                break;
            case ("green"):
                _tBackground.color = HexToColor("4bd72f'");
                break;
            case ("blue"):
                _tBackground.color = HexToColor("00a1ff");
                break;
            case ("lightblue"):
                _tBackground.color = HexToColor("6efffe");
                break;
        }

        // This must be captured before Reset, because Reset calls SetSelected(false), which writes
        // _realColor back onto the background.
        _realColor = _tBackground.color;
        Reset();
    }

    public void Reset()
    {
        SetSelected(false);
        SetLight(false);
    }

    public void SetSelected(bool value)
    {
        _tBackground.color = value ? SelectedColor() : _realColor;
    }

    public void SetLight(bool value)
    {
        _lampOff.SetActive(!value);
        _lampOn.SetActive(value);
    }

    private Color SelectedColor()
    {
        return HexToColor("ec1fea");
    }

    /// <summary>
    /// Reads the first six characters as RRGGBB hex pairs and always returns full alpha. A string
    /// shorter than six characters makes Substring throw, and non-hex pairs make byte.Parse throw.
    /// </summary>
    private Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, 0xff);
    }

    public void AnimateWin(int id_)
    {
        // Requires an open RouletteWindow. The lookup may return null, and that choice selects the
        // animation path.
        RoulettePrizeItem prizeItem_ = Singleton<UIManager>.Instance.GetOpenedWindow<RouletteWindow>().GetPrizeItemById(id_);

        if (prizeItem_ != null)
        {
            StartCoroutine(WinCustomAnimation(prizeItem_.GetGlobalIconPosition()));
        }
        else
        {
            // A tiny nonzero normalized time restarts the "Win" state from its start.
            GetComponent<Animator>().Play(_animation, 0, 0.00001f);
        }
    }

    public void OnAnimationDone()
    {
        Singleton<UIManager>.Instance.GetOpenedWindow<RouletteWindow>().OnAnimationDone();
    }

    IEnumerator WinCustomAnimation(Vector3 position)
    {
        // Each step advances by fixedDeltaTime and then waits for a fixed update, so the flight
        // lasts about 0.4 seconds of fixed-step time. With 0.02 that is about 20 steps.
        float step = Time.fixedDeltaTime;
        float t = 0f;

        _defaultPosition = GetPosition();
        _iconObject.transform.position = _defaultPosition;
        _iconObject.transform.localScale = new Vector3(1f, 1f, 1f);

        while (t <= _courutineSpeed)
        {
            t += step;

            float delta = Mathf.Clamp(t / _courutineSpeed, 0f, 1f);

            _iconObject.transform.position = Vector3.Lerp(_defaultPosition, position, delta);
            // Scale falls linearly with delta, reaching 2/3 when delta is 1.
            _iconObject.transform.localScale = new Vector3(1f - delta / 3f, 1f - delta / 3f, 1f - delta / 3f);

            yield return new WaitForFixedUpdate();
        }

        // After the flight the icon snaps back to its start position and full size before the
        // window is notified.
        _iconObject.transform.position = _defaultPosition;
        _iconObject.transform.localScale = new Vector3(1f, 1f, 1f);
        OnAnimationDone();
    }

    public Vector3 GetPosition()
    {
        return _iconObject.transform.position;
    }
}
