using System;

namespace IXRIRIX.Common.OAuth
{
    // A sign-in or token request that failed.
    public class OAuthException : Exception
    {
        public OAuthException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
