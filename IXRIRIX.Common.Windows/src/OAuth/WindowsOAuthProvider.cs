using IXRIRIX.Common.OAuth;

namespace IXRIRIX.Common.Windows.OAuth
{
    // Sign-in on Windows: the system browser with a loopback listener at the redirect URI, as DefaultOAuthProvider does.
    public class WindowsOAuthProvider : DefaultOAuthProvider
    {
    }
}
