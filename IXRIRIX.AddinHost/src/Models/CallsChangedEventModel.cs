/*
 * CallsChanged event whose payload wraps the merged calls; the constructor leaves Payload for the
 * caller to fill.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.AddinHost.Models
{
	public class CallsChangedEventModel : EventModel<CallsChangedEventModel.CallsChangedModel>
	{
		public CallsChangedEventModel() : base(EventType.CallsChanged)
		{
		}

		public class CallsChangedModel
		{
			public MergedCallModel[] Calls { get; set; }
		}
	}
}
