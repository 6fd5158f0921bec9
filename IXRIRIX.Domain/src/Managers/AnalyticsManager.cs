using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Preferences;

namespace IXRIRIX.Domain.Managers
{
    // Runs the analytics engine while the user lets analytics be sent.
    public class AnalyticsManager : IAnalyticsManager
    {
        private const string SendAnalyticsKey = "Analytics.SendAnalytics";

        public AnalyticsManager()
        {
            Preferences.Default.StringSet += PrefsOnStringSet;
            Apply();
        }

        private void PrefsOnStringSet(object sender, StringSetEventArgs e)
        {
            if (e.Key == SendAnalyticsKey)
                Apply();
        }

        private static void Apply()
        {
            if (Preferences.Analytics.SendAnalytics)
                Analyst.Current.Start();
            else
                Analyst.Current.Stop();
        }
    }
}
