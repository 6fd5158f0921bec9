// Stand-in for Novell.Directory.Ldap.NETStandard's Asn1Object: a BER element (tag and contents).
namespace Novell.Directory.Ldap.Asn1
{
    public abstract class Asn1Object
    {
        internal abstract int Tag { get; }

        internal abstract byte[] Contents(LberEncoder encoder);

        public byte[] GetEncoding(LberEncoder encoder) => encoder.Encode(this);
    }
}
