/*
 * Describes the Odoo hr.applicant model for the CRM add-in. It maps each available Odoo field to
 * an address book descriptor and turns the HTML description into plain text when building address
 * book fields. It turns that text back into encoded HTML when creating an entity, and it builds
 * Odoo search criteria from search parameters. Each search part that is present adds to one
 * criteria list, and any part that cannot be matched makes the whole search return
 * Comparison.AlwaysFalse instead of a partial list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using CrmAddin.Common;
using CrmAddin.Odoo.JsonRpc;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Odoo.Model
{
    internal class ApplicantModel : OdooModel<ApplicantEntity>
    {
        internal override void InitializeFields(FieldDef[] availableFields)
        {
            AvailableFields = availableFields;
            foreach (var field in AvailableFields)
            {
                // Every incoming field must have one of the names handled by the switch, since
                // descriptor is used after it without a null check.
                AddressBookFieldDescriptor descriptor = null;
                switch (field.Name)
                {
                    case "partner_mobile":
                    case "partner_phone":
                        descriptor = AddressBookFieldDescriptor.Phone;
                        break;
                    case "email_from":
                        descriptor = AddressBookFieldDescriptor.Email;
                        break;
                    case "description":
                        descriptor = AddressBookFieldDescriptor.Notes;
                        break;
                    case "name":
                        descriptor = AddressBookFieldDescriptor.ContactName;
                        break;
                    case "partner_name":
                        descriptor = AddressBookFieldDescriptor.CompanyName;
                        break;
                }
                // The shared descriptor is reused when Odoo's label equals its name; otherwise a
                // copy renamed to the label is stored, so partner_mobile and partner_phone get
                // separate descriptors when their labels differ from Phone's name.
                field.Descriptor = field.DisplayString == descriptor.Name
                    ? descriptor
                    : descriptor.CloneWithNewName(field.DisplayString);
            }
        }

        /// <summary>
        /// No picture field is read for applicants.
        /// </summary>
        protected override string PictureFieldName => null;

        public override string SingularName => "Applicant";

        public override string ApiResource => "hr.applicant";

        public override bool SupportsCreatePhoneActivity => true;

        public override bool SupportsCreatePhoneActivityAndShow => true;

        /// <summary>
        /// Both phone fields are searched together by GetSearchCriteria.
        /// </summary>
        internal static readonly string[] TelFields = new[] { "partner_phone", "partner_mobile" };

        protected override AddressBookField[] GetABFields(CrmEntity entity)
        {
            var applicant = entity as ApplicantEntity;
            if (!string.IsNullOrEmpty(applicant.description))
            {
                // The entity is changed in place: its HTML description is replaced by the
                // extracted text before the base class builds the fields.
                HtmlHelper.TryGetTextFromHtml(applicant.description, out var notes);
                applicant.description = notes;
            }
            return base.GetABFields(entity);
        }

        public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr)
        {
            var ret = base.CreateEntityFromAbr(abr) as ApplicantEntity;
            if (!string.IsNullOrEmpty(ret.description))
            {
                // Reverses GetABFields: plain notes are HTML-encoded and wrapped in a paragraph,
                // so "a < b" becomes "<p>a &lt; b</p>".
                ret.description = $"<p>{HttpUtility.HtmlEncode(ret.description)}</p>";
            }
            return ret;
        }

        /// <summary>API names of supported fields. May be empty to allow all fields</summary>
        internal override string[] SupportedFieldNames { get; } = new[] { "name", "partner_name", "email_from", "description", "partner_phone", "partner_mobile" };

        /// <summary>Creates search criteria for the model</summary>
        protected override Criterion[] GetSearchCriteria(bool activeOnly, SearchParameters searchParameters)
        {
            var criteriaList = new List<Criterion>();
            if (activeOnly)
                criteriaList.Add(new Comparison("active", "=", true));

            // Id
            if (!searchParameters.Id.IsNullOrWhiteSpace())
            {
                // An id assembled for another entity type cannot match an applicant, so the search
                // returns nothing rather than ignoring the id.
                var (type, id) = OdooAddin.ParseId(searchParameters.Id);
                if (type == nameof(ApplicantEntity))
                    criteriaList.Add(new Comparison("id", "=", id));
                else
                    return new[] { Comparison.AlwaysFalse };
            }

            // Телефон
            if (!searchParameters.TelephoneNumber?.SearchDigits.IsNullOrEmpty() is true)
            {
                // The digits are joined with % so the like pattern allows any characters between
                // them; digits 5, 5, 1 give the pattern 5%5%1.
                var query = string.Join("%", searchParameters.TelephoneNumber.SearchDigits.AsEnumerable());
                if (!TryAddCriteria(criteriaList, TelFields, "like", query))
                {
                    // Запрос известен, но ему не соответствует ни одна сущность. Поиск с AlwaysFalse критерием вернёт пустое множество. В противном случае поиск будет всегда возвращать всё.
                    return new[] { Comparison.AlwaysFalse };
                }
            }
            // Email
            if (!searchParameters.EmailAddress.IsNullOrWhiteSpace() && !TryAddCriteria(criteriaList, "email_from", "ilike", searchParameters.EmailAddress))
            {
                return new[] { Comparison.AlwaysFalse };
            }

            // Имена
            var name = string.Join(" ", searchParameters.Names ?? Enumerable.Empty<string>()).Trim();
            // Name words are rejoined into one phrase and matched case-insensitively against
            // partner_name only, not against name.
            if (!string.IsNullOrWhiteSpace(name))
            {
                if (!TryAddCriteria(criteriaList, "partner_name", "ilike", name))
                {
                    return new[] { Comparison.AlwaysFalse };
                }
            }

            // Другие слова
            var other = string.Join(" ", searchParameters.Others ?? Enumerable.Empty<string>()).Trim();
            if (!string.IsNullOrWhiteSpace(other))
            {
                // The remaining words are matched as one phrase against the description field.
                if (!TryAddCriteria(criteriaList, "description", "ilike", other))
                {
                    return new[] { Comparison.AlwaysFalse };
                }
            }

            // Нет реализации для мест
            if (searchParameters.Places?.Any(p => !string.IsNullOrWhiteSpace(p)) is true)
            {
                // Any non-blank place makes the result empty; blank entries are ignored.
                return new[] { Comparison.AlwaysFalse };
            }

            // With no search parameters and activeOnly false, the list is empty.
            return criteriaList.ToArray();
        }
    }
}
