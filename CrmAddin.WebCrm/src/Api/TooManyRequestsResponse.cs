/*
 * Plain settable data holder for a retry delay in seconds, a message and a type.
 */
namespace CrmAddin.WebCrm.Api
{
    public class TooManyRequestsResponse
    {
        public int RetryAfterSeconds { get; set; }
        public string Message { get; set; }
        public string Type { get; set; }
    }
}
