/*
 * Carries the login credentials and partner id for a credentials provider, both fixed at
 * construction. It also has a settable Auto flag and a cancellation token that defaults to
 * CancellationToken.None.
 */
using System.Security;
using System.Threading;

namespace IXRIRIX.Common.Core
{
    public class CredentialsProvider2Options
    {
        public bool Auto { get; set; }
        public LoginCredentials Credentials { get; }
        public string PartnerId { get; }
        public CancellationToken CancellationToken { get; set; }

        public CredentialsProvider2Options(LoginCredentials credentials, string partnerId)
        {
            this.Credentials = credentials;
            this.PartnerId = partnerId;
        }
    }
}
