using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Common.Helpers
{
    public class StandardStreamIpcHelper : BaseIpcHelper
    {
        /// <summary>
        /// Throws on null opts; otherwise returns the options received from the parent, or null
        /// when none arrive within the wait.
        /// </summary>
        public static async Task<Options> HandlerAsync(Options opts)
        {
            if (opts == null) throw new ArgumentNullException(nameof(opts));

            // A zero or negative ChannelTimeout falls back to 60 seconds, so the private method's
            // range check never fires from this path.
            var wait = opts.ChannelTimeout > 0 ? opts.ChannelTimeout : 60; // default 60s

            Logger.Info($"Opening StandardStream (stdin/stdout) for {wait}s");
            var helper = new StandardStreamIpcHelper();
            var ret = await helper.SendReadyAndReceiveOptionsAsync(timeoutSeconds: wait).ConfigureAwait(false);

            Logger.Info(ret == null ? "StandardStreamIpcHelper: HandlerAsync returned null" : "StandardStreamIpcHelper: HandlerAsync completed");

            return ret;
        }

        private async Task<Options> SendReadyAndReceiveOptionsAsync(int timeoutSeconds = 60)
        {
            // Guards direct callers; HandlerAsync always passes a positive value.
            if (timeoutSeconds <= 0) throw new ArgumentOutOfRangeException(nameof(timeoutSeconds));

            Logger.Info("StandardStreamIpcHelper: entering StartHandlerAsync");
            var result = await StartHandlerAsync(timeoutSeconds).ConfigureAwait(false);
            Logger.Info(result == null ? "StandardStreamIpcHelper: StartHandlerAsync returned null" : "StandardStreamIpcHelper: StartHandlerAsync returned options");

            return result;
        }
    }
}
