/*
 * One entry in a configuration menu that belongs to a section through SectionId and carries an
 * arbitrary Payload object. Its add-in checks are worked out from Payload on every read, not
 * stored. Selection, error, ordinal and display text raise change notification through SetField.
 * Unlike the group, this constructor does not call Translate.
 */
namespace IXRIRIX.Presentation.ViewModels
{
    using System;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Domain.Models;

    public class ConfigMenuItemViewModel : TranslatableViewModel
    {
        private bool _isSelected;
        private string _displayText;
        private string _translatedDisplayText;
        private Exception _error;
        private int _ordinal;

        public string SectionId { get; }

        public object Payload { get; set; }

        public bool CanDelete { get; }

        public bool CanHelp { get; }

        /// <summary>
        /// canDelete and canHelp default to false and cannot change after construction, because
        /// their properties are get-only.
        /// </summary>
        public ConfigMenuItemViewModel(string sectionId, string id, bool canDelete = false, bool canHelp = false)
        {
            SectionId = sectionId;
            this.Id = id;
            this.CanDelete = canDelete;
            this.CanHelp = canHelp;
        }

        /// <summary>
        /// True only when both conditions hold: a CrmAddinModel payload in any other section gives
        /// false, and so does a null payload.
        /// </summary>
        public bool IsAddin => SectionId == "#INTEGRATIONS" && Payload is CrmAddinModel;
        /// <summary>
        /// Ignores the section. Any CrmAddinModel payload with Enabled set gives true, and null or
        /// other payload types give false.
        /// </summary>
        public bool IsAddinEnabled => Payload is CrmAddinModel add && add.Enabled;

        /// <summary>
        /// This is the sort key that ConfigGroupMenuItemViewModel's Items collection uses, lowest
        /// first.
        /// </summary>
        public int Ordinal
        {
            get { return _ordinal; }
            set { this.SetField(ref _ordinal, value); }
        }

        public string TranslatedDisplayText
        {
            get { return _translatedDisplayText; }
            set { this.SetField(ref _translatedDisplayText, value); }
        }

        [Translatable(nameof(TranslatedDisplayText))]
        public string DisplayText
        {
            get { return _displayText; }
            set { this.SetField(ref _displayText, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { this.SetField(ref _isSelected, value); }
        }

        public Exception Error
        {
            get { return _error; }
            set { this.SetField(ref _error, value); }
        }
    }
}
