/*
 * Forwards analytics calls to a wrapped engine, but drops crash reports and events whenever the
 * analytics preference is off. Start, Stop and SetUser are always passed through, so the inner
 * engine keeps its lifecycle and user even while sending is disabled.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace IXRIRIX.Common.Analytics
{
    [PublicAPI]
    public sealed class PreferencesAnalyticsEngine : IAnalyticsEngine
    {
        public PreferencesAnalyticsEngine(IAnalyticsEngine engine)
        {
            this.Engine = engine;
        }

        public void TrackCrash(Exception e, IDictionary<string, string> props = null)
        {
            // The preference is read on every call, so turning it on or off takes effect
            // immediately without rebuilding the wrapper.
            if (!Preferences.Preferences.Analytics.SendAnalytics)
                return;

            this.Engine.TrackCrash(e, props);
        }

        public IAnalyticsEngine Engine { get; }

        public void Start()
        {
            this.Engine.Start();
        }

        public void Stop()
        {
            this.Engine.Stop();
        }

        public void SetUser(string user)
        {
            this.Engine.SetUser(user);
        }

        public void TrackEvent(string category, IDictionary<string, string> props = null)
        {
            if (!Preferences.Preferences.Analytics.SendAnalytics)
                return;

            this.Engine.TrackEvent(category, props);
        }
    }
}
