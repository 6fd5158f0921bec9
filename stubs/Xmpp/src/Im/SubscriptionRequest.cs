// Stand-in for XMPPEngineer.Im.SubscriptionRequest (vendor XMPP library): decides whether a contact may see our presence.
namespace XMPPEngineer.Im
{
    public delegate bool SubscriptionRequest(Jid from);
}
