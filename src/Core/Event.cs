namespace Core
{
	/// <summary>
	/// Base of the event payloads (see BaseWindowEvent).
	/// </summary>
	public class Event
	{
		public Event()
		{
		}
	}
}
