/*
 * AvailabilityChanged event whose AvailabilityPair payload the caller sets after construction.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Core;

namespace IXRIRIX.AddinHost.Models
{
	public class AvailabilityChangedEventModel : EventModel<AvailabilityPair>
	{
		public AvailabilityChangedEventModel() : base(EventType.AvailabilityChanged)
		{
		}
	}
}
