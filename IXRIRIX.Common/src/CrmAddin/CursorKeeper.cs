using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;

namespace IXRIRIX.Common.CrmAddin
{
    /// <summary>
    /// Process <see cref="CursorOperation">ICursor results</see> using a specific frequency
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public class CursorKeeper : IDisposable
    {
        private readonly Dictionary<ICrmAddin, Info> _items = new Dictionary<ICrmAddin, Info>();

        /// <summary>
        /// Occurs when a collection of pending operations is ready for the consumer.
        /// </summary>
        public event EventHandler<NextResultEventArgs> NextResult;
        /// <summary>
        /// Occurs when the process finished executing or has been removed; successful or the result of an <see cref="Exception"/>.
        /// </summary>
        public event EventHandler<AddinEventArgs> Completed;
        /// <summary>
        /// Occurs when the <see cref="ICursor"/> is about to <see cref="ICursorFeature.GetCursor(CursorParameters)">be retrieved</see>.
        /// </summary>
        /// <remarks>
        /// The <see cref="ICursor"/> may or may not be retrieved at the time this event is raised. <see cref="AddinEventArgs.Error"/> will be <c>null</c> if it were successful.
        /// </remarks>
        public event EventHandler<AddinEventArgs> Started;

        /// <summary>Clears all pending operations.</summary>
        public void Clear()
        {
            // The keys are copied because Remove changes the dictionary. Errors are swallowed so
            // one addin cannot stop the others from being removed.
            foreach (var addin in _items.Keys.ToArray())
            {
                try
                {
                    Remove(addin);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Starts tracking the given Addin with the specified <see cref="CursorParameters">parameters</see> at the specified <paramref name="frequency"/>
        /// </summary>
        /// <param name="addin">the Addin</param>
        /// <param name="parameters">the cursor parameters</param>
        /// <param name="frequency">minimum delay interval between process runs</param>
        /// <param name="delay">optional. If provided, the task will wait the specified time before registering the Addin to give it a change to initialize (useful when resuming for example)</param>
        /// <returns>true if the call is successful</returns>
        public bool TryRegister(ICrmAddin addin, CursorParameters parameters, TimeSpan frequency, TimeSpan? delay = null)
        {
            // Only addins implementing ICursorFeature are accepted, and each only once. A second
            // registration returns false.
            if (!(addin is ICursorFeature cf) || _items.ContainsKey(addin))
            {
                return false;
            }

            var task = RunningTask.Start(async ct =>
            {
                if (delay.HasValue)
                {
                    await Task.Delay(delay.Value, ct);
                }

                while (!ct.IsCancellationRequested)
                {
                    Exception error = null;
                    ICursor cursor = null;
                    var runStart = DateTime.Now;
                    try
                    {
                        // Started is raised only after GetCursor returns. If GetCursor throws,
                        // only Completed is raised, with the error.
                        cursor = cf.GetCursor(parameters);
                        Started?.Invoke(this, new AddinEventArgs(addin));
                        // Cancellation during the run is caught here like any other error and
                        // reported through Completed.
                        await DoCaching(addin, cursor, ct);
                    }
                    catch (Exception exc)
                    {
                        error = exc;
                    }
                    finally
                    {
                        // Only a successful run moves From forward, so a failed run is retried
                        // from the same point. From becomes the time the run started.
                        if (error == null)
                        {
                            // store the parameters for subsequent runs
                            parameters.From = runStart;
                            parameters.StartFromTheBeginning = false;
                        }

                        // Each run disposes its cursor, and the next run asks for a new one.
                        if (cursor is IDisposable disposableCursor)
                        {
                            disposableCursor.Dispose();
                        }
                        Completed?.Invoke(this, new AddinEventArgs(addin, error));
                    }

                    // The wait starts after a run finishes, so runs are spaced by frequency plus
                    // run time. A cancelled delay throws and ends the loop.
                    await Task.Delay(frequency, ct);
                }
            });

            _items.Add(addin, new Info
            {
                Task = task
            });
            return true;
        }

        private async Task DoCaching(ICrmAddin addin, ICursor cursor, System.Threading.CancellationToken ct)
        {
            // The cursor gets a token of this run only, so what it registers on that token is
            // dropped with the run and never reaches the disposed cursor when the add-in is removed.
            using var run = System.Threading.CancellationTokenSource.CreateLinkedTokenSource(ct);
            while (!ct.IsCancellationRequested)
            {
                // The cursor is drained: MoveNext is called until it returns null or an empty
                // batch.
                var operations = await cursor.MoveNext(run.Token);
                if (operations == null || !operations.Any())
                {
                    break;
                }

                // Handlers run on the polling task, and the next MoveNext waits for them to
                // finish.
                NextResult?.Invoke(this, new NextResultEventArgs(addin, operations));
            }
        }

        /// <summary>Stops tracking the given Addin and ensures pending operations are removed.</summary>
        /// <param name="addin">addin to remove.</param>
        public void Remove(ICrmAddin addin)
        {
            if (_items.TryRemove(addin, out var info))
            {
                // Cancelling stops the loop at its next check or delay. Completed may still fire
                // for a run already in progress.
                info.Task?.Cancel();
            }
        }

        public void Dispose()
        {
            Clear();
        }

        private class Info
        {
            public ICursor Cursor { get; set; }
            public RunningTask Task { get; set; }
        }

        /// <summary>
        /// Contains the Addin and Error (if any) for events triggered by <see cref="CursorKeeper">CursorKeeper</see>
        /// </summary>
        public class AddinEventArgs : System.EventArgs
        {
            /// <summary>The Addin that was processed</summary>
            public ICrmAddin Addin { get; }
            /// <summary>Optional: an exception encountered while processing the addin</summary>
            public Exception Error { get; }

            /// <summary>
            /// Contains the Addin and Error (if any) for events triggered by <see cref="CursorKeeper">CursorKeeper</see>
            /// </summary>
            /// <param name="addin">The Addin that was processed)</param>
            /// <param name="error">Optional: an <see cref="Exception"/>encountered while processing the <paramref name="addin"/></param>
            public AddinEventArgs(ICrmAddin addin, Exception error = null)
            {
                Addin = addin;
                Error = error;
            }
        }

        /// <summary>Contains the <see cref="NextResult">results</see>(<see cref="CursorKeeper.AddinEventArgs.Addin"/>) retrieved by the cursor for a specific <see cref="ICrmAddin">addin</see>.
        /// <para/>Under some circumstances the addin may request to stop (i.e: due to unfixable issues, loss of connection)</summary>
        public class NextResultEventArgs : AddinEventArgs
        {
            /// <summary>The (non-null) operations to process.</summary>
            public CursorOperation[] Operations { get; }

            /// <summary>
            /// Occurs when a collection of pending operations is ready for the consumer. The processor will stop after raising this event if the consumer sets <see cref="AddinEventArgs.Error">Error</see> to a non-null instance. The error will be ignored otherwise.
            /// </summary>
            /// <param name="addin">The addin.</param>
            /// <param name="operations">The operations.</param>
            public NextResultEventArgs(ICrmAddin addin, CursorOperation[] operations) : base(addin)
            {
                Operations = operations;
            }
        }
    }
}
