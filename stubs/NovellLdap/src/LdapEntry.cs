// Stand-in for Novell.Directory.Ldap.NETStandard's LdapEntry: a DN and its attributes.
namespace Novell.Directory.Ldap
{
    public class LdapEntry
    {
        private readonly LdapAttributeSet _attributes;

        public LdapEntry(string dn, LdapAttributeSet attributes)
        {
            Dn = dn;
            _attributes = attributes;
        }

        public string Dn { get; }

        public LdapAttributeSet GetAttributeSet() => _attributes;
    }
}
