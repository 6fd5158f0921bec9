namespace IXRIRIX.Domain.Enums
{
    // Why a session method did not succeed; None on success.
    public enum ErrorCode
    {
        None,
        NotLoggedIn,
        OperationCanceled,
        Failed
    }
}
