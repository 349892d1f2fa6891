/*
 * Base for tabs inside a window that switches the tab object on or off and runs the subclass hook
 * only on an actual change.
 */
using UnityEngine;

public abstract class BaseWindowTab : MonoBehaviour
{
	public void ShowTab ()
	{
		// An already active tab returns early, so OnShowTab is not run twice.
		if (gameObject.activeSelf) 
		{
			return;
		}

		NGUITools.SetActive(gameObject, true);
		OnShowTab();
	}

	public void HideTab ()
	{
		if (!gameObject.activeSelf) 
		{
			return;
		}

		NGUITools.SetActive(gameObject, false);
		OnHideTab();
	}

	protected abstract void Awake();
	protected abstract void OnShowTab ();
	protected abstract void OnHideTab (); 

}
