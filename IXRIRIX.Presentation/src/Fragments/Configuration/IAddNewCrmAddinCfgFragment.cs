/*
 * Declares a fragment that receives the available add-ins and a selected id through write-only
 * properties. It reports add and unlock requests as events, each with its own argument type.
 */
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IAddNewCrmAddinCfgFragment : IFragment
    {
        CrmAddinInfoViewModel[] AvailableAddins { set; }
        string SelectedAddinId { set; }
        event System.EventHandler<AddNewAddinAsyncEventArgs> Added;
        event System.EventHandler<UnlockAddinAsyncEventArgs> Unlock;
    }
}
