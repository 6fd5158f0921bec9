/*
 * Declares an async callback that takes an AccessToken and yields an AccessToken.
 */
using System.Threading.Tasks;
using IXRIRIX.Common.Core;

namespace Device.Goto.Client
{
    public delegate Task<AccessToken> RefreshTokenDelegate(AccessToken token);
}
