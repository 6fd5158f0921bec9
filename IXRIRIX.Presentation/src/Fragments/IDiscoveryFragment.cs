/*
 * Discovery view that holds a product code and raises PerformDiscovery asynchronously.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using System;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;

    public interface IDiscoveryFragment : IFragment
    {
        string ProductCode { get; set; }

        event EventHandler<AsyncEventArgs> PerformDiscovery;
    }
}
