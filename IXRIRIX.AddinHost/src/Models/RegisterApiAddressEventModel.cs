/*
 * RegisterApiAddress event holding the address in its own property; Payload stays null.
 */
namespace IXRIRIX.AddinHost.Models
{
	public class RegisterApiAddressEventModel : EventModel
	{
		public string ApiAddress { get; }

		public RegisterApiAddressEventModel(string apiAddress) : base(EventType.RegisterApiAddress)
		{
			ApiAddress = apiAddress;
		}
	}
}
