/*
 * Base event with a fixed EventType and an untyped, settable payload.
 */
namespace IXRIRIX.AddinHost.Models
{
	public class EventModel
	{
		public EventModel(EventType eventType)
		{
			EventType = eventType;
		}

		public object Payload { get; set; }

		public EventType EventType { get; }
	}
}
