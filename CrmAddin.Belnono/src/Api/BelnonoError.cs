/*
 * Error body returned by the API, holding a message and a numeric code.
 */
namespace CrmAddin.Belnono.Api
{
    public class BelnonoError
    {
        public string Message { get; set; }
        public int Code { get; set; }
    }
}
