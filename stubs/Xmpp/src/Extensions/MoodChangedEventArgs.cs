// Stand-in for XMPPEngineer.Extensions.MoodChangedEventArgs (vendor XMPP library): a contact's mood changed.
using System;

namespace XMPPEngineer.Extensions
{
    public class MoodChangedEventArgs : EventArgs
    {
        public MoodChangedEventArgs(Jid jid)
        {
            Jid = jid;
        }

        public Jid Jid { get; }
    }
}
