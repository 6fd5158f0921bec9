/*
 * Holds the process-wide analytics engine, a no-op one until Initialize replaces it, plus
 * thread-safe default properties that are merged into the properties of each call.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Analytics {
    public static class Analyst  {
        public static IAnalyticsEngine Current { get; private set; } = new NullAnalyticsEngine();
        public static ConcurrentDictionary<string, string> DefaultProps { get; } = new ConcurrentDictionary<string, string>();

        public static void Initialize(IAnalyticsEngine engine) => Current = engine;

        /// <summary>
        /// Builds a new dictionary of non-null defaults and overlays the non-null entries of add;
        /// for example, default a=1 plus add a=2 gives a=2.
        /// </summary>
        public static IDictionary<string, string> MergedWithDefaultProps(IDictionary<string, string> add) {
            var props = DefaultProps.Where(w => w.Value != null).ToDictionary(d => d.Key, d => d.Value);
            if (add != null) {
                foreach (var p in add.Where(w => w.Value != null))
                    props[p.Key] = p.Value;
            }

            return props;
        }

    }
}
