// Stand-in for ConnectSDK.Common.Exceptions.AuthorizeException (vendor ConnectSDK): the service refused the access token.
using System;

namespace ConnectSDK.Common.Exceptions
{
    public class AuthorizeException : Exception
    {
        public AuthorizeException(string message) : base(message)
        {
        }
    }
}
