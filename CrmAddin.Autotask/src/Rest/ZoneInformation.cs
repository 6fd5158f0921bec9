using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;

namespace CrmAddin.Autotask.Rest
{
    /// <summary>
    /// The information for an Autotask zone.
    /// </summary>
    public class ZoneInformation
    {
        /// <summary>
        /// The name of the zone.
        /// </summary>
        public string ZoneName { get; set; }

        /// <summary>
        /// The URL of the zone.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// The web URL of the zone.
        /// </summary>
        public string WebUrl { get; set; }

        /// <summary>
        /// The CI value of the zone. Not sure what this is.
        /// </summary>
        [JsonProperty(PropertyName = "ci")]
        public int CI { get; set; }
    }

    /// <summary>
    /// The thresholds of a user.
    /// </summary>
    public class ThresholdInformation
    {
        /// <summary>
        /// The number of requests to allow per timeframe.
        /// </summary>
        public int ExternalRequestThreshold { get; set; }

        /// <summary>
        /// The timeframe in which the requests will be allowed, in milliseconds.
        /// </summary>
        public int RequestThresholdTimeframe { get; set; }

        /// <summary>
        /// The number of requests already made in the current timeframe.
        /// </summary>
        public int CurrentTimeframeRequestCount { get; set; }
    }
}
