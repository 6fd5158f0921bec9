/*
 * Wraps a CRM add-in description as a translatable entry with an id, display text and ownership
 * flag, where explicit arguments override the add-in's own values.
 */
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.ViewModels
{
    public class CrmAddinInfoViewModel : TranslatableViewModel
    {
        public const string OtherApplicationId = "#OtherApplication";
        public const string NoneId = "#None";

        private string _translatedDisplayText;

        public CrmAddinInfo Info { get; }

        [Translatable(nameof(TranslatedDisplayText))]
        public string DisplayText { get; }

        public bool IsOwned { get; }

        public CrmAddinInfoViewModel(CrmAddinInfo info, string id = null, string description = null, bool isOwned = true)
        {
            Info = info;
            // info may be null; then Id and DisplayText come only from the arguments and stay null
            // if those are null too. Translate runs after DisplayText is set.
            Id = id ?? info?.Type.AddinTypeId;
            DisplayText = description ?? info?.Description;
            Translate();
            this.IsOwned = isOwned;
        }
        public string TranslatedDisplayText { get => _translatedDisplayText; set => SetField(ref _translatedDisplayText, value); }

    }
}
