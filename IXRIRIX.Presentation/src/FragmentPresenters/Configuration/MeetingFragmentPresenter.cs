/*
 * Shows the peer hub manager's supported availabilities on a configuration page. Each one is
 * wrapped in an AvailabilityViewModel that gets this presenter as its services object. The same
 * BindingList instance is refilled on each attach and handed to the fragment, with its first item
 * preselected.
 */
using System.ComponentModel;
using System.Linq;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    using IXRIRIX.Common;

    public class MeetingFragmentPresenter : FragmentPresenter<IMeetingCfgFragment>, AvailabilityViewModel.IServices
    {
        private readonly BindingList<AvailabilityViewModel> _availabilities = new BindingList<AvailabilityViewModel>();
        private readonly IPeerHubManager _peerManager;

        public MeetingFragmentPresenter(IPeerHubManager peerManager, IViewPresenter parent) : base(parent)
        {
            _peerManager = peerManager;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();

            // Clearing first keeps a repeated attach from adding the same availabilities twice.
            _availabilities.Clear();
            // Each supported availability is wrapped in a view model and added to the list.
            foreach (var availability in _peerManager.SupportedAvailabilities)
            {
                _availabilities.Add(new AvailabilityViewModel(availability, this));
            }

            this.Fragment.Availabilities = _availabilities;
            // This is null when the manager reports no availabilities.
            this.Fragment.SelectedAvailability = _availabilities.FirstOrDefault();
        }

        /// <summary>
        /// Services member used by the view models; here it always returns null.
        /// </summary>
        public IAvailabilityImageProfileProvider AvailabilityImageProfileProvider => null;
    }
}
