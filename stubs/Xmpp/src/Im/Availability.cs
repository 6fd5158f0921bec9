// Stand-in for XMPPEngineer.Im.Availability (vendor XMPP library): a presence's availability (RFC 6121 show values).
namespace XMPPEngineer.Im
{
    public enum Availability
    {
        Offline,
        Online,
        Away,
        Chat,
        Dnd,
        ExtendedAway
    }
}
