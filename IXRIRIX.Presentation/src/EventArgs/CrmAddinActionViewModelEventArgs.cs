/*
 * Synchronous event arguments naming the CRM add-in action view model an event is about.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using System;
    using IXRIRIX.Presentation.ViewModels;

    public class CrmAddinActionViewModelEventArgs : ViewModelEventArgs<CrmAddinActionViewModel>
    {
        public CrmAddinActionViewModelEventArgs(CrmAddinActionViewModel vm)
            : base(vm)
        {
        }
    }
}
