using System;

namespace IXRIRIX.Common.Networking
{
    /// <summary>
    /// Applies the user's and the branding's "ignore invalid certificates" setting to every client
    /// the inner factory makes, unless the caller chose explicitly.
    /// </summary>
    public class PreferencesSocketIoFactory : ISocketIoFactory
    {
        private readonly ISocketIoFactory _inner;

        public PreferencesSocketIoFactory(ISocketIoFactory inner)
        {
            _inner = inner;
        }

        public ISocketIoClient CreateClient(Uri uri, SocketIoParams options)
        {
            options = options ?? new SocketIoParams();
            if (options.IgnoreInvalidCertificates == null)
                options.IgnoreInvalidCertificates = Preferences.Preferences.Misc.IgnoreInvalidCertificates || Branding.Branding.General.IgnoreInvalidCertificates;
            return _inner.CreateClient(uri, options);
        }
    }
}
