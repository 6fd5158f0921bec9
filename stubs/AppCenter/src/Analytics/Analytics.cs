// Stand-in for Microsoft.AppCenter.Analytics.Analytics (App Center SDK): events are dropped, nothing is sent.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
        }
    }
}
