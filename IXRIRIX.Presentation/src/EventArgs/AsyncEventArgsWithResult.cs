using System;
using System.Threading.Tasks;

namespace IXRIRIX.Presentation.EventArgs
{
    /// <summary>
    /// The same protocol as AsyncEventArgs, except that Completed also receives the result value.
    /// </summary>
    public class AsyncEventArgsWithResult<T> : System.EventArgs
    {
        public AsyncEventArgsWithResult(Action<T, Exception> completed)
        {
            Completed = completed;
        }

        public AsyncEventArgsWithResult()
        {}

        public Task<bool> InvokeStarting()
        {
            // With no Starting callback the work always proceeds.
            return Starting is null ? Task.FromResult(true) : Starting();
        }

        public void InvokeCompleted(T arg, Exception ex = null)
        {
            Completed?.Invoke(arg, ex);
        }

        /// <summary>
        /// Occurs on UI while starting async task.
        /// Returns true if it sucessfully started.
        /// </summary>
        public Func<Task<bool>> Starting { get; set; }

        /// <summary>
        /// Occurs on UI when async task completed
        /// exception is not null in case of error.
        /// </summary>
        public Action<T, Exception> Completed { get; set; }
    }
}
