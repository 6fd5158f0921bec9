using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace IXRIRIX.Common.Utils
{
    public static class CertificateUtils
    {
        private static readonly Regex PemBlock = new Regex("-----BEGIN CERTIFICATE-----(.*?)-----END CERTIFICATE-----", RegexOptions.Singleline);

        // Thumbprint of the certificate that signed the file (Authenticode); false when it is unsigned or changed since.
        public static bool TryGetCertificateThumbrintFromFile(string file, out string thumbprint, out Exception exception)
        {
            thumbprint = null;
            exception = null;
            try
            {
                // The file must be what was signed: under Mono, Mono.Security's Authenticode verifier compares its digest
                // (reason 2: the digest does not match the signature).
                if (Type.GetType("Mono.Runtime") != null && new Mono.Security.Authenticode.AuthenticodeDeformatter(file).Reason == 2)
                    throw new CryptographicException("The file was changed after it was signed.");
                using (var cert = new X509Certificate2(X509Certificate.CreateFromSignedFile(file)))
                    thumbprint = cert.Thumbprint;
                return true;
            }
            catch (Exception e)
            {
                exception = e;
                return false;
            }
        }

        public static IEnumerable<X509Certificate2> ParsePem(string pem)
        {
            if (string.IsNullOrEmpty(pem)) yield break;
            foreach (Match m in PemBlock.Matches(pem))
                yield return new X509Certificate2(Convert.FromBase64String(Regex.Replace(m.Groups[1].Value, @"\s", "")));
        }

        // True when the certificate chains up to one of the given root certificates.
        public static bool VerifyCertificateAgainst(X509Certificate2[] roots, X509Certificate certificate)
        {
            using (var chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
                chain.ChainPolicy.ExtraStore.AddRange(roots);
                if (!chain.Build(new X509Certificate2(certificate))) return false;
                var root = chain.ChainElements[chain.ChainElements.Count - 1].Certificate;
                return roots.Any(r => string.Equals(r.Thumbprint, root.Thumbprint, StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
