// Stand-in for Novell.Directory.Ldap.NETStandard's LdapAttribute: the values of one attribute of an entry.
using System.Linq;
using System.Text;

namespace Novell.Directory.Ldap
{
    public class LdapAttribute
    {
        public LdapAttribute(string name, byte[][] values)
        {
            Name = name;
            ByteValueArray = values;
        }

        public string Name { get; }

        public byte[][] ByteValueArray { get; }

        public string[] StringValueArray => ByteValueArray.Select(v => Encoding.UTF8.GetString(v)).ToArray();
    }
}
