// Stand-in for Novell.Directory.Ldap.NETStandard's LberEncoder: BER tag, length and contents of an element;
// ReadSequence splits an encoded SEQUENCE into the contents of its elements.
using System.Collections.Generic;
using System.Linq;

namespace Novell.Directory.Ldap.Asn1
{
    public class LberEncoder
    {
        internal byte[] Encode(Asn1Object item) => Ber.Element(item.Tag, item.Contents(this));

        internal static List<byte[]> ReadSequence(byte[] encoded) => Ber.Items(Ber.Items(encoded)[0].Contents).Select(i => i.Contents).ToList();
    }
}
