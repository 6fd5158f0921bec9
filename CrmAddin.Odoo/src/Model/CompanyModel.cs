/*
 * Describes the Odoo res.company model to the add-in: it maps server field definitions onto
 * address-book descriptors, turns search parameters into Odoo filter criteria, and converts
 * fetched CompanyEntity records into address-book fields. InitializeFields must run with the
 * server's field list before the FieldDefs carry descriptors. GetSearchCriteria builds the filter
 * used to fetch records, and GetABFields then adjusts each record on top of the base conversion.
 * The static field-name arrays feed the search code, and PartnerModel's phone field list is reused
 * for telephone matching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CrmAddin.Odoo.JsonRpc;
using JetBrains.Annotations;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Odoo.Model
{
    internal class CompanyModel : OdooModel<CompanyEntity>
    {
        /// <summary>
        /// Passed as one group to TryAddCriteria together with the joined "others" search text.
        /// </summary>
        internal static readonly string[] OtherFields = {"website", "function"};
        /// <summary>
        /// Address fields that the joined place terms are matched against in GetSearchCriteria.
        /// </summary>
        internal static readonly string[] AddressFields = {"street", "street2", "city", "zip"};

        internal override void InitializeFields([ItemNotNull] [NotNull] FieldDef[] availableFields)
        {
            // Stored before the loop, so the base model holds the same FieldDef instances that
            // receive descriptors below.
            AvailableFields = availableFields;
            foreach (FieldDef fieldDef in AvailableFields)
            {
                AddressBookFieldDescriptor targetDescriptor = null;
                switch (fieldDef.Name)
                {
                    case "city":
                        targetDescriptor = AddressBookFieldDescriptor.City;
                        break;
                    case "country_id":
                        // Country, state and logo are marked not available for create, so they are
                        // left out when a company is created.
                        fieldDef.MakeAvailableForCreate = false;
                        targetDescriptor = AddressBookFieldDescriptor.Country;
                        break;
                    case "email":
                        targetDescriptor = AddressBookFieldDescriptor.Email;
                        break;
                    case "logo_web":
                        targetDescriptor = AddressBookFieldDescriptor.Picture;
                        fieldDef.MakeAvailableForCreate = false;
                        break;
                    case "phone":
                    // Both phone and mobile map to the same Phone descriptor.
                    case "mobile":
                        targetDescriptor = AddressBookFieldDescriptor.Phone;
                        break;
                    case "name":
                        targetDescriptor = AddressBookFieldDescriptor.CompanyName;
                        break;
                    case "state_id":
                        fieldDef.MakeAvailableForCreate = false;
                        targetDescriptor = AddressBookFieldDescriptor.State;
                        break;
                    case "street":
                    case "street2":
                        targetDescriptor = AddressBookFieldDescriptor.Street;
                        break;
                    case "website":
                        targetDescriptor = AddressBookFieldDescriptor.Website;
                        break;
                    case "zip":
                        targetDescriptor = AddressBookFieldDescriptor.PostalCode;
                        break;
                }

                // Reuses the shared descriptor when the server's label equals its name; otherwise
                // a clone renamed to the label is used, so the server's wording is shown. Example:
                // if the server labels zip "Postcode" and PostalCode's name differs, the field
                // gets a clone named "Postcode".
                fieldDef.Descriptor = fieldDef.DisplayString == targetDescriptor.Name ? targetDescriptor : targetDescriptor.CloneWithNewName(fieldDef.DisplayString);
            }
        }

        protected override string PictureFieldName => "logo_web";

        public override string SingularName => "Company";

        public override string PluralName => "Companies";

        public override string ApiResource => "res.company";

        protected override Criterion[] GetSearchCriteria(bool activeOnly, [NotNull] SearchParameters searchParameters)
        {
            List<Criterion> criteria = new List<Criterion>();
            if (activeOnly) criteria.Add(new Comparison("active", "=", "true"));

            if (!string.IsNullOrWhiteSpace(searchParameters.Id))
            {
                var (entityName, id) = OdooAddin.ParseId(searchParameters.Id);
                // Ids carry their entity type name, as EmployeeEntity and LeadEntity do through
                // AssembleId; only ids tagged CompanyEntity can match a company.
                if (entityName == nameof(CompanyEntity))
                    criteria.Add(new Comparison("id", "=", id));
                else return new[] {Comparison.AlwaysFalse}; // no record of this type can possibly be found
            }

            if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
            {
                // like %0%1%2%3%4%5%
                var searchStr = string.Join("%", searchParameters.TelephoneNumber.SearchDigits.AsEnumerable());
                // Example: SearchDigits "0891" becomes "0%8%9%1", so the digits must appear in
                // order but any characters, such as spaces or dashes, may sit between them in the
                // stored number.
                if (!TryAddCriteria(criteria, PartnerModel.TelFields, "like", searchStr))
                    return new[] {Comparison.AlwaysFalse}; // no record of this type can possibly be found
            }

            if (!string.IsNullOrWhiteSpace(searchParameters.EmailAddress))
            {
                // ilike compares case-insensitively, so the address matches regardless of letter
                // case.
                if (!TryAddCriteria(criteria, "email", "ilike", searchParameters.EmailAddress))
                    return new[] {Comparison.AlwaysFalse}; // no record of this type can possibly be found
            }

            // Name terms are joined with single spaces and trimmed, so ["Acme", "Ltd"] is searched
            // as the one phrase "Acme Ltd"; a null list becomes empty and this filter is skipped.
            string names = (string.Join(" ", searchParameters.Names ?? Enumerable.Empty<string>())).Trim();
            if (!string.IsNullOrWhiteSpace(names))
            {
                if (!TryAddCriteria(criteria, "name", "ilike", names))
                    return new[] {Comparison.AlwaysFalse}; // no record of this type can possibly be found
            }

            string others = (string.Join(" ", searchParameters.Others ?? Enumerable.Empty<string>())).Trim();
            if (!string.IsNullOrWhiteSpace(others))
            {
                if (!TryAddCriteria(criteria, OtherFields, "ilike", others))
                    return new[] {Comparison.AlwaysFalse}; // no record of this type can possibly be found
            }

            string places = (string.Join(" ", searchParameters.Places ?? Enumerable.Empty<string>())).Trim();
            if (!string.IsNullOrWhiteSpace(places))
            {
                if (!TryAddCriteria(criteria, AddressFields, "ilike", places))
                    return new[] {Comparison.AlwaysFalse}; // no record of this type can possibly be found
            }

            // With no parameters set and activeOnly false, this array is empty.
            return criteria.ToArray();
        }

        protected override AddressBookField[] GetABFields(CrmEntity entity)
        {
            // Starts from the base conversion; the steps below overwrite selected entries through
            // AddOrUpdateField.
            List<AddressBookField> fields = new List<AddressBookField>(base.GetABFields(entity));

            CompanyEntity company = entity as CompanyEntity;
            // Only records that already have an id get relation names and the logo.
            if (!String.IsNullOrEmpty(entity.GetId()))
            {
                // Many-to-one values arrive as [id, name] pairs; index 1 holds the display name,
                // e.g. [13, "Bavaria"] gives "Bavaria", while a missing or shorter list yields
                // null.
                AddOrUpdateField(fields, nameof(CompanyEntity.state_id), company.state_id?.Count > 1 ? company.state_id[1] : null);
                AddOrUpdateField(fields, nameof(CompanyEntity.country_id), company.country_id?.Count > 1 ? company.country_id[1] : null);
                if (!string.IsNullOrEmpty(company.logo_web))
                {
                    try
                    {
                        // logo_web holds base64 text, which is decoded to bytes and wrapped as a
                        // RawImage.
                        AddOrUpdateField(fields, nameof(CompanyEntity.logo_web), new IXRIRIX.Common.Graphics.RawImage(Convert.FromBase64String(company.logo_web)));
                    }
                    catch (Exception e)
                    {
                        // A decoding failure only logs a warning, so one bad logo does not stop
                        // the record's other fields from being returned.
                        Logger.Warning("Could not decode image of " + company.GetId() + ". Error: " + e.Message);
                    }
                }
            }

            return fields.ToArray();
        }

        /// <summary>
        /// The same twelve names that the switch in InitializeFields assigns descriptors to.
        /// </summary>
        internal override string[] SupportedFieldNames { get; } = {"name", "website", "logo_web", "email", "mobile", "phone", "street", "street2", "city", "state_id", "zip", "country_id"};
    }
}
