/*
 * Keeps a global flag that is true while the player presses UI, from both NGUI press events and
 * Unity EventSystem pointer events.
 */
using UnityEngine;
using System.Collections;
using Core;

public class TouchableUI : MonoBehaviour,UnityEngine.EventSystems.IEventSystemHandler,UnityEngine.EventSystems.IPointerUpHandler,UnityEngine.EventSystems.IPointerDownHandler
{
	public static bool Touched = false;

	void Update()
	{
		// In the editor the flag is cleared when the mouse button is no longer held; on devices it
		// is cleared when no touches remain.
		if(Application.platform == RuntimePlatform.WindowsEditor ||
		   Application.platform == RuntimePlatform.OSXEditor)
		{
			if(Touched)
			{
				if(!Input.GetMouseButtonDown(0) && !Input.GetMouseButton(0))
					Touched = false;
			}
		}
		else
		{
			if(Touched)
			{
				if(Input.touchCount == 0)
					Touched = false;
			}
		}

	}



	void Start ()
	{
		UIEventListener.Get(gameObject).onPress  += OnObjectHover;
		UIEventListener.Get(gameObject).onClick  += OnObjectClicked;
	}

	private void OnObjectHover(GameObject s, bool hover)
	{
		if (hover)
		{
			Touched = true;
			// Resets TapTime on SimplePlayerInput when a UI press starts.
			Singleton<SimplePlayerInput>.Instance.TapTime = 0f;
		}
		else
		{
			// Release clears the flag one frame later, so input code that runs in the same frame
			// still sees the press.
			StartCoroutine(WorkAroundDelayUnPress());
		}			
	}

	private void OnObjectClicked(GameObject s)
	{


	}


	
	IEnumerator WorkAroundDelayUnPress()
	{
		yield return null;
		Touched = false;
		
	}

	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
	{
		Touched = false;
	}
	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{
		Touched = true;
	}
	
}
