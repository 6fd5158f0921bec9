/*
 * Switches the user's availability to Away after a configured time without keyboard or mouse
 * input, restores it when input resumes, and also changes availability on session lock and unlock.
 * Load reads the configuration, using defaults when it is empty, starts a one-shot one-second
 * timer and subscribes to SessionSwitch. Each tick compares system idle time with TimeoutSeconds,
 * calls the host only when the active or inactive state flips, and restarts the timer in finally,
 * so ticks never overlap. Unload stops and discards the timer under the same lock and
 * unsubscribes.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using IXRIRIX.Addins.Windows.Controls;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.Windows.Native.Hooks;
using IXRIRIX.Common.Windows.Misc;
using IXRIRIX.AddinHost;
using static IXRIRIX.AddinHost.Models.CallsChangedEventModel;
using IXRIRIX.Domain.Constants;
using IXRIRIX.Domain.Models;
using IXRIRIX.Common.Windows.Native;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Timers;

namespace IXRIRIX.Addins.Windows
{
    [AddinDescription("InactivityAddin", Description = AddinDescription, Author = "Sam Carter")]

    public class InactivityAddin : AddinBase
    {
        private readonly IAddinHost _addinHost;
        private const string AddinDescription = "Inactivity addin";
        private const string AddinId = "InactivityAddin";

        /// <summary>
        /// These defaults apply when Load gets an empty string or the JSON omits a field: Break on
        /// lock and a 600-second timeout. A UserAvailability of None turns off the change on lock.
        /// </summary>
        public class InactivityConfiguration
        {
            public Availability UserAvailability { get; set; } = Availability.Break;
            public Int32 TimeoutSeconds { get; set; } = 600;
        }

        private System.Timers.Timer? _timer;
        private InactivityConfiguration? _loadedConfiguration;
        /// <summary>
        /// Guards creating, restarting and clearing _timer, so a tick that finishes during Unload
        /// finds null and does not restart a discarded timer.
        /// </summary>
        private readonly object _timerLock = new object();
        /// <summary>
        /// Availability restored when input resumes; starts as Available and is replaced by
        /// whatever ChangeAvailability returns when the addin switches to Away.
        /// </summary>
        private Availability _activeAvailbility = Availability.Available;
        /// <summary>
        /// True while the user counts as active; the host is only called when a tick computes a
        /// different value.
        /// </summary>
        private bool _currentState = true; // Active
        public InactivityAddin(IAddinHost addinHost) : base(nameof(InactivityAddin), AddinDescription)
        {
            _addinHost = addinHost;
        }

        /// <summary>
        /// Idle time is the current tick count minus the tick count of the last input, both as
        /// unsigned 32-bit values and subtracted unchecked, so the result stays correct across
        /// counter wraparound. For example, last input at 4294967000 and now 200 gives 496 ms.
        /// Returns null when GetLastInputInfo fails.
        /// </summary>
        public static TimeSpan? GetInactiveTime()
        {
            var info = new LASTINPUTINFO();
            info.cbSize = (uint)Marshal.SizeOf(info);

            if (User32.GetLastInputInfo(ref info))
            {
                return TimeSpan.FromMilliseconds(unchecked((uint)Environment.TickCount - info.dwTime));
            }
            return null;
        }

        private async void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                var t = GetInactiveTime();
                if (t != null)
                {
                    var seconds = t.Value.TotalSeconds;
                    // True means active: with the 600-second default, 599.9 seconds idle is still
                    // active and 600 seconds is inactive.
                    bool state = seconds < _loadedConfiguration.TimeoutSeconds;

                    if (state != _currentState)
                    {
                        _currentState = state;

                        try
                        {
                            var changedAvailability = await _addinHost.ChangeAvailability(_currentState ? _activeAvailbility : Availability.Away);
                            if (!_currentState)
                            {
                                _activeAvailbility = changedAvailability;
                            }
                        }
                        catch (Exception ex)
                        {
                            // On host failure the state is put back, so the next tick tries the
                            // same change again.
                            _currentState = !state;
                            Logger.Trace("ChangeAvailability failed: " + ex);
                        }
                    }
                }
            }
            finally
            {
                lock (_timerLock)
                {
                    // Restarting only after the work finishes keeps polling at about once per
                    // second with no overlapping ticks; after Unload the timer is null and polling
                    // stops.
                    _timer?.Start();
                }
            }
        }


        public override Task Load(string cfg)
        {
            Logger.Trace("cfg: " + cfg);

            _loadedConfiguration = cfg.IsNullOrEmpty() ? new InactivityConfiguration() :
                                    JsonConvert.DeserializeObject<InactivityConfiguration>(cfg);

            Analyst.Current.TrackEvent("Addin.Inactivity", null);

            lock (_timerLock)
            {
                _timer = new System.Timers.Timer();
                _timer.Interval = 1000.0; // 1 second
                _timer.AutoReset = false;
                _timer.Elapsed += OnTimerElapsed;
                _timer.Start();
            }

            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(OnSessionSwitch);

            return Task.CompletedTask;
        }

        public override Task Unload()
        {
            Logger.Trace();
            lock (_timerLock)
            {
                _timer?.Stop();
                _timer = null;
            }

            SystemEvents.SessionSwitch -= new SessionSwitchEventHandler(OnSessionSwitch);

            return Task.CompletedTask;
        }

        public override IAddinConfigControl CreateConfigControl()
        {
            return new InactivityConfigControl(this);
        }

        /// <summary>
        /// Lock sets the configured availability unless it is None; unlock always sets Available
        /// rather than the value kept by the idle logic. The returned tasks are not awaited.
        /// </summary>
        private void OnSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.SessionLock)
            {
                if (_loadedConfiguration!.UserAvailability != Availability.None)
                {
                    _addinHost.ChangeAvailability(_loadedConfiguration.UserAvailability);
                }
            }
            else if (e.Reason == SessionSwitchReason.SessionUnlock)
            {
                _addinHost.ChangeAvailability(Availability.Available);
            }            
        }
    }
}
