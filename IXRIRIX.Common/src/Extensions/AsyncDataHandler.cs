/*
 * Declares an awaited byte-buffer callback and a synchronous text-returning callback taking a
 * group index.
 */
using System.Threading.Tasks;

namespace IXRIRIX.Common.Extensions {
    public delegate Task OnDataDelegateAsync(byte[] buffer, int bytesRead);
    public delegate string OnParametrizedTextDelegate(int groupIndex, string remainingText, object value);
}
