using System;
using Device.CalneTo.Client.RestDTO;

namespace Device.CalneTo.Client.Exceptions
{
    // An error the server reported (its code and message).
    public class CalneToClientException : Exception
    {
        public CalneToClientException(ErrorDto error, Exception inner)
            : base(error?.Message ?? error?.Code, inner)
        {
            Error = error;
        }

        public ErrorDto Error { get; }
    }
}
