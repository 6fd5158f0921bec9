using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Networking
{
    /// <summary>
    /// HTTP clients that check server certificates the way PreferencesTcpClientFactory does:
    /// preferences or branding may waive the check, and branding may pin extra CA certificates.
    /// </summary>
    public class PreferencesHttpClientFactory : DefaultHttpClientFactory
    {
        public PreferencesHttpClientFactory()
        {
            PemCerts = CertificateUtils.ParsePem(UcEnvironment.CaCerts).ToArray();
        }

        public X509Certificate2[] PemCerts { get; }

        public override HttpClient CreateHttpClient(System.Func<HttpClientHandler, HttpMessageHandler> callback = null)
        {
            var handler = new HttpClientHandler { ServerCertificateCustomValidationCallback = (m, c, ch, e) => Validate(c, e) };
            return new HttpClient(callback == null ? handler : callback(handler));
        }

        private bool Validate(X509Certificate certificate, SslPolicyErrors errors)
        {
            if (Preferences.Preferences.Misc.IgnoreInvalidCertificates || Branding.Branding.General.IgnoreInvalidCertificates)
                return true;
            if (errors == SslPolicyErrors.None && Branding.Branding.Other.CertificateExtraValidation && PemCerts.Any())
                return CertificateUtils.VerifyCertificateAgainst(PemCerts, certificate);
            return errors == SslPolicyErrors.None;
        }
    }
}
