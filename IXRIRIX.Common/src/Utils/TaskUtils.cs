/*
 * Awaits a task factory and catches any exception it throws, passing it to an optional handler.
 */
using System;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Utils
{
    public static class TaskUtils
    {
        public static async Task WaitSilent(Func<Task> t, Action<Exception> exceptionHandler = null)
        {
            try
            {
                await t();
            }
            catch (Exception ex)
            {
                // Without a handler, every exception, cancellation included, is dropped, and the
                // returned task completes normally.
                exceptionHandler?.Invoke(ex);
            }
        }
    }
}
