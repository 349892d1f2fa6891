namespace Core
{
	/// <summary>
	/// A unit of work: Launch registers it as active and activates it; Complete or Fail ends it
	/// once, unregisters it and then tells the subscribers.
	/// </summary>
	public class Task
	{
		private bool _finished;

		/// <summary>
		/// Set by SequenceTask on its steps: a finished step stays registered as active until the
		/// whole sequence ends, so a later step can still find it through Manager.FindActive.
		/// </summary>
		internal bool KeepActiveWhenDone;

		public static System.Type GetTypeId<T>() where T : Task
		{
			return typeof(T);
		}

		public void Launch()
		{
			Manager.Register(this);
			Activate();
		}

		public virtual void Activate()
		{
		}

		/// <summary>
		/// Only the first Complete or Fail counts; later calls do nothing.
		/// </summary>
		public virtual void Complete()
		{
			if (!Finish())
			{
				return;
			}
			OnCompleted();
		}

		public virtual void Fail(object failReason = null)
		{
			if (!Finish())
			{
				return;
			}
			OnFailed();
		}

		protected virtual void OnCompleted()
		{
		}

		protected virtual void OnFailed()
		{
		}

		private bool Finish()
		{
			if (_finished)
			{
				return false;
			}
			_finished = true;
			if (!KeepActiveWhenDone)
			{
				Manager.Unregister(this);
			}
			return true;
		}
	}
}
