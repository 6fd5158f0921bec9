using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Windows.Utils
{
    public static class UiUtils
    {
        // Runs the function on the UI thread without blocking a worker caller; the task carries its result.
        public static Task<T> ExecuteUiNonblocking<T>(Func<T> func)
        {
            return UiContext.ExecuteUiNonblockingAsync(() => Task.FromResult(func()));
        }
    }
}
