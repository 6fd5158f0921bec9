// Stand-in for Novell.Directory.Ldap.NETStandard's Asn1OctetString: a BER OCTET STRING.
namespace Novell.Directory.Ldap.Asn1
{
    public class Asn1OctetString : Asn1Object
    {
        private readonly byte[] _value;

        public Asn1OctetString(byte[] value)
        {
            _value = value ?? new byte[0];
        }

        internal override int Tag => 0x04;

        internal override byte[] Contents(LberEncoder encoder) => _value;
    }
}
