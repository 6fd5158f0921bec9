using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SugarCrm.Api
{
    /// <summary>
    /// The modules shown as a record's related data. Their fields are tagged by id: "RELATED#Date",
    /// "RELATED#Title" and "RELATED#Description" make the entry, "RELATED#Parent Id" and
    /// "RELATED#Parent Type" link it to its record; email fields match it by address.
    /// </summary>
    public static class DefaultRelatedModules
    {
        public static readonly SugarCrmModule Calls = Activity("Calls", "Call", "date_start", "direction", "status", "duration_hours", "duration_minutes");
        public static readonly SugarCrmModule Meetings = Activity("Meetings", "Meeting", "date_start", "location", "status");
        public static readonly SugarCrmModule Emails = Activity("Emails", "Email", "date_sent", "from_collection", "to_collection");
        public static readonly SugarCrmModule Opportunities = Related("Opportunities", "Opportunity", RelatedDataKind.Child,
            P("date_closed", "RELATED#Date", "Expected close date", FieldType.DateTime), P("name", "RELATED#Title", "Name"),
            P("description", "RELATED#Description", "Description"), P("account_id", "RELATED#Parent Id", "Account"),
            P("amount", "Amount", "Amount"), P("sales_stage", "Sales stage", "Sales stage"));

        public static IEnumerable<SugarCrmModule> AllRelatedModules => new[] { Calls, Meetings, Emails, Opportunities };

        private static SugarCrmModule Activity(string name, string singular, string date, params string[] more)
        {
            var module = Related(name, singular, RelatedDataKind.Activity,
                P(date, "RELATED#Date", "Date", FieldType.DateTime), P("name", "RELATED#Title", "Subject"), P("description", "RELATED#Description", "Description"),
                P("parent_id", "RELATED#Parent Id", "Related to"), P("parent_type", "RELATED#Parent Type", "Related to type"));
            foreach (var field in more)
                module.Fields.Add(P(field, field, field, field.EndsWith("_collection") ? FieldType.Email : FieldType.Text));
            return module;
        }

        private static SugarCrmModule Related(string name, string singular, RelatedDataKind kind, params SugarCrmField[] fields)
        {
            var module = DefaultModules.Module(name, singular, fields);
            module.RelationKind = kind;
            return module;
        }

        private static SugarCrmField P(string field, string id, string name, FieldType type = FieldType.Text) =>
            new SugarCrmField { Field = field, Properties = new SugarCrmFieldProperties { Id = id, Name = name, FieldType = type } };
    }
}
