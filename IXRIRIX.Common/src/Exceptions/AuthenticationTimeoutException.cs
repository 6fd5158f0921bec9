/*
 * Exception that carries no message or data of its own, only its type.
 */
using System;

namespace IXRIRIX.Common.Exceptions
{
    public class AuthenticationTimeoutException : Exception
    {
        public AuthenticationTimeoutException()
        { }
    }
}
