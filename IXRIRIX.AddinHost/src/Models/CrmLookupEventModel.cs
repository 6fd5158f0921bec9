/*
 * CrmLookup event bundling the call, the CRM contact match and the phone number looked up into one
 * payload, all set at construction.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.AddinHost.Models
{
	public class CrmLookupEventModel : EventModel<CrmLookupEventModel.EventPayload>
	{
		public CrmLookupEventModel(MergedCallModel call, CrmContactInfoModel result, PhoneNumberModel number) : base(EventType.CrmLookup)
		{
			Payload = new EventPayload
			{
				Call = call, 
				Result = result, 
				Number = number
			};
		}

		public class EventPayload
		{
			public MergedCallModel Call { get; set; }
			public CrmContactInfoModel Result { get; set; }
			public PhoneNumberModel Number { get; set; }
		}
	}
}
