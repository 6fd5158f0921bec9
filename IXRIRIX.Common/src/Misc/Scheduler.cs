using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Common.Misc
{
    // Runs actions after a delay, one pending run per key, on the given synchronization context (or a pool thread).
    public class Scheduler : IDisposable
    {
        private readonly SynchronizationContext _context;
        private readonly Dictionary<string, Timer> _timers = new Dictionary<string, Timer>();
        private readonly Dictionary<string, Action> _actions = new Dictionary<string, Action>();
        private bool _disposed;

        public Scheduler() : this(null)
        {
        }

        public Scheduler(SynchronizationContext context)
        {
            _context = context;
        }

        public static Scheduler FromCurrentContext() => new Scheduler(SynchronizationContext.Current);

        public void ScheduleAction(TimeSpan delay, Action action, [CallerMemberName] string key = null) => ScheduleAction(key, delay, action);

        // While a run for key is pending, a new call is merged into it, its action the one that runs; restart moves it to delay from now.
        public void ScheduleAction(string key, TimeSpan delay, Action action, bool restart = false)
        {
            lock (_timers)
            {
                if (_disposed)
                {
                    return;
                }

                _actions[key] = action;
                if (_timers.TryGetValue(key, out var pending))
                {
                    if (restart)
                    {
                        pending.Change(delay, Timeout.InfiniteTimeSpan);
                    }

                    return;
                }

                _timers[key] = new Timer(_ => Run(key), null, delay, Timeout.InfiniteTimeSpan);
            }
        }

        private void Run(string key)
        {
            Action action;
            lock (_timers)
            {
                if (_disposed || !_timers.TryGetValue(key, out var timer))
                {
                    return;
                }

                action = _actions[key];
                _timers.Remove(key);
                _actions.Remove(key);
                timer.Dispose();
            }

            if (_context != null)
            {
                _context.Post(_ => Invoke(action), null);
            }
            else
            {
                Invoke(action);
            }
        }

        private static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        public void Dispose()
        {
            lock (_timers)
            {
                _disposed = true;
                foreach (var timer in _timers.Values)
                {
                    timer.Dispose();
                }

                _timers.Clear();
                _actions.Clear();
            }
        }
    }
}
