/*
 * MakeCallRequest event whose payload is the request model given to the constructor.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.AddinHost.Models
{
	public class MakeCallRequestEventModel : EventModel<MakeCallRequestModel>
	{
		public MakeCallRequestEventModel(MakeCallRequestModel r) : base(EventType.MakeCallRequest)
		{
			Payload = r;
		}
	}
}
