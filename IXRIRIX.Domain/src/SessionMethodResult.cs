using IXRIRIX.Domain.Enums;

namespace IXRIRIX.Domain
{
    // Outcome of a session method chain: failures are reported here instead of thrown.
    public class SessionMethodResult
    {
        public SessionMethodResult(ErrorCode errorCode = ErrorCode.None, string errorMessage = null)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        public bool Succeeded => ErrorCode == ErrorCode.None;

        public ErrorCode ErrorCode { get; }

        public string ErrorMessage { get; }
    }
}
