/*
 * Typed view of EventModel: the setter stores into the base object, and the getter casts it back
 * to T.
 */
namespace IXRIRIX.AddinHost.Models
{
	public abstract class EventModel<T> : EventModel
	{
		protected EventModel(EventType eventType) : base(eventType)
		{
		}

		public new T Payload
		{
			get => (T)base.Payload;
			set => base.Payload = value;
		}
	}
}
