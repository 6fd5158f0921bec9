// Stand-in for Novell.Directory.Ldap.NETStandard's LdapSearchConstraints: time limit and request controls.
namespace Novell.Directory.Ldap
{
    public class LdapSearchConstraints
    {
        internal LdapControl[] Controls { get; private set; } = new LdapControl[0];

        public int TimeLimit { get; set; }

        public void SetControls(LdapControl control)
        {
            Controls = new[] { control };
        }
    }
}
