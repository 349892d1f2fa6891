/*
 * Forwards description updates to the tutorial window when it is the open window, and replays the
 * Change animation on this object's Animator.
 */
using UnityEngine;

public class TutorialDescController : Singleton<TutorialDescController>
{
    public void UpdateDesc()
    {
        if (Singleton<UIManager>.Instance.curOpenedWindow is TutorialWindow)
        {
            (Singleton<UIManager>.Instance.curOpenedWindow as TutorialWindow).UpdateDesc();
        }
    }

    public void PlayAnimation()
    {
        GetComponent<Animator>().Play(Animator.StringToHash("Change"), 0, 0.00001f);
    }
}
