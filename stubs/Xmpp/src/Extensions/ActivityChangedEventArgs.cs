// Stand-in for XMPPEngineer.Extensions.ActivityChangedEventArgs (vendor XMPP library): a contact's activity changed.
using System;

namespace XMPPEngineer.Extensions
{
    public class ActivityChangedEventArgs : EventArgs
    {
        public ActivityChangedEventArgs(Jid jid)
        {
            Jid = jid;
        }

        public Jid Jid { get; }
    }
}
