using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Misc
{
    // A background task with its own cancellation.
    public sealed class RunningTask : IDisposable
    {
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        private RunningTask(Func<CancellationToken, Task> work)
        {
            Task = System.Threading.Tasks.Task.Run(() => work(_cts.Token));
        }

        public static RunningTask Start(Func<CancellationToken, Task> work) => new RunningTask(work);

        public Task Task { get; }

        public void Cancel()
        {
            if (!_cts.IsCancellationRequested) _cts.Cancel();
        }

        // Cancels and waits for the task to end; its cancellation is not rethrown, nor its failure when silent.
        public async Task CancelAndWait(bool silent = false)
        {
            Cancel();
            try { await Task; }
            catch (OperationCanceledException) { }
            catch (Exception) when (silent) { }
        }

        public void Dispose()
        {
            Cancel();
            _cts.Dispose();
        }
    }
}
