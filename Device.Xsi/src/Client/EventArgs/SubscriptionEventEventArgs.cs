/*
 * Event arguments carrying a single SubscriptionEvent, set through the constructor and read-only
 * afterwards.
 */
using System;

namespace Device.Xsi.Client.EventArgs
{
  public class SubscriptionEventEventArgs : System.EventArgs
    {
        public SubscriptionEventEventArgs(SubscriptionEvent e)
        {
            Event = e;
        }

        public SubscriptionEvent Event { get; }
    }
}
