/*
 * View that raises PerformCrmAction with the chosen CRM add-in action view model.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;
    using System;

    public interface ICrmAddinActionFragment : IFragment
    {
        event EventHandler<CrmAddinActionViewModelEventArgs> PerformCrmAction;
    }
}
