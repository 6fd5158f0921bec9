/*
 * Declares a fragment that holds an update state view model. It raises separate download and
 * install events, each with its own argument type.
 */
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IUpdateCfgFragment : IFragment
    {
        UpdateViewModel UpdateState { get; set; }
        event System.EventHandler<DownloadAsyncEventArgs> Download;
        event System.EventHandler<AsyncEventArgs> Install;
    }
}
