/*
 * Ensures the player has a user name before a round starts. With a name it completes at once.
 * Without one it shows UserNameWindow, and when that window closes it completes if a name was set,
 * or shows a notification and fails.
 */
using UnityEngine;
using Core;
using Debug = UnityEngine.Debug;

public class StartRoundUserNameTask : Core.SubscribableTask<StartRoundUserNameTask>
{
    public StartRoundUserNameTask() 
    {
        
    }

    public override void Activate()
    {
        base.Activate();

        UserInfoModel userModel = Singleton<PlayerModelManager>.Instance.userInfoModel;

        if (string.IsNullOrEmpty(userModel.userName))
        {
            Singleton<UIManager>.Instance.SubscribeToCloseWindowEvent(this, OnWindowCloseEvents);
            Singleton<UIManager>.Instance.ShowWindow<UserNameWindow>();
        }
        else
        {
            Complete();
        }
    }

    private void OnWindowCloseEvents(BaseWindow w)
    {
        if (w.GetType() == typeof(UserNameWindow) )
        {
            // Checked again on close, so closing the window without setting a name fails the round
            // start.
            if (string.IsNullOrEmpty(Singleton<PlayerModelManager>.Instance.userInfoModel.userName))
            {
                Singleton<UIManager>.Instance.ShowInGameNotification(InGameNotificationWindow.InGameWindowType.userNameEmpty, null);
                Fail("UserName empty");
            }else
            {
                Complete();
            }
        }
    }

    public override void Complete()
    {
        // Unsubscribing on both outcomes keeps later window closes from reaching a finished task.
        Singleton<UIManager>.Instance.UnSubscribeToCloseWindowEvent(this);            
        base.Complete();
    }

    public override void Fail(object failReason = null)
    {
        Debug.LogError("StartRoundUserNameTask FAIL reson:" + failReason.ToString());
        Singleton<UIManager>.Instance.UnSubscribeToCloseWindowEvent(this);
        base.Fail();
    }
}
