/*
 * Exception carrying the integer status of a failed response that was not in the 400–499 range.
 */
using System;

namespace Device.Xsi.Client.Cti.Exceptions
{
    public class BadStatusCodeException : Exception
    {
        public BadStatusCodeException(int sc)
        {
            StatusCode = sc;
        }

        public int StatusCode { get; set; }
    }
}
