/*
 * Holds one related-data record type of a CRM add-in, with an editable Enabled flag that remembers
 * its starting value so edits can be detected and undone. The name and id properties read straight
 * through to the wrapped model.
 */
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.ViewModels
{
    public class CrmRelatedDataRecordTypeViewModel : ViewModel
    {
        public CrmRelatedDataRecordTypeModel RelatedDataRecordType { get; }
        public bool OriginalEnabled { get; }

        /// <summary>
        /// Enabled starts as originalEnabled until it is set or reset.
        /// </summary>
        private bool _enabled = true;
        public CrmRelatedDataRecordTypeViewModel(CrmRelatedDataRecordTypeModel relatedDataRecordTypeModel, bool originalEnabled)
        {
            RelatedDataRecordType = relatedDataRecordTypeModel;
            // The model must be non-null, and its UniqueId becomes the view-model Id.
            Id = RelatedDataRecordType.UniqueId;
            OriginalEnabled = originalEnabled;
            _enabled = originalEnabled;
        }
        public bool Enabled { get => _enabled; set => SetField(ref _enabled, value); }

        /// <summary>
        /// Returns true only when Enabled actually changed back to OriginalEnabled, so a caller can
        /// tell whether anything was reverted.
        /// </summary>
        public bool ResetEnabled()
        {
            if (Enabled == OriginalEnabled)
                return false;

            Enabled = OriginalEnabled;
            return true;
        }

        public string RecordTypeName => RelatedDataRecordType.RecordType.Name;
        public string Name => RelatedDataRecordType.Name;
        public string AddinName => RelatedDataRecordType.Addin.Name;
        public string AddinId => RelatedDataRecordType.Addin.AddinId;

    }
}
