// Stand-in for Novell.Directory.Ldap.NETStandard's Asn1Integer: a BER INTEGER.
using System.Collections.Generic;

namespace Novell.Directory.Ldap.Asn1
{
    public class Asn1Integer : Asn1Object
    {
        private readonly long _value;

        public Asn1Integer(int value)
        {
            _value = value;
        }

        internal override int Tag => 0x02;

        internal override byte[] Contents(LberEncoder encoder)
        {
            var bytes = new List<byte>();
            var v = _value;
            do
            {
                bytes.Insert(0, (byte)v);
                v >>= 8;
            }
            while (!((v == 0 && (bytes[0] & 0x80) == 0) || (v == -1 && (bytes[0] & 0x80) != 0)));
            return bytes.ToArray();
        }
    }
}
