using IXRIRIX.Common.Core;

namespace IXRIRIX.Common.OAuth
{
    /// <summary>
    /// What a token check hands back from an OAuth flow: the token that passed and what the check
    /// read from it (e.g. the user it names).
    /// </summary>
    public class AsyncResult<TToken, TValue> where TToken : AccessToken
    {
        public AsyncResult(TToken accessToken, TValue value)
        {
            AccessToken = accessToken;
            Value = value;
        }

        public TToken AccessToken { get; }

        public TValue Value { get; }
    }
}
