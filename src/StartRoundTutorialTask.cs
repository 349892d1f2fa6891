/*
 * On level 1, when TutorialWindow allows it, shows the tutorial and waits for that window to close
 * before completing; otherwise it completes at once.
 */
using UnityEngine;
using Core;

public class StartRoundTutorialTask : Core.SubscribableTask<StartRoundTutorialTask>
{    

    public StartRoundTutorialTask() 
    {
        
    }

    public override void Activate()
    {
        base.Activate();

        if (Singleton<Hero>.Instance.CurrentLevel.Number == 1 && TutorialWindow.CanShowTime() )
        {
            Singleton<UIManager>.Instance.SubscribeToCloseWindowEvent(this, OnWindowCloseEvents);
            Singleton<UIManager>.Instance.ShowWindow<TutorialWindow>();
        }
        else
        {
            Complete();
        }
    }

    private void OnWindowCloseEvents(BaseWindow w)
    {
        if (w.GetType() == typeof(TutorialWindow))
        {
            Complete();
        }
    }

    public override void Complete()
    {
        Singleton<UIManager>.Instance.UnSubscribeToCloseWindowEvent(this);
        // The loading popup appears on every completion, whether or not the tutorial was shown.
        Singleton<UIManager>.Instance.ShowPopup<LoadingWindow>();
        base.Complete();
    }

    public override void Fail(object failReason = null)
    {
        Singleton<UIManager>.Instance.UnSubscribeToCloseWindowEvent(this);
        base.Fail();
    }
}
