/*
 * Task that runs the end-of-round window chain. It first shows the chest window if new chests
 * arrived, otherwise the double-coins window. When that window closes, it shows either the rate
 * window or an ad. The task completes once the rate window closes or the ad callback fires. Every
 * step is driven by UIManager close events through one subscription, which Complete removes.
 */
using Core;

public class ShowRoundResultsWindowTask : SubscribableTask<ShowRoundResultsWindowTask>
{
    public ShowRoundResultsWindowTask()
    {

    }

    public override void Activate()
    {
        base.Activate();

        Singleton<UIManager>.Instance.SubscribeToCloseWindowEvent(this, OnWindowCloseEvents);

        // New chests are cleared right after the chest window is requested, so the next round
        // shows the chest window only if more chests arrive.
        if(Singleton<PlayerModelManager>.Instance.chestsModel.newChests.Count>0)
        {
            Singleton<UIManager>.Instance.ShowWindow<EndRoundChestWindow>();
            Singleton<PlayerModelManager>.Instance.chestsModel.ClearNewChests();
        }
        else
        {
            Singleton<UIManager>.Instance.ShowWindow<DoubleCoinsWindow>();
        }

    }

    /// <summary>
    /// The rate window takes priority over the ad whenever AppConfigManager allows it.
    /// </summary>
    private void OnResultWindowClosed()
    {
        if (Singleton<AppConfigManager>.Instance.RateWindowCanShow())
        {
            Singleton<UIManager>.Instance.ShowWindow<RateWindow>();
        }
        else
        {
            Singleton<AdsManager>.Instance.HandleAdsShow(OnAdsClosed);
        }
    }

    /// <summary>
    /// The ad result flag is ignored; the task completes either way.
    /// </summary>
    private void OnAdsClosed(bool r_)
    {
        Complete();
    }


    private void OnRateWindowClosed()
    {
        Complete();
    }


    /// <summary>
    /// Either result window closing leads to the same next step.
    /// </summary>
    private void OnWindowCloseEvents(BaseWindow w)
    {
        if (w.GetType() == typeof(DoubleCoinsWindow))
        {
            OnResultWindowClosed();
        }
        if (w.GetType() == typeof(EndRoundChestWindow))
        {
            OnResultWindowClosed();
        }

        if (w.GetType() == typeof(RateWindow))
        {
            OnRateWindowClosed();
        }
    }

    public override void Complete()
    {
        Singleton<UIManager>.Instance.UnSubscribeToCloseWindowEvent(this);
        base.Complete();

    }
}
