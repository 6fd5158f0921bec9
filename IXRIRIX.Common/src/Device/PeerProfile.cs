/*
 * Mutable profile data for a peer. Clone makes a shallow copy, so the copy shares the same Photo
 * instance; Empty returns a new instance with every property unset.
 */
using System;
using IXRIRIX.Common.Graphics;

namespace IXRIRIX.Common.Device
{
    public class PeerProfile : ICloneable
    {
        public static PeerProfile Empty() => new PeerProfile();
        public DateTime? Birthday { get; set; }
        public string Description { get; set; }
        public RawImage Photo { get; set; }
        public string Fullname { get; set; }
        public string Nickname { get; set; }

        public object Clone() => MemberwiseClone();
    }
}
