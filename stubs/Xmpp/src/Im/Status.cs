// Stand-in for XMPPEngineer.Im.Status (vendor XMPP library): a contact's availability and status message.
namespace XMPPEngineer.Im
{
    public class Status
    {
        public Status(Availability availability, string message)
        {
            Availability = availability;
            Message = message;
        }

        public Availability Availability { get; }

        public string Message { get; }
    }
}
