/*
 * Exception taking a required message and an optional inner exception that defaults to null.
 */
using System;

namespace IXRIRIX.Common.Exceptions
{
    public class TerminateKeepAliveException : Exception
    {
        public TerminateKeepAliveException(string message, Exception innerException = null)
        : base(message, innerException)
        {
        }
    }
}
