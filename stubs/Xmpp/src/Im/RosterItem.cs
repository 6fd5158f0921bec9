// Stand-in for XMPPEngineer.Im.RosterItem (vendor XMPP library): one contact of the user's roster.
namespace XMPPEngineer.Im
{
    public class RosterItem
    {
        public RosterItem(Jid jid, string name)
        {
            Jid = jid;
            Name = name;
        }

        public Jid Jid { get; }

        public string Name { get; }
    }
}
