/*
 * RestartRequired event whose payload, passed in already built, holds a free-text reason.
 */
namespace IXRIRIX.AddinHost.Models
{
	public class RestartRequiredEventModel : EventModel<RestartRequiredEventModel.RestartRequiredPayload>
	{
		public RestartRequiredEventModel(RestartRequiredPayload p) : base(EventType.RestartRequired)
		{
			Payload = p;
		}

		public class RestartRequiredPayload
		{
			public string Reason { get; set; }
		}
	}
}
