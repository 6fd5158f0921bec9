// Stand-in for XMPPEngineer.Extensions.AvatarChangedEventArgs (vendor XMPP library): a contact's avatar changed.
using System;

namespace XMPPEngineer.Extensions
{
    public class AvatarChangedEventArgs : EventArgs
    {
        public AvatarChangedEventArgs(Jid jid)
        {
            Jid = jid;
        }

        public Jid Jid { get; }
    }
}
