// Stand-in for Novell.Directory.Ldap.NETStandard's LdapAttributeSet: an entry's attributes by name (any case).
using System;
using System.Collections.Generic;

namespace Novell.Directory.Ldap
{
    public class LdapAttributeSet : Dictionary<string, LdapAttribute>
    {
        public LdapAttributeSet() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
