/*
 * Exception for AeronaDental API failures; its Status is the wrapped HTTP response's status code,
 * or 0 when there is none.
 */
using System;

namespace CrmAddin.AeronaDental.Api
{
    internal class AeronaDentalException : Exception
    {
        public int Status { get; }

        public AeronaDentalException(string message, Exception innerException) : base(message, innerException)
        {
            Status = (int)((innerException as IXRIRIX.Common.Exceptions.HttpResponseException)?.StatusCode ?? 0);
        }
    }
}
