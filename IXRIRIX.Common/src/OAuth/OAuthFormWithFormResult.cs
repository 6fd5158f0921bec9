using System;

namespace IXRIRIX.Common.OAuth
{
    /// <summary>
    /// The redirect URI (with the response parameters in its query) at which sign-in finished.
    /// </summary>
    public class OAuthFormWithFormResult
    {
        public OAuthFormWithFormResult(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }
}
