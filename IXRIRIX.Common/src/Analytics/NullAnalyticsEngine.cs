/*
 * Analytics engine in which every method does nothing, so callers can track events and crashes
 * when no real engine is configured.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIX.Common.Analytics {
    public class NullAnalyticsEngine : IAnalyticsEngine {
        public void Start() {
        }

        public void Stop() {
        }

        public void SetUser(string user) {
        }

        public void TrackEvent(string category, IDictionary<string,string> props=null) {
        }

        public void TrackCrash(Exception e,IDictionary<string,string> props = null) {
        }
    }
}
