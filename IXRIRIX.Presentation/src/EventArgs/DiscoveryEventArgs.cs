/*
 * Asynchronous discovery request for a product code. The handler reports back one of the
 * DiscoveryResult values.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using System;
    using IXRIRIX.Common;

    public class DiscoveryEventArgs : AsyncEventArgsWithResult<DiscoveryEventArgs.DiscoveryResult>
    {
        public string ProductCode { get; }

        public enum DiscoveryResult
        {
            Unknown,
            ReadyToLogin,
            NeedsInput,
            NeedsToCheckAccessCode
        }

        /// <summary>
        /// Builds the arguments from UcEnvironment.ResolvedAccessCode instead of a product code
        /// supplied by the caller.
        /// </summary>
        public static DiscoveryEventArgs ResolvedAccessCode()
        {
            return new DiscoveryEventArgs(UcEnvironment.ResolvedAccessCode);
        }

        public DiscoveryEventArgs(string productCode)
        {
            ProductCode = productCode;
        }
    }
}
