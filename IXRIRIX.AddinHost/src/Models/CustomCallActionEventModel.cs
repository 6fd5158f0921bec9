/*
 * CustomCallAction event whose payload is the custom call action model passed in.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.AddinHost.Models
{
	public class CustomCallActionEventModel : EventModel<CustomCallActionModel>
	{
		public CustomCallActionEventModel(CustomCallActionModel payload) : base(EventType.CustomCallAction)
		{
			Payload = payload;
		}
	}
}
