/*
 * Exception that wraps an XSI ErrorInfo and uses its summary as the message.
 */
using System;

namespace Device.Xsi.Client
{
    public class XsiException : Exception
    {
        public XsiException(ErrorInfo e) : base(e.summary)
        {
            Error = e;
        }

        public ErrorInfo Error { get; }
    }
}
