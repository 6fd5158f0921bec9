/*
 * Declares a fragment for editing one Crm add-in. It receives the add-in write-only and exposes
 * its configuration for reading and replacement. It raises events for a test search, a test
 * action, a test load and an update; only the update event carries a boolean result.
 */
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IEditCrmAddinCfgFragment : IFragment
    {
        CrmAddinModelViewModel Addin { set; }
        ICrmConfiguration Configuration { get; set; }
        event System.EventHandler<TestSearchEventArgs> PerformTestSearch;
        event System.EventHandler<TestSearchEventArgs> PerformTestAction;
        event System.EventHandler<AsyncEventArgs> PerformTestLoad;
        event System.EventHandler<AsyncEventArgsWithResult<bool>> UpdateCrmAddin;
    }
}
