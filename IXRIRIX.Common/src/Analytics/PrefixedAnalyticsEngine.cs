/*
 * Wraps another analytics engine and forwards every call unchanged, except event categories, which
 * get an environment prefix. The prefix comes from branding if one is set, and otherwise it is
 * derived from the product code.
 */
using System;
using System.Collections.Generic;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Analytics {
    public class PrefixedAnalyticsEngine : IAnalyticsEngine {
        public PrefixedAnalyticsEngine(IAnalyticsEngine engine) {
            Engine = engine;
        }

        public IAnalyticsEngine Engine { get; }

        public void Start() => Engine.Start();
        public void Stop() => Engine.Stop();
        public void SetUser(string user) => Engine.SetUser(user);
        public void TrackEvent(string category, IDictionary<string, string> props = null) => Engine.TrackEvent(FormatCategory(category), props);

        public void TrackCrash(Exception e, IDictionary<string, string> props = null) => Engine.TrackCrash(e, props);

        /// <summary>
        /// Adds a leading dot if it is missing, so "Login" and ".Login" both become ".Login" before
        /// the prefix is prepended.
        /// </summary>
        protected virtual string FormatCategory(string category) {

            if (!category.StartsWith("."))
                category = "." + category;
            
            if (!Branding.Branding.Analytics.Prefix.Value.IsNullOrEmpty())
                return Branding.Branding.Analytics.Prefix.Value + category;

            var productCode = UcEnvironment.ProductCodeOrOverride ?? "";

            // Checks run in order and the first match wins. For example, "rc-qa-1" gives QA,
            // "pre-x" gives Staging and "x-ref" gives Development, while anything else, including
            // a null code, gives Release.
            if (productCode.StartsWith("qa-", StringComparison.OrdinalIgnoreCase) || productCode.Contains("-qa-", StringComparison.OrdinalIgnoreCase))
                return "QA" + category;
            else if (productCode.StartsWith("dyn-", StringComparison.OrdinalIgnoreCase) || productCode.StartsWith("pre-", StringComparison.OrdinalIgnoreCase) || productCode.StartsWith("rc-", StringComparison.OrdinalIgnoreCase))
                return "Staging" + category;
            else if (productCode.EndsWith("-ref", StringComparison.OrdinalIgnoreCase))
                return "Development" + category;
            else
                return "Release" + category;
        }
    }
}
