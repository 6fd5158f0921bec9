/*
 * Wraps one address book record for display and editing, building all child view models once in
 * the constructor. Each field becomes an AddressBookFieldViewModel, each record action becomes a
 * CrmAddinActionViewModel, and the record type gets its own view model. The record type and the
 * fields are activated inline with this view model as their owner. While active, it listens for
 * configuration updates and refreshes the actions on the UI context. Commit pushes each field's
 * edit value back into the record model.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Domain.Utils;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Utils;

namespace IXRIRIX.Presentation.ViewModels
{
    public class AddressBookRecordViewModel : ViewModelWithLifecycle, ViewModelWithLifecycle.IOwner
    {
        /// <summary>
        /// Combines the action services and the record type services, so one object serves both
        /// kinds of child view model.
        /// </summary>
        public interface IServices : CrmAddinActionViewModel.IServices, AddressBookRecordTypeViewModel.IServices
        {
            [CanBeNull]
            Presentation.Misc.IThumbnailImageProfileProvider ThumbnailImageProfileProvider { get; }
            IConfigManager ConfigManager { get; }
        }

        private readonly IServices _services;

        [NotNull]
        public CrmAddressBookRecordModel RecordModel { get; }

        [NotNull]
        public ObservableCollectionEx<AddressBookFieldViewModel> Fields { get; }

        public AddressBookRecordViewModel([NotNull] CrmAddressBookRecordModel record, [NotNull] IServices services)
        {
            _services = services;
            RecordModel = record;
            Id = record.UniqueId;
            Actions = record.Actions.Select(s => new CrmAddinActionViewModel(s, services)).ToArray();
            // Activated with this as owner. InnerDeactivate releases it again.
            RecordType = new AddressBookRecordTypeViewModel(record.RecordType, services).ActivateInline(this);

            // Fields keep the record model's field order.
            Fields = record.Fields.Select(CreateAddressBookFieldViewModel).ToObservableCollectionEx();
        }

        [NotNull]
        public AddressBookRecordTypeViewModel RecordType { get; }

        [NotNull]
        public CrmAddinActionViewModel[] Actions { get; }

        /// <summary>
        /// A record without a record id counts as new.
        /// </summary>
        public bool IsNew => RecordModel.RecordId.IsNullOrEmpty();

        protected override void InnerActivate()
        {
            // Paired with the removal in InnerDeactivate. Without that removal, the handler would
            // stay attached after deactivation.
            _services.ConfigManager.ConfigUpdated += ConfigManagerOnConfigUpdated;
        }

        protected override void InnerDeactivate()
        {
            _services.ConfigManager.ConfigUpdated -= ConfigManagerOnConfigUpdated;
            RecordType.Deactivate(this);
        }

        private void ConfigManagerOnConfigUpdated(object sender, System.EventArgs e)
        {
            // The update runs through UiContext, and the sender is cast back to the config manager
            // that raised the event.
            UiContext.Execute(() => ViewModelUtils.UpdateActions(Actions, sender.Cast<IConfigManager>(), CrmActionUtils.IncludeActivitesKind.IncludeButCheckConfig));
        }

        private AddressBookFieldViewModel CreateAddressBookFieldViewModel(CrmAddressBookFieldModel f)
        {
            // Only the picture field gets a display callback. Its display value is a thumbnail
            // built from the picture and the contact's initials.
            if (f.WellKnownName == FieldWellKnownName.Picture)
            {
                return new AddressBookFieldViewModel(f, editValue =>
                {
                    // Without a thumbnail profile the callback returns null, and the field then
                    // shows its raw edit value.
                    if (_services?.ThumbnailImageProfileProvider?.ThumbnailImageProfile == null)
                        return null;

                    // Initials come from the contact name. If that is empty, they come from the
                    // first and last name joined with a space, e.g. "Ann" and "Lee" give "Ann
                    // Lee".
                    var firstName = RecordModel[FieldWellKnownName.ContactName].ToSafeString();
                    if (firstName.IsNullOrEmpty())
                    {
                        var first = RecordModel[FieldWellKnownName.FirstName].ToSafeString();
                        var last = RecordModel[FieldWellKnownName.LastName].ToSafeString();
                        firstName = first + " " + last;
                    }

                    var initials = firstName.ExtractInitials().Trim();
                    if (initials.IsNullOrEmpty())
                        initials = RecordModel[FieldWellKnownName.ContactName].ToSafeString().ExtractInitials();

                    // The cast expects the picture value to be a RawImage or null.
                    return ImageService.Default.CreateThumbnail(_services.ThumbnailImageProfileProvider.ThumbnailImageProfile, (RawImage)editValue, initials);
                }).ActivateInline(this);
            }
            return new AddressBookFieldViewModel(f, null).ActivateInline(this);
        }

        public void Commit()
        {
            // Commits each field into the record model. Nothing here saves the record.
            foreach (var fieldViewModel in Fields)
            {
                fieldViewModel.Commit();
            }
        }
    }
}
