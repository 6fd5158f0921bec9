using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Extensions
{
    public static class TaskExtensions
    {
        public static ConfiguredTaskAwaitable ContinueOnAnyContext(this Task task) => task.ConfigureAwait(false);

        public static ConfiguredTaskAwaitable<T> ContinueOnAnyContext<T>(this Task<T> task) => task.ConfigureAwait(false);

        // Completes when the token is cancelled.
        public static Task WhenCanceled(this CancellationToken ct)
        {
            var tcs = new TaskCompletionSource<bool>();
            ct.Register(() => tcs.TrySetResult(true));
            return tcs.Task;
        }

        // The task's result, or TimeoutException when it takes longer than timeout.
        public static Task<T> GetResultWithin<T>(this Task<T> task, int timeoutMs, CancellationToken ct = default) =>
            task.GetResultWithin(TimeSpan.FromMilliseconds(timeoutMs), ct);

        public static async Task<T> GetResultWithin<T>(this Task<T> task, TimeSpan timeout, CancellationToken ct = default)
        {
            var done = await Task.WhenAny(task, Task.Delay(timeout, ct)).ConfigureAwait(false);
            if (done != task)
            {
                ct.ThrowIfCancellationRequested();
                throw new TimeoutException();
            }
            return await task.ConfigureAwait(false);
        }
    }
}
