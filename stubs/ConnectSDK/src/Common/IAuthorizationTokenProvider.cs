// Stand-in for ConnectSDK.Common.IAuthorizationTokenProvider (vendor ConnectSDK): hands the clients an access token.
using System.Threading.Tasks;

namespace ConnectSDK.Common
{
    public interface IAuthorizationTokenProvider
    {
        Task<string> GetToken(string scope);
    }
}
