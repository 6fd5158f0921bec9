/*
 * Async callback that takes the current access token and returns a replacement.
 */
using System.Threading.Tasks;
using IXRIRIX.Common.Core;

namespace Device.Zoom.Client
{
    public delegate Task<AccessToken> RefreshTokenDelegate(AccessToken token); 
}
