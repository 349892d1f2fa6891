using System.Collections.Generic;

/// <summary>
/// Adds handlers to a UIButton's onClick and removes them again. Every subscribe adds a new entry,
/// so subscribing twice runs the handler twice; unsubscribe removes one entry.
/// </summary>
public class UIActionsHelper
{
	private class Subscription
	{
		public UIButton button;
		public EventDelegate.Callback handler;
		public EventDelegate eventDelegate;
	}

	private List<Subscription> _subscriptions = new List<Subscription>();

	public void SubscribeToOnPressEvent(UIButton button, EventDelegate.Callback handler)
	{
		EventDelegate eventDelegate = new EventDelegate(handler);
		button.onClick.Add(eventDelegate);
		_subscriptions.Add(new Subscription { button = button, handler = handler, eventDelegate = eventDelegate });
	}

	public void UnSubscribeToOnPressEvent(UIButton button, EventDelegate.Callback handler)
	{
		for (int i = 0; i < _subscriptions.Count; i++)
		{
			Subscription s = _subscriptions[i];
			if (s.button == button && s.handler == handler)
			{
				button.onClick.Remove(s.eventDelegate);
				_subscriptions.RemoveAt(i);
				return;
			}
		}
	}
}
