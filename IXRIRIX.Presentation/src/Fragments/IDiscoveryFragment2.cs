/*
 * Discovery view configured in one SetupMode call with a mode flag, a product code and key-value
 * data. It raises PerformDiscovery with DiscoveryEventArgs.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using System;
    using System.Collections.Generic;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;

    public interface IDiscoveryFragment2 : IFragment
    {
        event EventHandler<DiscoveryEventArgs> PerformDiscovery;

        void SetupMode(bool isEnvironmentMode, string productCode, KeyValuePair<string, string>[] dataSource);
    }
}
