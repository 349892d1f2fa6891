using System;
using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// A task whose callbacks receive the task itself as its own type. Handlers taking Core.Task
	/// bind as well, since T is a Core.Task.
	/// </summary>
	public class SubscribableTask<T> : Task where T : SubscribableTask<T>
	{
		private List<Action<T>> _onComplete = new List<Action<T>>();
		private List<Action<T>> _onFail = new List<Action<T>>();

		public void AddOnComplete(Action<T> callback)
		{
			_onComplete.Add(callback);
		}

		public void AddOnFail(Action<T> callback)
		{
			_onFail.Add(callback);
		}

		protected override void OnCompleted()
		{
			Notify(_onComplete);
		}

		protected override void OnFailed()
		{
			Notify(_onFail);
		}

		private void Notify(List<Action<T>> callbacks)
		{
			// A copy, so a callback may subscribe to the list while it runs.
			foreach (Action<T> callback in callbacks.ToArray())
			{
				callback((T)this);
			}
		}
	}
}
