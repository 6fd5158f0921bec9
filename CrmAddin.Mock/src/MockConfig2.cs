/*
 * Demonstrates progress controls: a 0–100 bar starting at 50 and an indeterminate bar. LoadConfig
 * starts a one-second repeating timer that moves the first bar to a random value, and SaveConfig
 * disposes it.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Platform;

namespace CrmAddin.Mock
{
    public class MockConfig2 : ICrmConfiguration
    {
        private readonly Progress _progressBar;
        private readonly Progress _iprogressBar;
        public MockConfig2(ICrmAddin addin)
        {
            Addin = addin;
            _progressBar = new Progress
            {
                Min = 0,
                Max = 100,
                Value = 50
            };

            _iprogressBar = new Progress
            {
                Indeterminate = true
            };

            Controls = new BaseControl[] { _progressBar, _iprogressBar };
        }

        private static readonly Random R = new Random();
        public ICrmAddin Addin { get; }
        public BaseControl[] Controls { get; }

        private System.Timers.Timer _timer;

        public Task LoadConfig(IXRIRIX.Common.Storage.IKeyValueStorage storage)
        {
            _timer = new System.Timers.Timer
            {
                AutoReset = true,
                Interval = 1000,
            };
            _timer.Elapsed += OnElapsed;
            _timer.Start();

            return Task.CompletedTask;
        }

        private void OnElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so the control update is handed to
            // UiContext.Execute.
            UiContext.Execute(() => UpdateControls());
        }

        private void UpdateControls()
        {
            // Next(0, 100) yields 0 to 99.
            _progressBar.Value = R.Next(0, 100);
        }

        public Task SaveConfig(IXRIRIX.Common.Storage.IKeyValueStorage storage)
        {
            // Disposing stops the timer. Clearing the field lets a later LoadConfig create a fresh
            // timer and makes a repeated SaveConfig do nothing.
            _timer?.Dispose();
            _timer = null;
            return Task.CompletedTask;
        }
    }
}
