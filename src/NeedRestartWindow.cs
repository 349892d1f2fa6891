/*
 * A window that cannot be closed, whose only button quits the application.
 */
using UnityEngine;

public class NeedRestartWindow : BaseWindow
{
    [SerializeField]
    private UIButton _btnOk;

    /// <summary>
    /// Subscribed once in Start rather than on each show, and OnHide never unsubscribes it.
    /// </summary>
    private void Start()
    {
        SubscribeToEvent(_btnOk, _btnOk.onClick, OnButtonOk);
    }

    protected override void OnShow(BaseWindowOpenArgs args)
    {
        Unclosable = true;
    }

    protected override void OnHide()
    {
    }

    private void OnButtonOk()
    {
        Application.Quit();
    }
}
