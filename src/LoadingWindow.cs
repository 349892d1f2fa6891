/*
 * Dims the screen with a black background. On show, the alpha rises on a two-second scale until it
 * reaches 0.4; on hide, it falls from whatever alpha was reached down to zero within 0.2 seconds.
 * Update advances one shared timer, which OnShow and OnHide each reset.
 */
using UnityEngine;

public class LoadingWindow : BaseWindow
{
    [SerializeField]
    private UISprite _background;

    private const float MAX_OPACITY = 0.4f;
    private const float MAX_TIMING = 2f;
    private const float MIN_TIMING = 0.2f;

    private float _timer;
    private bool _handleUpdateShow;
    private bool _handleUpdateHide;

    private float _opacityBuffer;
	
	protected override void OnShow(BaseWindowOpenArgs args)
    {
        ResetTimer();
        _background.color = GetAlphaColor(0f);

        _handleUpdateShow = true;
        _handleUpdateHide = false;
	}

	protected override void OnHide()
	{
        ResetTimer();
        _opacityBuffer = _background.color.a;

        _handleUpdateShow = false;
        _handleUpdateHide = true;
    }

    Color GetAlphaColor(float z)
    {
        return new Color(0, 0, 0, z);
    }

    void ResetTimer()
    {
        _timer = 0f;
    }

    void OnUpdateHandlerShow()
    {
        float o = Mathf.Clamp(_timer / MAX_TIMING, 0f, 1f);
        _background.color = GetAlphaColor(o);

        // Stops on the first frame where the alpha reaches 0.4, about 0.8 seconds in, leaving the
        // last alpha at or slightly above 0.4.
        _handleUpdateShow &= (o < MAX_OPACITY);
    }

    void OnUpdateHandlerHide()
    {
        // For example, starting from 0.4, at 0.1 seconds into hiding this gives 0.4 - 0.4 * 0.5 =
        // 0.2.
        float o = _opacityBuffer - _opacityBuffer * Mathf.Clamp(_timer / MIN_TIMING, 0f, 1f);
        _background.color = GetAlphaColor(o);
    }

    void Update()
    {
        _timer += Time.deltaTime;

        if (_handleUpdateShow)
            OnUpdateHandlerShow();

        if (_handleUpdateHide)
            OnUpdateHandlerHide();
    }
}
