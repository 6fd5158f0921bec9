/*
 * Maps Odoo leads (crm.lead) to address-book fields and back, and builds search criteria
 * restricted to leads that are not linked to a partner. InitializeFields tags each server field
 * with a descriptor and a create flag. GetSearchCriteria translates the id, phone, email, name,
 * other and place inputs into comparisons. CreateEntityFromAbr fills a new lead from an
 * address-book record, giving it a generated title and storing its notes as HTML. GetABFields
 * reverses the HTML step and adds the state and country names, so notes round-trip as plain text.
 */
using CrmAddin.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using CrmAddin.Odoo.JsonRpc;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Odoo.Model
{
    class LeadModel : OdooModel<LeadEntity>
    {
        /// <summary>
        /// The fields matched against name terms and against place terms respectively.
        /// </summary>
        internal static readonly string[] NameFields = new string[] { "contact_name", "partner_name" };
        internal static readonly string[] AddressFields = new string[] { "street", "street2", "city", "zip" };

        internal override void InitializeFields(FieldDef[] availableFields)
        {
            AvailableFields = availableFields;

            foreach (FieldDef fd in AvailableFields)
            {
                AddressBookFieldDescriptor abFieldDescriptor = null;
                // Set to false for the country, state and type choice fields, so those are never
                // offered when creating a lead.
                bool numberOfEntriesLimited = true;

                switch (fd.Name)
                {
                    case "street":
                        abFieldDescriptor = AddressBookFieldDescriptor.Street;
                        break;
                    case "city":
                        abFieldDescriptor = AddressBookFieldDescriptor.City;
                        break;
                    case "contact_name":
                        abFieldDescriptor = AddressBookFieldDescriptor.ContactName;
                        break;
                    case "country_id":
                        abFieldDescriptor = AddressBookFieldDescriptor.Country;
                        numberOfEntriesLimited = false;
                        break;
                    case "description":
                        abFieldDescriptor = AddressBookFieldDescriptor.Notes;
                        break;
                    case "email_from":
                        abFieldDescriptor = AddressBookFieldDescriptor.Email;
                        break;
                    case "function":
                        abFieldDescriptor = AddressBookFieldDescriptor.JobTitle;
                        break;
                    case "mobile":
                        abFieldDescriptor = AddressBookFieldDescriptor.Phone;
                        break;
                    case "partner_name":
                        abFieldDescriptor = AddressBookFieldDescriptor.CompanyName;
                        break;
                    case "phone":
                        abFieldDescriptor = AddressBookFieldDescriptor.Phone;
                        break;
                    case "state_id":
                        abFieldDescriptor = AddressBookFieldDescriptor.State;
                        numberOfEntriesLimited = false;
                        break;
                    case "type":
                        abFieldDescriptor = AddressBookFieldDescriptor.ContactType;
                        numberOfEntriesLimited = false;
                        break;
                    case "street2":
                        // Both street lines share the Street descriptor, just as phone and mobile
                        // share Phone.
                        abFieldDescriptor = AddressBookFieldDescriptor.Street;
                        break;
                    case "website":
                        abFieldDescriptor = AddressBookFieldDescriptor.Website;
                        break;
                    case "zip":
                        abFieldDescriptor = AddressBookFieldDescriptor.PostalCode;
                        break;
                }

                // partner_id and image_128 appear in SupportedFieldNames but have no case above.
                // They therefore get a null descriptor and are never offered for create.
                fd.MakeAvailableForCreate = numberOfEntriesLimited && !fd.Readonly && abFieldDescriptor != null;
                // An unmapped field gets a null Descriptor without calling CloneWithNewName. A
                // mapped field whose server label differs from the descriptor name gets a clone
                // renamed to that label.
                fd.Descriptor = fd.DisplayString == (abFieldDescriptor?.Name ?? fd.DisplayString) ? abFieldDescriptor : abFieldDescriptor.CloneWithNewName(fd.DisplayString);
            }
        }

        protected override string PictureFieldName => "image_128";

        public override string SingularName => "Lead";

        public override string ApiResource => "crm.lead";

        public override bool SupportsCreatePhoneActivity => true;

        public override bool SupportsCreatePhoneActivityAndShow => true;

        internal override string[] SupportedFieldNames { get; } = { "street", "street2", "city", "zip", "state_id", "country_id", "contact_name", "partner_name", "description", "function", "website", "partner_id", "type", "image_128", "email_from", "phone", "mobile" };

        protected override Criterion[] GetSearchCriteria(bool activeOnly, SearchParameters searchParameters)
        {
            // Every search starts by excluding leads that already have a partner_id, so leads
            // already tied to a partner are left out.
            List<Criterion> criteria = new List<Criterion>
            {
                new Comparison("partner_id", "=", false)
            };

            if (activeOnly)
            {
                criteria.Add(new Comparison("active", "=", "true"));
            }

            if (!string.IsNullOrWhiteSpace(searchParameters.Id))
            {
                (string partnerClass, long partnerId) = OdooAddin.ParseId(searchParameters.Id);

                // An id of another entity kind cannot name a lead, so all criteria give way to
                // AlwaysFalse.
                if (partnerClass == nameof(LeadEntity))
                {
                    criteria.Add(new Comparison("id", "=", partnerId));
                }
                else
                {
                    return new Comparison[] { Comparison.AlwaysFalse };
                }
            }

            if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
            {
                // Wildcards between the digits let "1234" match stored numbers with separators,
                // via the pattern "1%2%3%4". The field list is borrowed from PartnerModel.
                string likePattern = string.Join("%", searchParameters.TelephoneNumber.SearchDigits.AsEnumerable());

                // When TryAddCriteria reports false, the criteria gathered so far are discarded
                // for AlwaysFalse. Each later check follows the same rule.
                if (!TryAddCriteria(criteria, PartnerModel.TelFields, "like", likePattern))
                {
                    return new Comparison[] { Comparison.AlwaysFalse };
                }
            }

            if (!string.IsNullOrWhiteSpace(searchParameters.EmailAddress))
            {
                if (!TryAddCriteria(criteria, "email_from", "ilike", searchParameters.EmailAddress))
                {
                    return new Comparison[] { Comparison.AlwaysFalse };
                }
            }

            string nameParts = string.Join(" ", searchParameters.Names ?? Enumerable.Empty<string>()).Trim();

            if (!string.IsNullOrWhiteSpace(nameParts))
            {
                if (!TryAddCriteria(criteria, NameFields, "ilike", nameParts))
                {
                    return new Comparison[] { Comparison.AlwaysFalse };
                }
            }

            string otherParts = string.Join(" ", searchParameters.Others ?? Enumerable.Empty<string>()).Trim();

            if (!string.IsNullOrWhiteSpace(otherParts))
            {
                // Free-text "Others" terms are matched against the lead's own name field.
                if (!TryAddCriteria(criteria, "name", "ilike", otherParts))
                {
                    return new Comparison[] { Comparison.AlwaysFalse };
                }
            }

            // Unlike employees, leads carry an address, so place terms are joined with spaces and
            // searched across the street, city and zip fields.
            string placeParts = string.Join(" ", searchParameters.Places ?? Enumerable.Empty<string>()).Trim();

            if (!string.IsNullOrWhiteSpace(placeParts))
            {
                if (!TryAddCriteria(criteria, AddressFields, "ilike", placeParts))
                {
                    return new Comparison[] { Comparison.AlwaysFalse };
                }
            }

            return criteria.ToArray();
        }


        public override CrmEntity CreateEntityFromAbr(AddressBookRecord abr)
        {
            LeadEntity lead = base.CreateEntityFromAbr(abr) as LeadEntity;

            // The title depends on which names are present. Contact C with company P gives "New
            // lead for C, P", either name alone gives "New lead for C" or "New lead for P", and
            // neither gives "New lead".
            lead.name = "New lead";

            if (!string.IsNullOrEmpty(lead.contact_name))
            {
                lead.name = $"New lead for {lead.contact_name}";

                if (!string.IsNullOrEmpty(lead.partner_name))
                {
                    lead.name = $"{lead.name}, {lead.partner_name}";
                }
            }
            else if (!string.IsNullOrEmpty(lead.partner_name))
            {
                lead.name = $"New lead for {lead.partner_name}";
            }

            if (!string.IsNullOrEmpty(lead.description))
            {
                // The description is held as HTML, so plain notes are encoded and wrapped: "a < b"
                // becomes "<p>a &lt; b</p>". GetABFields turns it back into text.
                lead.description = $"<p>{HttpUtility.HtmlEncode(lead.description)}</p>";
            }

            return lead;
        }

        protected override AddressBookField[] GetABFields(CrmEntity entity)
        {
            LeadEntity lead = entity as LeadEntity;

            // This reverses the encoding done in CreateEntityFromAbr. The out value replaces
            // description whatever TryGetTextFromHtml returns.
            if (!string.IsNullOrEmpty(lead.description))
            {
                HtmlHelper.TryGetTextFromHtml(lead.description, out string notes);
                lead.description = notes;
            }

            // The base call receives the same entity after its description has been rewritten, so
            // the conversion has to come first.
            List<AddressBookField> fields = new List<AddressBookField>(base.GetABFields(entity));

            // Only saved leads get state and country. Each is the second element of its [id, name]
            // list, or null when the list is missing or too short.
            if (!string.IsNullOrEmpty(entity.GetId()))
            {
                AddOrUpdateField(fields, "state_id", lead.state_id?.Count > 1 ? lead.state_id[1] : null);
                AddOrUpdateField(fields, "country_id", lead.country_id?.Count > 1 ? lead.country_id[1] : null);
            }

            return fields.ToArray();
        }
    }
}
