// Stand-in for Novell.Directory.Ldap.NETStandard's Asn1Sequence: a BER SEQUENCE of elements.
using System.Collections.Generic;
using System.Linq;

namespace Novell.Directory.Ldap.Asn1
{
    public class Asn1Sequence : Asn1Object
    {
        private readonly List<Asn1Object> _items;

        public Asn1Sequence(int capacity)
        {
            _items = new List<Asn1Object>(capacity);
        }

        public void Add(Asn1Object item) => _items.Add(item);

        internal override int Tag => 0x30;

        internal override byte[] Contents(LberEncoder encoder) => _items.SelectMany(encoder.Encode).ToArray();
    }
}
