/*
 * Extends DefaultTcpClientFactory with a TLS certificate check driven by preferences and branding.
 * It uses CA certificates parsed once from UcEnvironment.CaCerts when the factory is built.
 */
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Networking
{
    public class PreferencesTcpClientFactory : DefaultTcpClientFactory
    {
        public PreferencesTcpClientFactory()
        {
            PemCerts = CertificateUtils.ParsePem(UcEnvironment.CaCerts).ToArray();
        }

        public X509Certificate2[] PemCerts { get; }

        protected override bool CertificateValidationCallback(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors errors)
        {
            bool ignoreInvalidCertsPreferences = Preferences.Preferences.Misc.IgnoreInvalidCertificates;
            bool ignoreInvalidCertsBranding = Branding.Branding.General.IgnoreInvalidCertificates;

            // Either setting accepts any certificate, even one with policy errors.
            if (ignoreInvalidCertsPreferences || ignoreInvalidCertsBranding)
            {
                return true;
            }

            // Extra checking runs only on a chain with no policy errors, only when branding asks
            // for it and only if some PEM certificates were parsed. Otherwise the plain error
            // result decides.
            if (errors == SslPolicyErrors.None
                && Branding.Branding.Other.CertificateExtraValidation
                && PemCerts.Any())
            {
                return CertificateUtils.VerifyCertificateAgainst(PemCerts, certificate);
            }

            return errors == SslPolicyErrors.None;
        }
    }
}
