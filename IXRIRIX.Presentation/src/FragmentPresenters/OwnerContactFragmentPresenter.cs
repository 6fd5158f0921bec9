/*
 * Keeps a fragment showing the signed-in user's own contact card, and lets the user change their
 * avatar. On attach the presenter subscribes to hook-state, owner-contact, profile and
 * availability events and builds an OwnerContactViewModel from Session.UserProfile. Each event is
 * passed through OnFragment to a method that updates or replaces that view model. The presenter is
 * also the services object that the nested view models ask for managers and image providers, and
 * the lifecycle owner they are activated against. Detaching removes the same handlers and
 * deactivates the current view model.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class OwnerContactFragmentPresenter : FragmentPresenter<IOwnerContactFragment>,
        AvailabilityViewModel.IServices, AddressBookRecordTypeViewModel.IServices, ContactViewModel.IServices,
        CrmAddinActionViewModel.IServices, CrmRelatedDataRecordViewModel.IServices, SearchAddressBookRecordViewModel.IServices,
        ViewModelWithLifecycle.IOwner
    {
        public IConfigManager ConfigManager { get; }
        public IPeerHubManager PeerHubManager { get; }
        public ICrmAddinManager CrmAddinManager { get; }
        public UcSession Session { get; }
        public IMergedCallHubManager MergedCallHubManager { get; }

        /// <summary>
        /// Only the hook-state thumbnail and thumbnail providers come from the fragment, and they
        /// are null while no fragment is attached; the others are always null here.
        /// </summary>
        public IAvailabilityImageProfileProvider AvailabilityImageProfileProvider => null;
        public IAddinActionImageProfileProvider AddinActionImageProfileProvider => null;
        public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider => Fragment?.HookStateThumbnailImageProfileProvider;
        public IHookStateImageProfileProvider HookStateImageProfileProvider => null;
        public IThumbnailImageProfileProvider ThumbnailImageProfileProvider => Fragment?.ThumbnailImageProfileProvider;
        public IAddinImageProfileProvider AddinImageProfileProvider => null;

        private readonly ITelephonyFeature _telephonyFeature;
        private readonly DeviceHub _deviceHub;
        /// <summary>
        /// Null until the first OnContactChanged, replaced on each later call and deactivated on
        /// detach.
        /// </summary>
        private OwnerContactViewModel _owner;

        public OwnerContactFragmentPresenter(UcSession session, IMergedCallHubManager mergedCallHubManager,
            IPeerHubManager peerHubManager, IConfigManager configManager, ICrmAddinManager crmAddinManager,
            IViewPresenter parent) : base(parent)
        {
            Session = session;
            MergedCallHubManager = mergedCallHubManager;
            PeerHubManager = peerHubManager;
            ConfigManager = configManager;
            CrmAddinManager = crmAddinManager;
            _deviceHub = session.DeviceHub;
            // The telephony feature is looked up once, so attach and detach add and remove
            // handlers on the same instance.
            _telephonyFeature = _deviceHub.TelephonyFeature();
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();
            _telephonyFeature.HookStateChanged -= TelephonyFeatureOnHookStateChanged;
            _deviceHub.OwnerContactIntChanged -= DeviceHubOnOwnerContactIntChanged;
            PeerHubManager.MyProfileChanged -= PeerManagerOnMyProfileChanged;
            PeerHubManager.AvailabilityChanged -= PeerHubManagerOnAvailabilityChanged;
            Fragment.ChangeAvatar -= FragmentOnChangeAvatar;
            _owner?.Deactivate(this);
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            _telephonyFeature.HookStateChanged += TelephonyFeatureOnHookStateChanged;
            _deviceHub.OwnerContactIntChanged += DeviceHubOnOwnerContactIntChanged;
            PeerHubManager.MyProfileChanged += PeerManagerOnMyProfileChanged;
            PeerHubManager.AvailabilityChanged += PeerHubManagerOnAvailabilityChanged;
            Fragment.ChangeAvatar += FragmentOnChangeAvatar;
            var credentials = Session.Credentials;
            // Builds the first owner view model at once instead of waiting for an owner-contact
            // change event.
            OnContactChanged(Fragment);
        }

        /// <summary>
        /// Returns null when the platform has no camera capability, and the avatar handler treats
        /// that as a silent cancel.
        /// </summary>
        private async Task<RawImage> TakePhoto()
        {
            var cap = IXRIRIX.Common.Platform.Platform.Current.GetCapability(
                PlatformCapabilityKind.Camera) as ICameraCapability;
            if (cap == null)
                return null;

            return await cap.TakePhoto();
        }

        private async Task<RawImage> ChoosePhoto()
        {
            var cap =
                IXRIRIX.Common.Platform.Platform.Current.GetCapability(
                    PlatformCapabilityKind.Gallery) as IGalleryCapability;
            if (cap == null)
                return null;

            return await cap.ChoosePhoto();
        }

        /// <summary>
        /// Picks the source image by mode, lets the fragment edit it, asks whether to start, then
        /// updates the profile on a worker thread. The early returns sit inside the try, so the
        /// finally block still reports completion. For example, mode Take on a device with no
        /// camera gets null from TakePhoto, returns, and InvokeCompleted receives a null exception.
        /// Thrown exceptions, including NotSupportedException for an unknown mode, go to
        /// InvokeCompleted instead of escaping this async void method.
        /// </summary>
        private async void FragmentOnChangeAvatar(object sender, ChangeAvatarEventArgs args)
        {
            Exception exception = null;
            try
            {
                PeerProfile info;
                switch (args.Mode)
                {
                    case ChangeAvatarEventArgs.ChangeAvatarMode.Set:
                        info = new PeerProfile {Photo = args.Image};
                        break;
                    case ChangeAvatarEventArgs.ChangeAvatarMode.Take:
                        var tp = await TakePhoto();
                        if (tp == null)
                            return;
                        info = new PeerProfile {Photo = tp};
                        break;
                    case ChangeAvatarEventArgs.ChangeAvatarMode.Choose:
                        var cp = await ChoosePhoto();
                        if (cp == null)
                            return;
                        info = new PeerProfile {Photo = cp};
                        break;
                    case ChangeAvatarEventArgs.ChangeAvatarMode.Delete:
                        info = PeerProfile.Empty();
                        break;
                    default:
                        throw new NotSupportedException(args.Mode.ToString());
                }

                // A profile without a photo skips the edit step. A null result from the edit
                // counts as a failure and reaches InvokeCompleted as an exception.
                if (info.Photo is object)
                {
                    var photo = await args.InvokeEditImage(info.Photo);
                    info.Photo = photo ?? throw new Exception("Photo wasn't edited");
                }

                if (!await args.InvokeStarting())
                    return;

                await Task.Run(() => PeerHubManager.UpdateMyProfile(info)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                // The completion callback goes through OnFragment like the other fragment updates.
                // Because of ConfigureAwait(false) above, it may run off the original context.
                OnFragment(fragment => args.InvokeCompleted(exception));
            }
        }

        /// <summary>
        /// Each of the four event handlers only forwards the matching update method to OnFragment.
        /// </summary>
        private void PeerHubManagerOnAvailabilityChanged(object sender, System.EventArgs e)
        {
            OnFragment(OnAvailabilityChanged);
        }

        private void DeviceHubOnOwnerContactIntChanged(object sender, ContactChangedEventArgs e)
        {
            OnFragment(OnContactChanged);
        }

        private void TelephonyFeatureOnHookStateChanged(object sender, HookStateChangedEventArgs e)
        {
            OnFragment(OnHookStateChanged);
        }

        private void PeerManagerOnMyProfileChanged(object sender, System.EventArgs e)
        {
            OnFragment(OnMyProfileChanged);
        }

        private void OnAvailabilityChanged(IOwnerContactFragment f)
        {
            if (_owner is object)
            {
                // The previous availability view model is deactivated before it is replaced, so it
                // does not stay active under this owner.
                _owner.Availability?.Deactivate(this);
                _owner.Availability = new AvailabilityViewModel(PeerHubManager.Availability.Availability,
                    this, PeerHubManager.Availability.AbsenceText).ActivateInline(this);
            }
        }

        private void OnHookStateChanged(IOwnerContactFragment f)
        {
            // Does nothing until an owner view model exists; OnContactChanged calls this again
            // once one does.
            if (_owner is object)
                _owner.HookState = _telephonyFeature.HookState;
        }

        /// <summary>
        /// The internal number serves as the contact's key, dial string and displayed number, and
        /// the external number is stored separately on the view model.
        /// </summary>
        private void OnContactChanged(IOwnerContactFragment f)
        {
            var user = Session.UserProfile;

            var c = new ContactModel(user.InternalTel)
            {
                Department = user.Department,
                DialString = user.InternalTel,
                DisplayTel = user.InternalTel,
                DisplayName = user.Name,
                Email = user.Email,
                Type = ContactModel.ContactType.Internal
            };

            var owner = new OwnerContactViewModel(c, this)
            {
                UserId = user.UserId,
                External = user.ExternalTel,
                Department = user.Department,
            }.ActivateInline(this);

            // The new view model is activated before the old one is deactivated, then handed to
            // the fragment.
            _owner?.Deactivate(this);
            _owner = owner;

            Fragment.OwnerContact = _owner;
            // Only these three methods set hook state, photo and availability, so a freshly built
            // view model is filled in here.
            OnHookStateChanged(f);
            OnMyProfileChanged(f);
            OnAvailabilityChanged(f);
        }

        private void OnMyProfileChanged(IOwnerContactFragment f)
        {
            if (_owner is null)
                return;

            // If reading the photo throws, the exception is logged and the photo is cleared,
            // leaving the card without a picture.
            try
            {
                _owner.Photo = PeerHubManager.MyProfile?.Photo;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _owner.Photo = null;
            }
        }
    }
}
