/*
 * Builds the search domain for mail.activity records tied to another record. The domain can hold
 * an inclusive deadline window and a res_model/res_id link. activeOnly is not read here. A
 * non-empty email address replaces every other filter with a single id lookup.
 */
using System;
using System.Collections.Generic;

using IXRIRIX.Common.CrmAddin;

using CrmAddin.Odoo.JsonRpc;

namespace CrmAddin.Odoo.Model
{
    internal class RelatedActivitiesEntityType : OdooRelatedEntityType<RelatedActivity>
    {
        public override string SingularName => "Activity";
        public override string PluralName => "Activities";
        public override string ApiResource => "mail.activity";
        public override string[] AllFieldNames => new[] { "icon", "date_deadline", "display_name", "note", "state", "summary", "activity_category", "activity_type_id" };

        internal override Criterion[] GetCriteria(bool activeOnly, DateTime from, DateTime to, string emailAddress, string model, long recId)
        {
            List<Criterion> crits = new List<Criterion>();

            if (!string.IsNullOrEmpty(emailAddress))
                return new Criterion[] { new Comparison("id", Comparison.EqualsTo, 0) };

            // Both bounds must be set. A range with only from or only to adds no date filter at
            // all.
            if (from > DateTime.MinValue && to > DateTime.MinValue)
                crits.AddRange(new Comparison[] { 
                    new Comparison("date_deadline", ">=", from), 
                    new Comparison("date_deadline", "<=", to) });

            // Both parts are needed to narrow the search to one record. The model name alone, or
            // the record id alone, adds nothing.
            if (!string.IsNullOrEmpty(model) && recId != 0)
                crits.AddRange(new Comparison[] { 
                    new Comparison("res_model", Comparison.EqualsTo, model), 
                    new Comparison("res_id", Comparison.EqualsTo, recId) });

            // The entries carry no "|", so Odoo requires all of them to match.
            return crits.ToArray();
        }
    }
}
