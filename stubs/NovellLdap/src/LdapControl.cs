// Stand-in for Novell.Directory.Ldap.NETStandard's LdapControl: an LDAP control (OID, criticality, BER value).
namespace Novell.Directory.Ldap
{
    public class LdapControl
    {
        public LdapControl(string oid, bool critical, byte[] values)
        {
            Id = oid;
            Critical = critical;
            Value = values;
        }

        public string Id { get; }

        public bool Critical { get; }

        internal byte[] Value { get; set; }
    }
}
