// Stand-in for Novell.Directory.Ldap.NETStandard's search results: the entries and the response controls.
using System.Threading.Tasks;

namespace Novell.Directory.Ldap
{
    public class LdapSearchResults
    {
        private readonly LdapEntry[] _entries;

        internal LdapSearchResults(LdapEntry[] entries, LdapControl[] responseControls)
        {
            _entries = entries;
            ResponseControls = responseControls;
        }

        public LdapControl[] ResponseControls { get; }

        public Task<LdapEntry[]> ToArrayAsync() => Task.FromResult(_entries);
    }
}
