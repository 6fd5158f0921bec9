/*
 * Polls the desktop every two seconds to decide whether a conferencing application is in a meeting
 * or call, and raises AvailabilityDetected only when that decision changes. Each tick lists the
 * top-level windows, keeps the visible ones and looks up each window's class name in a table of
 * probes. The first probe that returns a label becomes the state, and a null state maps to
 * Available. Stop does nothing until Start has created the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Addin.MeetingDetection;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Windows.Native;


namespace Addin.MeetingDetection.Engine.Windows
{
	public class WindowsMeetingDetectionEngine : IMeetingDetectionEngine
	{
		#region Public members

		public event EventHandler<AvailabilityDetectedEventArgs> AvailabilityDetected;

		public WindowsMeetingDetectionEngine()
		{
		}

		public void Start()
		{
			// AutoReset repeats the 2000 ms tick until Stop, and System.Timers raises Elapsed on a
			// thread-pool thread, so subscribers are called off the caller's thread.
			_timer = new Timer {Interval = 2000, AutoReset = true};
			_timer.Elapsed += OnTimerElapsed;
			_timer.Start();
		}

		public void Stop()
		{
			if (_timer != null)
				_timer.Stop();
		}

		#endregion

		#region Event handlers

		void OnTimerElapsed(object sender, ElapsedEventArgs e)
		{
			var sw = System.Diagnostics.Stopwatch.StartNew();

			var windows = Window.EnumWindows();

			Logger.Trace($"Got {windows.Count} windows, took: {sw.ElapsedMilliseconds} milliseconds");

			// A class missing from the map and a probe that declines both give null and are
			// skipped, so window enumeration order decides which application wins when several
			// match.
			var state = windows
				.Where(w => w.IsVisible())
				.Select(window => ActionMap.GetValueOrDefault(window.GetClassName())?.Invoke(window))
				.Where(f => f != null)
				.FirstOrDefault();

			// If nothing matches on the first tick, null equals the initial null and no Available
			// event is raised.
			if (_prevState == state)
				return;
			
			Logger.Trace($"New state: {state} (old state: {_prevState})");

			_prevState = state;

			var availability = string.IsNullOrEmpty(_prevState)
				? Availability.Available
				: Availability.OnConference;

			AvailabilityDetected?.Invoke(this, new AvailabilityDetectedEventArgs(availability));
		}

		#endregion

		#region Private members

		Timer _timer;
		string _prevState;

		const string MeetingFmt = "{0} - \"Meeting\"";
		const string CallFmt = "{0} - \"Call\"";

		/// <summary>
		/// Keys are window class names matched ignoring case, and each probe returns a formatted
		/// label or null for no match.
		/// </summary>
		static readonly Dictionary<string, Func<Window, string>> ActionMap = new Dictionary<string, Func<Window, string>>(StringComparer.OrdinalIgnoreCase)
        {
			{ "QWIDGET", w => w.GetText().Equals("Mikogo", StringComparison.OrdinalIgnoreCase) ? MeetingFmt.FormatWith("Mikogo") : null },
			{ "LYNCCONVERSATIONWINDOWCLASS", w => CallFmt.FormatWith("Lync") },
			{ "TV_CONTROLWIN", w => {
				var w0 = w.FindWindowEx(null, "TVWidget");
				if (w0 == null)
				    return null;
				// Searching after w0 requires a second TVWidget child.
				var w1 = w.FindWindowEx(w0, "TVWidget");
				return w1 == null ? null : MeetingFmt.FormatWith("TeamViewer");
			}},
			// NOTE: It is basically impossible to detect the TeamViewer client.
			{ "TV_CCLIENTWINDOWCLASS", w => null },
			{ "TSKMAINFORM", w => {
				Window w0 = null;

				// Passing the previous match as the start point walks every TConversationForm
				// child in turn.
				while ((w0 = w.FindWindowEx(w0, "TConversationForm")) != null)
				{
					var w1 = w0.FindWindowEx(null, "TLiveConversationPanel");
					if (w1 != null)
						return MeetingFmt.FormatWith("Skype");
				}

				return null;
			}},
			{ "ZPCONTENTVIEWWNDCLASS", w => MeetingFmt.FormatWith("Zoom") },
			{ "CPFWMAINFRAME", w => MeetingFmt.FormatWith("WebEx") },
			{ "G2WTALKERS", w => MeetingFmt.FormatWith("GotoMeeting") },
			{ "G2WATTENDEEVIEWER", w => MeetingFmt.FormatWith("GotoMeeting") },
			{ "G2WSSCONTROLS", w => MeetingFmt.FormatWith("GotoMeeting") },
			{ "G2WHEADPANE", w => MeetingFmt.FormatWith("GotoWebinar") },
			{ "CHROME_WIDGETWIN_1", w => w.GetText().ToSafeString().Equals("Google+ Hangouts", StringComparison.OrdinalIgnoreCase) ? MeetingFmt.FormatWith("Google+ Hangouts") : null },
			{ "QT5QWINDOWTOOLSAVEBITS", w => w.GetText().ToSafeString().Equals("NPDialog", StringComparison.OrdinalIgnoreCase) ? MeetingFmt.FormatWith("Join.me") : null },
			{ "QTOOL", w => string.Format(MeetingFmt, "Join.me") }

        };

		#endregion
	}
}
