/*
 * Contract for an analytics sink: start and stop it, set the user, and record events or crashes
 * with optional string properties.
 */
using System.Collections.Generic;

namespace IXRIRIX.Common.Analytics;

public interface IAnalyticsEngine
{
	void Start();
	void Stop();
	void SetUser(string user);
	void TrackEvent(string category, IDictionary<string, string> props = null);
	void TrackCrash(System.Exception e, IDictionary<string, string> props = null);
}
