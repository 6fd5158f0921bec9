/*
 * Builds the search domain for calendar.event meetings. It can filter by active state, a time
 * window and a res_model/res_id link. An email address makes the search return only the id = 0
 * entry, dropping any active or date filter already collected.
 */
using System;
using System.Collections.Generic;

using IXRIRIX.Common.CrmAddin;

using CrmAddin.Odoo.JsonRpc;

namespace CrmAddin.Odoo.Model
{
    internal class RelatedMeetingsEntityType : OdooRelatedEntityType<RelatedMeeting>
    {
        public override string SingularName => "Meeting";
        public override string ApiResource => "calendar.event";
        public override string[] AllFieldNames => new[] { "name", "description", "start", "stop", "duration", "allday", "location", "videocall_location", "categ_ids", "recurrency", "privacy", "show_as", "partner_ids" };

        internal override Criterion[] GetCriteria(bool activeOnly, DateTime from, DateTime to, string emailAddress, string model, long recId)
        {
            List<Criterion> crits = new List<Criterion>();

            if (activeOnly)
                crits.Add(new Comparison("active", Comparison.EqualsTo, "true"));

            // This keeps only meetings lying entirely inside the window. For a window of 9:00 to
            // 17:00, a meeting from 16:00 to 18:00 fails the stop test and is left out.
            if (from > DateTime.MinValue && to > DateTime.MinValue)
                crits.AddRange(new Comparison[] { 
                    new Comparison("start", ">=", from), 
                    new Comparison("stop", "<=", to) });

            // This check runs after the active and date filters are added, but it returns a new
            // array, so those filters are discarded.
            if (!string.IsNullOrEmpty(emailAddress))
                return new Criterion[] { new Comparison("id", Comparison.EqualsTo, 0) };

            // Both the model name and a non-zero recId are needed. Otherwise no link filter is
            // added.
            if (!string.IsNullOrEmpty(model) && recId != 0)
                crits.AddRange(new Comparison[] {
                    new Comparison("res_model", Comparison.EqualsTo, model),
                    new Comparison("res_id", Comparison.EqualsTo, recId) });

            return crits.ToArray();
        }
    }
}
