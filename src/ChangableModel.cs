/*
 * Base class that lets subclasses notify subscribed callbacks through the protected OnChange; all
 * listeners are combined into one multicast delegate.
 */
using System;

[Serializable]
public class ChangableModel
{
	public delegate void OnChangeDelegate ();
	private OnChangeDelegate _onChangeListeners;

	#region AddListenerOnChange / RemoveListenerOnChange
	public void AddListenerOnChange (OnChangeDelegate listener)
	{
		if (this._onChangeListeners == null) {
			this._onChangeListeners = listener;
		} else {
			this._onChangeListeners += listener;
		}
	}

	public void RemoveListenerOnChange (OnChangeDelegate listener)
	{
		if (this._onChangeListeners != null) {
			this._onChangeListeners -= listener;
		}
	}
	#endregion

	#region OnChange
	protected void OnChange ()
	{
		// Removing the last listener leaves the delegate null, which is why it is checked before
		// invoking.
		if (this._onChangeListeners != null) {
			this._onChangeListeners.Invoke ();
		}
	}
	#endregion
}
