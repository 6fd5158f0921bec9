/*
 * DndChanged event carrying the new flag as a property, not Payload.
 */
namespace IXRIRIX.AddinHost.Models
{
	public class DndChangedEventModel : EventModel
	{
		public bool IsDnd { get; }

		public DndChangedEventModel(bool isDnd) : base(EventType.DndChanged)
		{
			IsDnd = isDnd;
		}
	}
}
