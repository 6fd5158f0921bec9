// Stand-in for Novell.Directory.Ldap.NETStandard's LdapConnectionOptions: TLS on connect and a certificate check.
using System.Net.Security;

namespace Novell.Directory.Ldap
{
    public class LdapConnectionOptions
    {
        internal bool Ssl { get; private set; }

        internal RemoteCertificateValidationCallback CertificateValidation { get; private set; }

        public LdapConnectionOptions UseSsl()
        {
            Ssl = true;
            return this;
        }

        public LdapConnectionOptions ConfigureRemoteCertificateValidationCallback(RemoteCertificateValidationCallback callback)
        {
            CertificateValidation = callback;
            return this;
        }
    }
}
