// Stand-in for Novell.Directory.Ldap.NETStandard's SimplePagedResultsControl (RFC 2696): page size and cookie.
using Novell.Directory.Ldap.Asn1;

namespace Novell.Directory.Ldap.Controls
{
    public class SimplePagedResultsControl : LdapControl
    {
        public const string PagedResultsOid = "1.2.840.113556.1.4.319";

        public SimplePagedResultsControl(string oid, bool critical, byte[] values) : base(oid, critical, values)
        {
            Cookie = LberEncoder.ReadSequence(values)[1];
        }

        public SimplePagedResultsControl(int size, byte[] cookie) : this(PagedResultsOid, false, Encode(size, cookie))
        {
        }

        public static byte[] GetEmptyCookie => new byte[0];

        public byte[] Cookie { get; }

        private static byte[] Encode(int size, byte[] cookie)
        {
            var value = new Asn1Sequence(2);
            value.Add(new Asn1Integer(size));
            value.Add(new Asn1OctetString(cookie));
            return value.GetEncoding(new LberEncoder());
        }
    }
}
