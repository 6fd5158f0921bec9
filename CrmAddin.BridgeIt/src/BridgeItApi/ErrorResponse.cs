/*
 * Top-level body of a failed response, holding a single Error.
 */
namespace CrmAddin.BridgeIt.BridgeItApi
{
    public class ErrorResponse
    {
        public Error Error { get; set; }
    }
}
