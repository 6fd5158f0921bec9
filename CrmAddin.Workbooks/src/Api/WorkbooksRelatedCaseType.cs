/*
 * Describes case records reached through the "crm/cases" path with the label "Case", both passed
 * to the base constructor. Field descriptors map record keys to display labels, and filters
 * restrict cases to those linked to an organisation or a person.
 */
using System;
using System.Web;
using Newtonsoft.Json;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.General;
using IXRIRIX.Common.General.Utility;

namespace CrmAddin.Workbooks.Api;

internal class WorkbooksRelatedCaseType : WorkbooksRelatedRecordType
    {
        public WorkbooksRelatedCaseType(WorkbooksAddin addin) : base(addin, "crm/cases", "Case")
        {
        }

        /// <summary>
        /// A new array is built on every read. Each descriptor pairs a well-known role, a display
        /// label and a record key.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields => new CrmRelatedRecordFieldDescriptor[]
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Name", "name"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Problem", "problem"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Updated", "updated_at"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Type", "type"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Case Type", "['case_type[value]']"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Status", "['case_status[value]']"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Priority", "['case_priority[value]']"),
        };

        /// <summary>
        /// Turns the owning record's class name into one equality filter on the matching contact
        /// key. For example, "Private::Crm::Person" with recordId "42" gives contact_person_id eq
        /// 42.
        /// </summary>
        internal override SearchFilter[] GetFilters(string className, string recordId)
        {
            switch (className)
            {
                case "Private::Crm::Organisation":
                {
                    return new[] { new SearchFilter { Field = "contact_employer_id", Criteria = recordId, FilterType = "eq" } };
                }
                case "Private::Crm::Person":
                {
                    return new[] { new SearchFilter { Field = "contact_person_id", Criteria = recordId, FilterType = "eq" } };
                }
                default:
                    // Any other class name gives an empty array rather than null.
                    return Array.Empty<SearchFilter>();
            }
        }
    }
