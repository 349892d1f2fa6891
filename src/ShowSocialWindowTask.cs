/*
 * Task that opens a social window chosen by _type, but first requires social authorisation. If the
 * player is not authorised, it shows NoSocialWindow. When that window closes, the task continues
 * only if the player has authorised in the meantime; otherwise it completes. Close events arrive
 * through one UIManager subscription made in Activate and removed in Complete. The closing of a
 * SocialRequestWindow or an InviteFriendsWindow ends the task.
 */
using System;
using Core;
public class ShowSocialWindowTask : SubscribableTask<ShowSocialWindowTask>
{
    /// <summary>
    /// vkInvite and vkRequest open SocialRequestWindow, the two invite values open
    /// InviteFriendsWindow, and simpleAuth opens nothing.
    /// </summary>
    public enum Type
    {
        vkInvite,
        vkRequest,
        inviteForCoins,
        inviteForMass,
        simpleAuth
    }

    private Type _type;

    public void SetType(Type t_)
    {
        _type = t_;
    }

    public ShowSocialWindowTask()
    {

    }

    public ShowSocialWindowTask(Type t_)
    {
        _type = t_;
    }

    /// <summary>
    /// Subscribing before either branch means the NoSocialWindow close is also caught.
    /// </summary>
    public override void Activate()
    {
        base.Activate();

        Singleton<UIManager>.Instance.SubscribeToCloseWindowEvent(this, OnWindowCloseEvents);

        if (!SocialManager.GetIsSocialAuthed())
        {
            Singleton<UIManager>.Instance.ShowWindow<NoSocialWindow>();
        }
        else
        {
            ProcessShowSocialWindow();
        }
    }

    /// <summary>
    /// Each window receives its mode as an integer from the target window's own enum, wrapped in
    /// BaseWindowOpenArgsInteger. An unlisted _type throws ArgumentOutOfRangeException.
    /// </summary>
    private void ProcessShowSocialWindow()
    {
        switch (_type)
        {
            case Type.vkInvite:
                {
                    Singleton<UIManager>.Instance.ShowWindow<SocialRequestWindow>(new BaseWindowOpenArgsInteger((int)SocialRequestWindow.RequestType.invite));
                }
                break;

            case Type.vkRequest:
                {
                    Singleton<UIManager>.Instance.ShowWindow<SocialRequestWindow>(new BaseWindowOpenArgsInteger((int)SocialRequestWindow.RequestType.request));
                }
                break;

            case Type.inviteForCoins:
                {
                    Singleton<UIManager>.Instance.ShowWindow<InviteFriendsWindow>(new BaseWindowOpenArgsInteger((int)InviteFriendsWindow.InviteType.forCoins));
                }
                break;

            case Type.inviteForMass:
                {
                    Singleton<UIManager>.Instance.ShowWindow<InviteFriendsWindow>(new BaseWindowOpenArgsInteger((int)InviteFriendsWindow.InviteType.forMass));
                }
                break;

            // Authorisation was all this type asked for: nothing more to show.
            case Type.simpleAuth:
                Complete();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Re-checks authorisation after the prompt: a player who is still unauthorised ends the task
    /// without seeing the requested window.
    /// </summary>
    private void OnNoSocialWindowClosed()
    {
        if (!SocialManager.GetIsSocialAuthed())
        {
            Complete();
        }
        else
        {
            ProcessShowSocialWindow();
        }
    }

    /// <summary>
    /// Any close of NoSocialWindow triggers the check, including one not opened by this task.
    /// </summary>
    private void OnWindowCloseEvents(BaseWindow w)
    {
        if (w.GetType() == typeof(NoSocialWindow))
        {
            OnNoSocialWindowClosed();
        }
        if (w.GetType() == typeof(SocialRequestWindow))
        {
            Complete();
        }
        if (w.GetType() == typeof(InviteFriendsWindow))
        {
            Complete();
        }
    }

    /// <summary>
    /// Unsubscribes first, so a close event raised later cannot call back into a finished task.
    /// </summary>
    public override void Complete()
    {
        Singleton<UIManager>.Instance.UnSubscribeToCloseWindowEvent(this);
        base.Complete();

    }
}
