/*
 * Passes each message posted on the event bus service to the fragment while it is attached,
 * subscribing on attach and unsubscribing on detach.
 */
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Services;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class EventBusFragmentPresenter :
        FragmentPresenter<IEventBusFragment>
    {
        private readonly IEventBusService _eventBusService;

        public EventBusFragmentPresenter(IEventBusService eventBusService, IViewPresenter parent) : base(parent)
        {
            _eventBusService = eventBusService;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();

            _eventBusService.EventPosted += EventBusServiceOnEventPosted;
        }

        private void EventBusServiceOnEventPosted(object sender, EventPostedEventArgs e)
        {
            OnFragment(f =>
            {
                // A message already marked handled is skipped; otherwise the fragment's return
                // value sets Handled, so later handlers of the same event can see whether the
                // message was consumed.
                if (!e.Handled) e.Handled = f.HandleEventBusMessage(e.Message);
            });
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();

            _eventBusService.EventPosted -= EventBusServiceOnEventPosted;
        }
    }
}
