/*
 * Represents one entry in a list of address book search sources. An entry is either a single CRM
 * add-in or the special entry made by CreateAll, which carries the id AllId and no add-in model.
 */
using JetBrains.Annotations;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.ViewModels
{
    public class AddressBookSearchSourceViewModel : TranslatableViewModel
    {
        public const string AllId = "(all)";

        private string _translatedDisplayText;
        public CrmAddinModel CrmAddinModel { get; }

        [Translatable(nameof(TranslatedDisplayText))]
        public string DisplayText { get; }

        public string TranslatedDisplayText
        {
            get => _translatedDisplayText;
            // Only the "all" entry takes the translated text. An add-in entry always keeps its own
            // name, whatever translation is assigned.
            set => SetField(ref _translatedDisplayText, Id == AllId ? value : DisplayText, nameof(TranslatedDisplayText));
        }

        public AddressBookSearchSourceViewModel([NotNull] CrmAddinModel crmAddinModel)
        {
            CrmAddinModel = crmAddinModel;
            Id = crmAddinModel.AddinId;
            DisplayText = crmAddinModel.Name;
            Translate();
        }

        public static AddressBookSearchSourceViewModel CreateAll()
        {
            return new AddressBookSearchSourceViewModel();
        }

        private AddressBookSearchSourceViewModel()
        {
            Id = AllId;
            DisplayText = "(All)";
            Translate();
        }
    }
}
