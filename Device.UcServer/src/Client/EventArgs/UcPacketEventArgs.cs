/*
 * Event data that hands one DbPacket, given at construction, to handlers.
 */
using System;

using IXRIRIX.Common.Misc;

namespace Device.UcServer.Client.EventArgs
{
    public class UcPacketEventArgs : System.EventArgs
    {
        public UcPacketEventArgs(DbPacket packet)
        {
            Packet = packet;
        }

        public DbPacket Packet { get; }
    }
}
