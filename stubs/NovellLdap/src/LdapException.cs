// Stand-in for Novell.Directory.Ldap.NETStandard's LdapException: carries the server's result code and message.
using System;

namespace Novell.Directory.Ldap
{
    public class LdapException : Exception
    {
        public LdapException(string message) : base(message)
        {
        }

        internal LdapException(string message, int resultCode, string ldapErrorMessage, Exception inner) : base(message, inner)
        {
            ResultCode = resultCode;
            LdapErrorMessage = ldapErrorMessage;
        }

        public int ResultCode { get; }

        public string LdapErrorMessage { get; }
    }
}
