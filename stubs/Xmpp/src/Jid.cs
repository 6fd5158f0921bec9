// Stand-in for XMPPEngineer.Jid (vendor XMPP library): an XMPP address node@domain/resource.
namespace XMPPEngineer
{
    public class Jid
    {
        public Jid(string jid)
        {
            var slash = jid.IndexOf('/');
            var bare = slash < 0 ? jid : jid.Substring(0, slash);
            Resource = slash < 0 ? null : jid.Substring(slash + 1);
            var at = bare.IndexOf('@');
            Node = at < 0 ? null : bare.Substring(0, at);
            Domain = at < 0 ? bare : bare.Substring(at + 1);
        }

        public string Node { get; }

        public string Domain { get; }

        public string Resource { get; }

        public override string ToString() => (Node == null ? "" : Node + "@") + Domain + (Resource == null ? "" : "/" + Resource);
    }
}
