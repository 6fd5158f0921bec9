/*
 * Wraps a Country for display by copying its name, phone code and two-letter code into read-only
 * properties once at construction, while keeping the original Country reachable.
 */
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.ViewModels
{
    public class CountryViewModel : ViewModel
    {
        public Country Country { get; }

        public CountryViewModel(Country country)
        {
            Country = country;
            DisplayName = country.Name;
            PhoneCode = country.PhoneCode;
            TwoLetterCode = country.TwoLetterCode;
        }

        public string PhoneCode { get; }

        public string TwoLetterCode { get; }

        public string DisplayName { get; }
    }
}
