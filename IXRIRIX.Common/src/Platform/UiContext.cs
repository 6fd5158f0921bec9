using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Platform
{
    // Marshals work onto the UI thread whose SynchronizationContext was captured by Initialize.
    // Before Initialize, or when already on the UI thread, work runs inline.
    public static class UiContext
    {
        private static SynchronizationContext _context;
        private static int _threadId;

        public static bool IsInitialized => _context != null;

        public static void Initialize()
        {
            _context = SynchronizationContext.Current ?? new SynchronizationContext();
            _threadId = Thread.CurrentThread.ManagedThreadId;
        }

        private static bool IsUiThread => !IsInitialized || Thread.CurrentThread.ManagedThreadId == _threadId;

        // Blocks until the action has run on the UI thread; its exception reaches the caller.
        public static void Execute(Action action)
        {
            if (IsUiThread)
            {
                action();
                return;
            }

            Exception error = null;
            _context.Send(_ =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
            }, null);
            if (error != null)
            {
                throw error;
            }
        }

        public static Task ExecuteUiNonblockingAsync(Func<Task> func)
        {
            return ExecuteUiNonblockingAsync(async () =>
            {
                await func();
                return true;
            });
        }

        // Posts the work and returns at once; the task completes with the work's own result.
        public static Task<T> ExecuteUiNonblockingAsync<T>(Func<Task<T>> func)
        {
            if (IsUiThread)
            {
                return func();
            }

            var tcs = new TaskCompletionSource<T>();
            _context.Post(async _ =>
            {
                try
                {
                    tcs.TrySetResult(await func());
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }
            }, null);
            return tcs.Task;
        }
    }
}
