/*
 * Event arguments naming a terminated channel by id and giving the reason it ended, both fixed at
 * construction.
 */
using System;

namespace Device.Xsi.Client.EventArgs
{
  public class ChannelTerminatedEventArgs : System.EventArgs
    {
        public ChannelTerminatedEventArgs(string channelId, ChannelTerminatedReason channelTerminatedReason)
        {
            ChannelId = channelId;
            Reason = channelTerminatedReason;
        }

        public string ChannelId { get; }
        public ChannelTerminatedReason Reason { get; }
    }
}
