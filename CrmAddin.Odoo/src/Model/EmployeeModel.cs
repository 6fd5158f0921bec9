/*
 * Maps Odoo employee records to address-book fields and turns address-book search parameters into
 * Odoo query criteria. InitializeFields runs over the field definitions the server reports and
 * gives each one an address-book descriptor and a flag saying whether it may be filled in when a
 * record is created. GetABFields adds the related company and department names and the decoded
 * picture to the fields the base model produces. GetSearchCriteria turns each kind of search input
 * into comparisons over the field lists declared at the top. Any input it cannot express collapses
 * the whole search to a single AlwaysFalse criterion.
 */
using CrmAddin.Odoo.JsonRpc;
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Odoo.Model
{
    class EmployeeModel : OdooModel<EmployeeEntity>
    {
        /// <summary>
        /// The field groups searched for a phone number, an email address and the free-text
        /// "Others" terms.
        /// </summary>
        internal static readonly string[] TelFields = new string[] { "phone", "work_phone", "mobile_phone" };
        internal static readonly string[] EmailFields = new string[] { "private_email", "work_email" };
        internal static readonly string[] OtherFields = new string[] { "job_title", "employee_type" };

        internal override void InitializeFields(FieldDef[] availableFields)
        {
            AvailableFields = availableFields;

            foreach (FieldDef fd in AvailableFields)
            {
                AddressBookFieldDescriptor abFieldDescriptor = null;
                // Fields whose value comes from a fixed set of choices (related records,
                // selections, the picture) set this to false, so they are never offered when
                // creating a record.
                bool numberOfEntriesLimited = true;

                switch (fd.Name)
                {
                    case "company_id":
                        abFieldDescriptor = AddressBookFieldDescriptor.CompanyName;
                        numberOfEntriesLimited = false;
                        break;
                    case "department_id":
                        abFieldDescriptor = AddressBookFieldDescriptor.Department;
                        numberOfEntriesLimited = false;
                        break;
                    case "employee_type":
                        abFieldDescriptor = AddressBookFieldDescriptor.ContactType;
                        numberOfEntriesLimited = false;
                        break;
                    case "job_title":
                        abFieldDescriptor = AddressBookFieldDescriptor.JobTitle;
                        break;
                    case "work_phone":
                    case "mobile_phone":
                    case "phone":
                        abFieldDescriptor = AddressBookFieldDescriptor.Phone;
                        break;
                    case "name":
                        abFieldDescriptor = AddressBookFieldDescriptor.ContactName;
                        break;
                    case "work_email":
                    case "private_email":
                        abFieldDescriptor = AddressBookFieldDescriptor.Email;
                        break;
                    case "image_128":
                        abFieldDescriptor = AddressBookFieldDescriptor.Picture;
                        numberOfEntriesLimited = false;
                        break;
                }

                // A field is offered for create only when it is mapped, writable and not a
                // fixed-choice field. For example, a writable job_title is offered, while
                // company_id never is.
                fd.MakeAvailableForCreate = numberOfEntriesLimited && !fd.Readonly && abFieldDescriptor != null;
                // An unmapped field compares DisplayString with itself, so it gets a null
                // Descriptor and CloneWithNewName is never called on null. A mapped field keeps
                // the shared descriptor when the names match; otherwise it gets a renamed clone
                // carrying the server's label.
                fd.Descriptor = fd.DisplayString == (abFieldDescriptor?.Name ?? fd.DisplayString) ? abFieldDescriptor : abFieldDescriptor.CloneWithNewName(fd.DisplayString);
            }
        }

        protected override string PictureFieldName => "image_128";

        public override string SingularName => "Employee";

        public override string ApiResource => "hr.employee";

        public override bool SupportsCreatePhoneActivity => true;

        public override bool SupportsCreatePhoneActivityAndShow => true;

        /// <summary>
        /// Each of these eleven names has a case in the InitializeFields switch.
        /// </summary>
        internal override string[] SupportedFieldNames { get; } = { "name", "company_id", "job_title", "department_id", "employee_type", "image_128", "work_email", "private_email", "phone", "work_phone", "mobile_phone" };

        protected override AddressBookField[] GetABFields(CrmEntity entity)
        {
            EmployeeEntity employee = entity as EmployeeEntity;
            List<AddressBookField> fields = new List<AddressBookField>(base.GetABFields(entity));

            // Records without an id have not been saved yet, so they get only the base fields.
            if (!string.IsNullOrEmpty(employee.GetId()))
            {
                // Many-to-one values arrive as an [id, name] list, and only the name is shown. For
                // example, [7, "Sales"] gives "Sales", while a missing or one-element list gives
                // null.
                AddOrUpdateField(fields, "company_id", employee.company_id?.Count > 1 ? (string)employee.company_id[1] : null);
                AddOrUpdateField(fields, "department_id", employee.department_id?.Count > 1 ? (string)employee.department_id[1] : null);

                if (!string.IsNullOrEmpty(employee.image_128))
                {
                    try
                    {
                        // Convert.FromBase64String throws on malformed text. The catch logs a
                        // warning and drops only the picture, so the other fields are still
                        // returned.
                        AddOrUpdateField(fields, "image_128", new RawImage(Convert.FromBase64String(employee.image_128)));
                    }
                    catch (Exception ex)
                    {
                        Logger.Warning($"Could not decode image of {employee.GetId()}. Error: {ex.Message}");
                    }
                }
            }

            return fields.ToArray();
        }

        protected override Criterion[] GetSearchCriteria(bool activeOnly, SearchParameters searchParameters)
        {
            List<Criterion> criteria = new List<Criterion>();

            if (activeOnly)
            {
                criteria.Add(new Comparison("active", "=", "true"));
            }

            if (!string.IsNullOrWhiteSpace(searchParameters.Id))
            {
                (string partnerClass, long partnerId) = OdooAddin.ParseId(searchParameters.Id);

                // An id parsed as some other entity kind cannot name an employee, so the search is
                // reduced to AlwaysFalse.
                if (partnerClass == nameof(EmployeeEntity))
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
                // Puts a wildcard between every digit so separators in stored numbers still match.
                // For example, SearchDigits "1234" becomes "1%2%3%4".
                string likePattern = string.Join("%", searchParameters.TelephoneNumber.SearchDigits.AsEnumerable());

                // When TryAddCriteria reports false, every criterion collected so far is dropped
                // in favour of AlwaysFalse. The same rule holds for each check below.
                if (!TryAddCriteria(criteria, TelFields, "like", likePattern))
                {
                    return new Comparison[] { Comparison.AlwaysFalse };
                }
            }

            if (!string.IsNullOrWhiteSpace(searchParameters.EmailAddress))
            {
                if (!TryAddCriteria(criteria, EmailFields, "ilike", searchParameters.EmailAddress))
                {
                    return new Comparison[] { Comparison.AlwaysFalse };
                }
            }

            // A null Names list is treated as empty, and the parts are joined with spaces. For
            // example, ["Ann", "Lee"] gives "Ann Lee".
            string nameParts = string.Join(" ", searchParameters.Names ?? Enumerable.Empty<string>()).Trim();

            if (!string.IsNullOrWhiteSpace(nameParts))
            {
                if (!TryAddCriteria(criteria, "name", "ilike", nameParts))
                {
                    return new Comparison[] { Comparison.AlwaysFalse };
                }
            }

            string otherParts = string.Join(" ", searchParameters.Others ?? Enumerable.Empty<string>()).Trim();

            if (!string.IsNullOrWhiteSpace(otherParts))
            {
                if (!TryAddCriteria(criteria, OtherFields, "ilike", otherParts))
                {
                    return new Comparison[] { Comparison.AlwaysFalse };
                }
            }

            // Employees have no searchable address fields, so any non-blank place term rules out
            // every employee.
            if (searchParameters.Places?.Any(p => !string.IsNullOrWhiteSpace(p)) == true)
            {
                return new Comparison[] { Comparison.AlwaysFalse };
            }

            return criteria.ToArray();
        }
    }
}
