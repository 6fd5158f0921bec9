using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Analytics.AppCenter
{
    /// <summary>
    /// An analytics engine using App Center to track app events to send to App Center for your app.
    /// </summary>
    public class AppCenterAnalyticsEngine : IAnalyticsEngine
    {
        private bool _isStarted = false;

        private readonly string _appSecret;

        /// <summary>
        /// Instantiates the engine
        /// </summary>
        /// <param name="appSecret">The app secret key specific to iOS, Android, or other</param>
        public AppCenterAnalyticsEngine(string appSecret)
        {            
            _appSecret = appSecret;
        }

		/// <summary>
		/// Start the engine (defaults to enabled)
		/// </summary>
		public void Start()
        {
			Logger.Trace();

            // Guards against starting the SDK twice from this instance; the flag is never reset,
            // so Stop followed by Start only re-enables.
            if (!_isStarted)
            {
                Logger.Debug($"Starting AppCenter...");
                Microsoft.AppCenter.AppCenter.Start(_appSecret,
                   typeof(Microsoft.AppCenter.Analytics.Analytics),
                   typeof(Crashes));
                _isStarted = true;
                Logger.Debug($"Starting AppCenter... Done");
            }

            // ensure that engine is not disabled
            Task.Run(async () =>
            {
                Logger.Debug($"Enabling AppCenter...");
                try
                {
                    await Microsoft.AppCenter.AppCenter.SetEnabledAsync(true);
                    Logger.Debug($"Enabling AppCenter... Done");
                }
                catch (Exception e)
                {
                    Logger.Warning($"Enabling AppCenter... Failed ({e.Message})");
                    throw;
                }
            });

        }

		/// <summary>
		/// Stop the engine by disabling App Center.
		/// </summary>
		public void Stop()
        {
			Logger.Trace();

            // Disabling also runs in the background, so a Start called right after Stop may have
            // its enable finish first and then be disabled.
            Task.Run(async () =>
            {
                Logger.Debug($"Disabling AppCenter...");
                try
                {
                    await Microsoft.AppCenter.AppCenter.SetEnabledAsync(false);
                    Logger.Debug($"Disabling AppCenter... Done");
                }
                catch (Exception e)
                {
                    Logger.Warning($"Disabling AppCenter... Failed ({e.Message})");
                    throw;
                }
            });
        }

        /// <summary>
        /// Set a user with the engine
        /// </summary>
        /// <param name="user">The user to set</param>
        public void SetUser(string user)
        {
			Logger.Trace();

            Microsoft.AppCenter.AppCenter.SetUserId(user);
        }

        /// <summary>
        /// Track a user's event with the engine
        /// </summary>
        /// <param name="category">The user event category</param>
        /// <param name="props">Key-value pairs describing the event with optional additional properties</param>
        public void TrackEvent(string category, IDictionary<string, string> props = null)
        {
            // Events sent before the SDK is configured are dropped silently, with no log line.
            if (Microsoft.AppCenter.AppCenter.Configured)
            {
                // Caller props are merged with the default properties, and the merged set is what
                // gets sent and logged.
                IDictionary<string, string> payload = Analyst.MergedWithDefaultProps(props);
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(category, payload);

				// Logs only after the tracking call returns, so an exception from it means no log
				// line.
				Logger.Trace(SaveForLogs(category, props: payload));
            }            
        }

        /// <summary>
        /// Track a crash with engine
        /// </summary>
        /// <param name="e">The crash or exception to track</param>
        /// <param name="props">Key-value pairs describing the crash with optional additional properties</param>
        public void TrackCrash(Exception e, IDictionary<string, string> props = null)
        {
            if (Microsoft.AppCenter.AppCenter.Configured)
            {
                IDictionary<string, string> payload = Analyst.MergedWithDefaultProps(props);
                Crashes.TrackError(e, payload);

                Logger.Trace(SaveForLogs(ex: e, props: payload));
            }
        }

        /// <summary>
        /// Builds a single log line such as "[ANALYTICS] Login , Payload: [k=v]"; a null props
        /// skips the payload part.
        /// </summary>
        private static string SaveForLogs(string category = null, Exception ex = null, IDictionary<string, string> props = null)
        {
            var sb = new StringBuilder("[ANALYTICS] ");
            // The category takes precedence; the exception message is used only when no category
            // is given.
            if (category != null)
            {
                sb.Append(category);
            }
            else if(ex != null)
            {
                sb.Append(ex.Message);
            }

            if (props != null)
            {
                // Delimiter starts empty so no separator precedes the first pair, e.g. "[a=1;
                // b=2]".
                string delim = "";
                sb.Append(" , Payload: [");
                foreach (KeyValuePair<string, string> entry in props)
                {
                    sb.Append(delim);
                    sb.Append(entry.Key + "=" + entry.Value);
                    delim = "; ";
                }
                sb.Append("]");
            }

            return sb.ToString();
        }
    }
}
