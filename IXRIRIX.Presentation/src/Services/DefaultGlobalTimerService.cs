/*
 * Shares one auto-resetting System.Timers.Timer per distinct interval among every handler
 * subscribed at that interval. Each tick is dispatched through UiContext.Execute to all current
 * handlers, along with a per-timer iteration count. A timer is created on the first Subscribe for
 * its interval and stopped and disposed when its last handler unsubscribes. The _timers dictionary
 * itself is unsynchronized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Presentation.Services
{
    /// <summary>
    /// A timer which can be subscribed by other components
    /// </summary>
    public class DefaultGlobalTimerService : IGlobalTimerService, IDisposable
    {
        /// <summary>
        /// Maps interval in milliseconds to its shared timer, handlers and tick counter.
        /// </summary>
        private readonly Dictionary<int, TimerValue> _timers = new Dictionary<int, TimerValue>();

        private class TimerValue : IDisposable
        {
            public Timer Timer { get; }

            public ConcurrentHashSet<IGlobalTimerHandler> Handlers { get; set; } = new ConcurrentHashSet<IGlobalTimerHandler>();

            public TimerValue(Timer timer)
            {
                Timer = timer;
            }

            public long Iteration { get; set; }

            public void Dispose()
            {
                Timer.Dispose();
            }
        }

        public void Dispose()
        {
            foreach (var tv in _timers)
            {
                tv.Value?.Dispose();
            }
        }

        public void Subscribe(IGlobalTimerHandler handler, int intervalMs)
        {
            TimerValue tv;

            if (!_timers.TryGetValue(intervalMs, out tv))
            {
                // Enabled is set in the initializer, so the timer starts counting as soon as it is
                // created.
                Timer timer = new Timer
                {
                    AutoReset = true,

                    Enabled = true,

                    Interval = intervalMs
                };

                tv = new TimerValue(timer);

                timer.Elapsed += (sender, args) =>
                {
                    // The value is read before the increment, so handlers see 0 on the first tick,
                    // then 1, 2, and so on.
                    var iteration = tv.Iteration;

                    tv.Iteration++;

                    UiContext.Execute(() =>
                    {
                        // ToList snapshots the handlers, so subscribing or unsubscribing inside
                        // HandleTimer does not disturb the loop.
                        foreach (var g in tv.Handlers.ToList())
                        {
                            g.HandleTimer(intervalMs, iteration);
                        }
                    });
                };

                _timers.Add(intervalMs, tv);
            }

            tv.Handlers.Add(handler);
        }

        public void Unsubscribe(IGlobalTimerHandler handler, int intervalMs)
        {
            TimerValue tv;

            if (!_timers.TryGetValue(intervalMs, out tv))
                return;

            tv.Handlers.Remove(handler);

            // Once the last handler leaves, the timer is removed, and a later Subscribe at this
            // interval builds a new one with its iteration count back at 0.
            if (tv.Handlers.Count != 0) return;

            tv.Timer.Stop();

            tv.Timer.Dispose();

            _timers.Remove(intervalMs);
        }

        public void UnsubscribeAll(IGlobalTimerHandler handler)
        {
            // The keys are copied into an array first, because Unsubscribe may remove entries from
            // _timers, and changing a Dictionary while enumerating it throws.
            var keys = _timers.Where(w => w.Value.Handlers.Contains(handler)).Select(s => s.Key).ToArray();

            foreach (var k in keys)
            {
                Unsubscribe(handler, k);
            }
        }
    }
}
