/*
 * Presents one CRM record type of the address book. Its names, flags for the supported fields,
 * color and optional add-in image are copied once from the record type model at construction. Its
 * services give access to the add-in manager, which creates empty records of this type, and to an
 * optional image profile. AddinName and RecordTypeName are translated together into
 * TranslatedDisplayName through the format "{AddinName}: {RecordTypeName}". ShortDisplayName is
 * translated into TranslatedShortDisplayName.
 */
using JetBrains.Annotations;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Services;

namespace IXRIRIX.Presentation.ViewModels
{
    public class AddressBookRecordTypeViewModel : TranslatableViewModel
    {
        /// <summary>
        /// Dependencies supplied by the owner. AddressBookRecordViewModel.IServices extends this
        /// interface, so a record's services can be passed straight in.
        /// </summary>
        public interface IServices
        {
            [CanBeNull]
            IAddinImageProfileProvider AddinImageProfileProvider { get; }
            [NotNull]
            ICrmAddinManager CrmAddinManager { get; }
        }

        private readonly IServices _services;
        private string _translatedShortDisplayName;
        private string _translatedDisplayName;

        [NotNull]
        public CrmAddressBookRecordTypeModel RecordTypeModel { get; }

        public AddressBookRecordTypeViewModel([NotNull] CrmAddressBookRecordTypeModel recordType, [NotNull] IServices services)
        {
            _services = services;
            RecordTypeModel = recordType;
            Id = recordType.UniqueId;
            AddinId = recordType.AddinId;
            AddinName = recordType.Addin.Name;
            RecordTypeName = recordType.Name;
            // Falls back to the add-in name when the record type has no name, then shortens the
            // result with Ellipsis(25).
            ShortDisplayName = (string.IsNullOrEmpty(recordType.Name) ? recordType.Addin.Name : recordType.Name).Ellipsis(25);
            // The color key combines the add-in name and the type name. Two types with the same
            // name in different add-ins therefore get separate keys.
            Color = ColorUtils.GetRecordTypeColor(recordType.Addin.Name + ": " + recordType.Name);
            // Image stays null when there is no provider or it has no profile.
            if (services.AddinImageProfileProvider?.AddinImageProfile != null)
                Image = ImageService.Default.CreateAddinImage(services.AddinImageProfileProvider.AddinImageProfile, recordType.Addin.ImageSet);

            CanShowInEditMode = recordType.CanShowInEditMode;
            HasContactName = recordType.HasContactName;
            HasCompanyName = recordType.HasCompanyName;
            HasFirstNameLastName = recordType.HasFirstNameLastName;
            HasNotes = recordType.HasNotes;
            HasEmail = recordType.HasEmail;
            // Runs last, after every translatable property has been set.
            Translate();
        }

        public CrmAddressBookRecordModel CreateEmptyRecord()
        {
            // Delegates to the add-in manager with this type's add-in and record type id. The new
            // record is returned, not stored here.
            return _services.CrmAddinManager.CreateEmptyRecord(RecordTypeModel.Addin, RecordTypeModel.RecordTypeId);
        }

        public bool HasEmail { get; }

        public UcColor Color { get; }
        public RawImage Image { get; }

        public string TranslatedDisplayName
        {
            get => _translatedDisplayName;
            set => SetField(ref _translatedDisplayName, value, nameof(TranslatedDisplayName));
        }

        public string TranslatedShortDisplayName
        {
            get => _translatedShortDisplayName;
            set => SetField(ref _translatedShortDisplayName, value, nameof(TranslatedShortDisplayName));
        }

        [Translatable(nameof(TranslatedShortDisplayName))]
        public string ShortDisplayName { get; }

        [Translatable(nameof(TranslatedDisplayName), FormattedString = "{AddinName}: {RecordTypeName}")]
        public string AddinName { get; }

        [Translatable(nameof(TranslatedDisplayName), FormattedString = "{AddinName}: {RecordTypeName}")]
        public string RecordTypeName { get; }

        public bool CanShowInEditMode { get; }

        public bool HasFirstNameLastName { get; }

        public bool HasContactName { get; }

        public bool HasCompanyName { get; }

        public bool HasNotes { get; }

        public string AddinId { get; }
    }
}
