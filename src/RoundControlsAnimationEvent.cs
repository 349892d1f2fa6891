/*
 * Relays the control panel's animation events to the RoundControls reference set in the inspector.
 */
using UnityEngine;

public class RoundControlsAnimationEvent : MonoBehaviour
{
	[SerializeField]
	private RoundControls roundControls;

    public void OnStartHide()
    {
        roundControls.OnStartHide();
    }

    public void OnStartShow()
    {
        roundControls.OnStartShow();
    }
  

}
