using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// Keeps the active tasks, so a task can find other running tasks by type.
	/// </summary>
	public static class Manager
	{
		private static List<Task> _active = new List<Task>();

		/// <summary>
		/// Active tasks of exactly the type id, in launch order; null when there are none.
		/// </summary>
		public static List<Task> FindActive(System.Type id)
		{
			List<Task> found = _active.FindAll(t => t.GetType() == id);
			return found.Count > 0 ? found : null;
		}

		internal static void Register(Task task)
		{
			if (!_active.Contains(task))
			{
				_active.Add(task);
			}
		}

		internal static void Unregister(Task task)
		{
			_active.Remove(task);
		}
	}
}
