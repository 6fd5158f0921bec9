using System;
using IXRIRIX.Common.Exceptions;

namespace CrmAddin.Bigin.Api
{
    public class ZohoException : UserFriendlyException
    {
        public ZohoException(ZohoResult result, Exception innerException = null)
            : base(result?.Message ?? result?.Code ?? "Bigin reported an error", innerException)
        {
            Result = result;
        }

        public ZohoResult Result { get; }
    }
}
