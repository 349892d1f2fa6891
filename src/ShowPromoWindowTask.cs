/*
 * Task that shows one promo window chosen by _type and completes when a promo window closes.
 * Activate subscribes to UIManager close events before showing the window, and Complete removes
 * that subscription before the base completion. The type must be set through the constructor or
 * SetType before Activate. The parameterless constructor leaves it at the enum default,
 * dailyAwards.
 */
using System;
using Core;
public class ShowPromoWindowTask : SubscribableTask<ShowPromoWindowTask>
{
    /// <summary>
    /// Each value maps to exactly one window in Activate: freeCoinsMini opens FreePromoWindow and
    /// freeCoinsFull opens FreeCoinsWindow.
    /// </summary>
    public enum Type
    {
        dailyAwards,
        gamesPlayed,
        discount,
        doubleCoins,
        freeCoinsMini,
        freeCoinsFull
    }

    private Type _type;

    /// <summary>
    /// Has an effect only before Activate, which reads _type once.
    /// </summary>
    public void SetType(Type t_)
    {
        _type = t_;
    }

    public ShowPromoWindowTask()
    {

    }

    public ShowPromoWindowTask(Type t_)
    {
        _type = t_;
    }

    /// <summary>
    /// The subscription comes first, so the task is already listening when the window appears. A
    /// _type outside the listed values, such as a cast integer, throws ArgumentOutOfRangeException
    /// after the subscription has been made.
    /// </summary>
    public override void Activate()
    {
        base.Activate();

        Singleton<UIManager>.Instance.SubscribeToCloseWindowEvent(this, OnWindowCloseEvents);

        switch (_type)
        {
            case Type.dailyAwards:
                {
                    Singleton<UIManager>.Instance.ShowWindow<DailyAwardWindow>();
                }
                break;

            case Type.gamesPlayed:
                {
                    Singleton<UIManager>.Instance.ShowWindow<GamesAwardWindow>();
                }
                break;

            case Type.discount:
                {
                    Singleton<UIManager>.Instance.ShowWindow<DiscountWindow>();
                }
                break;

            case Type.doubleCoins:
                {
                    Singleton<UIManager>.Instance.ShowWindow<DoubleCoinsWindow>();
                }
                break;

            case Type.freeCoinsMini:
                {
                    Singleton<UIManager>.Instance.ShowWindow<FreePromoWindow>();
                }
                break;

            case Type.freeCoinsFull:
                {
                    Singleton<UIManager>.Instance.ShowWindow<FreeCoinsWindow>();
                }
                break;


            default:
                throw new ArgumentOutOfRangeException();
        }
    }


    /// <summary>
    /// The closing of any of the six promo window types completes the task, not only the one this
    /// task opened; closes of other windows are ignored.
    /// </summary>
    private void OnWindowCloseEvents(BaseWindow w)
    {
        if (w.GetType() == typeof(DailyAwardWindow))
        {
            Complete();
        }
        if (w.GetType() == typeof(DiscountWindow))
        {
            Complete();
        }
        if (w.GetType() == typeof(GamesAwardWindow))
        {
            Complete();
        }
        if (w.GetType() == typeof(DoubleCoinsWindow))
        {
            Complete();
        }
        if (w.GetType() == typeof(FreeCoinsWindow))
        {
            Complete();
        }
        if (w.GetType() == typeof(FreePromoWindow))
        {
            Complete();
        }
    }

    /// <summary>
    /// Unsubscribes before the base completion, so no further close events reach this task.
    /// </summary>
    public override void Complete()
    {
        Singleton<UIManager>.Instance.UnSubscribeToCloseWindowEvent(this);
        base.Complete();

    }
}
