/*
 * Presents the user's own availability. On attach it builds one view model per supported
 * availability in sorted order, hands that collection to the fragment, and shows the peer
 * manager's current availability. Manager change events update the displayed item. Changes made in
 * the fragment go to the manager on a worker thread, with completion reported through OnFragment.
 * Through IServices, the view models get the fragment's image profile provider.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters {
	public class AvailabilityFragmentPresenter : FragmentPresenter<IAvailabilityFragment>, AvailabilityViewModel.IServices, ViewModelWithLifecycle.IOwner {
		private readonly IPeerHubManager _peerManager;
		private readonly ObservableCollectionEx<AvailabilityViewModel> _availabilities = new();

		public AvailabilityFragmentPresenter(IPeerHubManager peerManager, IViewPresenter parent) : base(parent) {
			_peerManager = peerManager;
		}

		protected override void OnDetachFragment() {
			base.OnDetachFragment();
			_availabilities.ForEach(f => f.Deactivate(this));
			_peerManager.AvailabilityChanged -= PeerManagerOnAvailabilityChanged;
			Fragment.AvailabilityChanged -= OnFragmentAvailabilityChanged;
		}

		protected override void OnAttachFragment() {
			base.OnAttachFragment();
			// Clears before rebuilding; view models from an earlier attach were already
			// deactivated on detach.
			_availabilities.Clear();
			foreach (var availability in _peerManager.SupportedAvailabilities.OrderBy(o => o)) {
				_availabilities.Add(
					new AvailabilityViewModel(availability, this)
						.ActivateInline(this)
				);
			}

			Fragment.Availabilities = _availabilities;
			Fragment.AvailabilityChanged += OnFragmentAvailabilityChanged;
			_peerManager.AvailabilityChanged += PeerManagerOnAvailabilityChanged;
			OnAvailabilityChanged(Fragment);
		}

		/// <summary>
		/// The handler is unhooked around the update so that any change event the fragment raises
		/// is not sent back to the manager. The finally block re-hooks it even if the update
		/// throws.
		/// </summary>
		private void OnAvailabilityChanged(IAvailabilityFragment fragment) {
			var availabilityPair = _peerManager.Availability;
			fragment.AvailabilityChanged -= OnFragmentAvailabilityChanged;
			try {
				var item = _availabilities.FirstOrDefault(f => f.Availability == availabilityPair.Availability);
				// The display text is the absence text when it is non-empty, otherwise the
				// matching item's translated name, or null when no item matches.
				fragment.UpdateAvailability(item, !string.IsNullOrEmpty(availabilityPair.AbsenceText) ? availabilityPair.AbsenceText : item?.TranslatedDisplayName);
			} finally {
				fragment.AvailabilityChanged += OnFragmentAvailabilityChanged;
			}
		}

		/// <summary>
		/// A null view model is sent as Availability.Undefined. Exceptions are handed to
		/// InvokeCompleted rather than escaping this async void method.
		/// </summary>
		private async void OnFragmentAvailabilityChanged(object sender, EventArgs.AvailabilityEventArgs e) {
			Exception ex = null;
			try {
				if (!await e.InvokeStarting())
					return;
				await Task.Run(
						() => _peerManager.SetMyAvailability(new AvailabilityPair(e.ViewModel?.Availability ?? Availability.Undefined, e.AbsenceText))
					)
					.ConfigureAwait(false);
			} catch (Exception exception) {
				ex = exception;
			} finally {
				OnFragment(f => e.InvokeCompleted(ex));
			}
		}

		private void PeerManagerOnAvailabilityChanged(object sender, System.EventArgs e) {
			OnFragment(OnAvailabilityChanged);
		}

		/// <summary>
		/// Returns null while no fragment is attached.
		/// </summary>
		public IAvailabilityImageProfileProvider AvailabilityImageProfileProvider => Fragment?.AvailabilityImageProfileProvider;
	}
}
