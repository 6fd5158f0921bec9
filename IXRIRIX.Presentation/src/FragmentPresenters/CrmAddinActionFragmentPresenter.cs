/*
 * Turns the CRM actions a user picks in an addin action fragment into work. Depending on the
 * payload type of the chosen view model, it either posts a matching message on the event bus, or,
 * for addin actions that are not of the ApplicationToPerform kind, runs the action directly
 * through the CRM addin manager with the view model's call source.
 */
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Services.EventBusMessages;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class CrmAddinActionFragmentPresenter : FragmentPresenter<ICrmAddinActionFragment>
    {
        private readonly ICrmAddinManager _crmAddinManager;
        private readonly IEventBusService _eventBusService;

        public CrmAddinActionFragmentPresenter(ICrmAddinManager crmAddinManager,
            IEventBusService eventBusService,
            IViewPresenter parent) : base(parent)
        {
            _crmAddinManager = crmAddinManager;
            _eventBusService = eventBusService;
        }

        protected override void OnDetachFragment()
        {
            // Removing the handler means a detached fragment no longer reaches this presenter.
            Fragment.PerformCrmAction -= FragmentOnPerformCrmAction;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            Fragment.PerformCrmAction += FragmentOnPerformCrmAction;
        }

        private void FragmentOnPerformCrmAction(object sender, CrmAddinActionViewModelEventArgs e)
        {
            // Cases are tried in order with type patterns. ContactModel and
            // CrmAddressBookRecordModel both become a CrmShowContactEventBusMessage, and only
            // CustomCallActionModel is posted without the call source.
            switch (e.ViewModel.Payload)
            {
                case CustomCallActionModel cma:
                    _eventBusService.Post(new CustomCallActionEventBusMessage(cma));
                    break;
                case  CrmContactInfoModel crm:
                    _eventBusService.Post(new CrmAddContactEventBusMessage(crm, e.ViewModel.CallSource));
                    break;
                case ContactModel contact:
                    _eventBusService.Post(new CrmShowContactEventBusMessage(contact, e.ViewModel.CallSource));
                    break;
                case CrmAddressBookRecordModel ab:
                    _eventBusService.Post(new CrmShowContactEventBusMessage(ab, e.ViewModel.CallSource));
                    break;
                default:
                    // Any other payload is cast to CrmAddinActionModel. ApplicationToPerform
                    // actions go out as a bus message for subscribers to handle, and all others
                    // run here through the addin manager.
                    var action = (CrmAddinActionModel)e.ViewModel.Payload;
                    if (action.SpecialKind == AddinActionKind.ApplicationToPerform)
                    {
                        _eventBusService.Post(new CrmActionEventBusMessage(action, e.ViewModel.CallSource));
                    }
                    else
                    {
                        _crmAddinManager.DoAction(action, e.ViewModel.CallSource, true);
                    }
                    break;
            }
        }
    }
}
