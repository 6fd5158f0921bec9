/*
 * Owner contact event whose EventType the caller picks, either the internal or the external change
 * value.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.AddinHost.Models
{
	public class OwnerContactChangedEventModel : EventModel<ContactModel>
	{
		public OwnerContactChangedEventModel(EventType eventType, ContactModel c) : base(eventType)
		{
			Payload = c;
		}
	}
}
