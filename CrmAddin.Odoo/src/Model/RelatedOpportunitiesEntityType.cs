/*
 * Builds the search domain for crm.lead opportunities owned by one partner. The only optional
 * filter is the active flag. from, to, emailAddress and model are not read.
 */
using System;
using System.Collections.Generic;

using IXRIRIX.Common.CrmAddin;

using CrmAddin.Odoo.JsonRpc;

namespace CrmAddin.Odoo.Model
{
    internal class RelatedOpportunitiesEntityType : OdooRelatedEntityType<RelatedOpportunity>
    {
        /// <summary>
        /// Child marks opportunities as records that belong to the partner given by recId.
        /// </summary>
        public override RelatedDataKind Kind => RelatedDataKind.Child;
        public override string SingularName => "Opportunity";
        public override string PluralName => "Opportunities";
        public override string ApiResource => "crm.lead";
        public override string[] AllFieldNames => new[] { "type", "date_open", "display_name", "won_status" };

        internal override Criterion[] GetCriteria(bool activeOnly, DateTime from, DateTime to, string emailAddress, string model, long recId)
        {
            List<Criterion> crits = new List<Criterion>();

            if (activeOnly) 
                crits.Add(new Comparison("active", Comparison.EqualsTo, "true"));

            // The partner filter is added even when recId is 0, so the search then asks for
            // partner_id = 0.
            crits.Add(new Comparison("partner_id", Comparison.EqualsTo, recId));

            return crits.ToArray();
        }
    }
}
