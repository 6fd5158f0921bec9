/*
 * Event data carrying a LoginCredentials value, set only through the constructor, then read-only.
 */
using IXRIRIX.Common.Core;

namespace IXRIRIX.Domain.EventArgs
{
    public class LoggedEventArgs : System.EventArgs
    {
        public LoginCredentials Credentials { get; }

        public LoggedEventArgs(LoginCredentials credentials)
        {
            Credentials = credentials;
        }
    }
}
