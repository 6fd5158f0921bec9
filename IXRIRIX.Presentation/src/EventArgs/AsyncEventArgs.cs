using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXRIRIX.Presentation.EventArgs
{
    /// <summary>
    /// The handler calls InvokeStarting before the work and InvokeCompleted after it.
    /// </summary>
    public class AsyncEventArgs : System.EventArgs
    {
        /// <summary>
        /// Occurs on UI while starting async task.
        /// Returns true if it sucessfully started.
        /// </summary>
        public Func<Task<bool>> Starting { get; set; }

        /// <summary>
        /// Occurs on UI when async task completed
        /// exception is not null in case of error.
        /// </summary>
        public Action<Exception> Completed { get; set; }

        // Cancels the async work; none unless the raiser sets one.
        public CancellationToken Token { get; set; }

        public static AsyncEventArgs Empty()
        {
            return new AsyncEventArgs();
        }

        public Task<bool> InvokeStarting()
        {
            // With no Starting callback the work always proceeds.
            return Starting is null ? Task.FromResult(true) : Starting();
        }

        public void InvokeCompleted(Exception ex = null)
        {
            // Does nothing when no Completed callback is set.
            Completed?.Invoke(ex);
        }
    }
}
