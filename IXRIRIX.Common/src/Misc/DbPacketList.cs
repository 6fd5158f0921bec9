/*
 * Presents the child elements of one XElement as DbPackets. Enumeration wraps each current child
 * in a new DbPacket, so the list reads the element live and keeps no separate collection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace IXRIRIX.Common.Misc
{
    public class DbPacketList : IEnumerable<DbPacket>
    {
        public DbPacketList(
            XElement xElement)
        {
            XElement = xElement;
        }

        public XElement XElement { get; }

        public void Add(
            DbPacket packet)
        {
            XElement.Add(packet.XElement);
        }

        public IEnumerator<DbPacket> GetEnumerator()
        {
            return XElement.Elements()
                .Select(s => new DbPacket(s)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
