using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.ActCloud.Api
{
    // An Act! entity list (contacts, companies) as an address-book record type; record ids are "<type id>/<Act! id>".
    internal abstract class ActCloudRecordType : CrmRecordType
    {
        private readonly ActCloudAddin _addin;

        protected ActCloudRecordType(ActCloudAddin addin, string id, string name)
            : base(addin, id, name, true, false, addin.RelatedRecordTypes)
        {
            _addin = addin;
        }

        protected override string IdFormat => Id + "/{0}";

        public override bool SupportsCreatePhoneActivity => true;

        protected abstract string NameProperty { get; }

        protected abstract string[] PhoneProperties { get; }

        protected abstract string EmailProperty { get; }

        private static string Quote(string value) => "'" + value.Replace("'", "''") + "'";

        // The Web API narrows the list (by the number's last digits, the e-mail or the name words); the host's own
        // matching then keeps the records that really match.
        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            string filter;
            var digits = searchParameters.TelephoneNumber?.SearchDigits;
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                if (!searchParameters.Id.StartsWith(Id + "/"))
                    return Enumerable.Empty<AddressBookRecord>();
                filter = "id eq " + Quote(searchParameters.Id.Substring(Id.Length + 1));
            }
            else if (!string.IsNullOrEmpty(digits))
                filter = string.Join(" or ", PhoneProperties.Select(p => $"contains({p},{Quote(digits.Substring(System.Math.Max(0, digits.Length - 4)))})"));
            else if (!string.IsNullOrEmpty(searchParameters.EmailAddress) && EmailProperty != null)
                filter = $"{EmailProperty} eq {Quote(searchParameters.EmailAddress)}";
            else if (searchParameters.Names.SelectNonEmptyAndTrim().Any())
                filter = string.Join(" and ", searchParameters.Names.SelectNonEmptyAndTrim().Select(n => $"contains({NameProperty},{Quote(n)})"));
            else
                return Enumerable.Empty<AddressBookRecord>();

            var page = await _addin.Client.GetListAsync(Id, null, null, 0, searchParameters.Offset + searchParameters.Count + 50, filter).ConfigureAwait(false);
            return page.Select(GetAddressBookRecordFromJson).Where(r => r.MatchesSearchParameters(searchParameters)).ToList();
        }
    }
}
