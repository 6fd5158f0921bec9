/*
 * Packs a call action request (action, call id, optional destination and consult call id) into a
 * CallActionRequest event. The parameters mirror IAddinHost.DoCallAction, with both optional
 * values defaulting to null.
 */
using IXRIRIX.Common;

namespace IXRIRIX.AddinHost.Models
{
	public class CallActionEventModel : EventModel<CallActionEventModel.EventPayload>
	{
		public CallActionEventModel(CallAction callAction, string callId, string destination = null, string consultCallId = null) : base(EventType.CallActionRequest)
		{
			Payload = new EventPayload
			{
				CallAction = callAction,
				CallId = callId,
				Destination = destination,
				ConsultCallId = consultCallId
			};
		}

		public class EventPayload
		{
			public CallAction CallAction { get; set; }
			public string CallId { get; set; }
			public string Destination { get; set; }
			public string ConsultCallId { get; set; }
		}
	}
}
