/*
 * Shows a progress bar and an indeterminate progress bar. LoadConfig starts a one-second repeating
 * timer that sets the bar to a random value, and SaveConfig stops it, so the animation runs only
 * between those two calls.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Crm;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;
using Timer = System.Timers.Timer;


namespace CrmAddin.Mock
{
	//-------------------------------------------------------------------------------
	public class MockConfig2 : ICrmConfiguration
	{
		private static readonly Random R = new Random();
		/// <summary>
		/// Null until LoadConfig runs, and null again after SaveConfig.
		/// </summary>
		private Timer _timer;
		private readonly Progress _progressBar;
		private readonly Progress _iprogressBar;
		
		//-------------------------------------------------------------------------
		public MockConfig2(ICrmAddin addin)
		{
			Addin = addin;
			_progressBar = new Progress() {Min = 0, Max = 100, Value = 50};
			_iprogressBar = new Progress() { Indeterminate = true};
			Controls = new BaseControl[]
			{
				_progressBar,
				_iprogressBar
			};
		}
		public ICrmAddin Addin { get; }
		public BaseControl[] Controls { get; }
		//--------------------------------------------------------------------------
		public Task LoadConfig(IKeyValueStorage storage)
		{
			_timer = new Timer()
			{
				AutoReset = true,
				Interval = 1000
			};
			_timer.Elapsed += OnElapsed;
			_timer.Start();
			return Task.CompletedTask;
		}
		//--------------------------------------------------------------------------
		private void OnElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Elapsed fires on a thread-pool thread, so the control update is handed to
			// UiContext.Execute rather than run here.
			UiContext.Execute(() =>
			{
				UpdateControls();
			});
		}
		//--------------------------------------------------------------------------
		private void UpdateControls()
		{
			// Gives values from 0 to 99, inside the bar's range of 0 to 100.
			_progressBar.Value = R.Next(0, 100);
		}
		//--------------------------------------------------------------------------
		public Task SaveConfig(IKeyValueStorage storage)
		{
			// The null-conditional call lets SaveConfig run before LoadConfig, or run twice.
			_timer?.Dispose();
			_timer = null;
			return Task.CompletedTask;
		}
	}
}
