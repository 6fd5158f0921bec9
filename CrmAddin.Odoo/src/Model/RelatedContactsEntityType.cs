/*
 * Builds the search domain for contacts listed as children of a res.partner record. Optional
 * filters cover active state, an inclusive create_date window, a case-insensitive email match and
 * the parent id. The model argument is ignored.
 */
using System;
using System.Collections.Generic;

using IXRIRIX.Common.CrmAddin;

using CrmAddin.Odoo.JsonRpc;

namespace CrmAddin.Odoo.Model
{
    internal class RelatedContactsEntityType : OdooRelatedEntityType<RelatedContact>
    {
        /// <summary>
        /// Child marks contacts as records that sit beneath the record passed in as recId.
        /// </summary>
        public override RelatedDataKind Kind => RelatedDataKind.Child;
        public override string SingularName => "Contact";
        public override string ApiResource => "res.partner";
        public override string[] AllFieldNames => new[] { "display_name", "type", "company_type", "create_date" };

        internal override Criterion[] GetCriteria(bool activeOnly, DateTime from, DateTime to, string emailAddress, string model, long recId)
        {
            List<Criterion> crits = new List<Criterion>();

            // The flag is compared with the string "true", not a boolean.
            if (activeOnly)
                crits.Add(new Comparison("active", Comparison.EqualsTo, "true"));

            // The filter applies only when both bounds are set. Both ends are inclusive.
            if (from > DateTime.MinValue && to > DateTime.MinValue)
                crits.AddRange(new Comparison[] { 
                    new Comparison("create_date", ">=", from), 
                    new Comparison("create_date", "<=", to) });

            if (!string.IsNullOrEmpty(emailAddress))
                crits.Add(new Comparison("email", Comparison.ILike, emailAddress));

            // A recId of 0 leaves the parent unrestricted rather than searching for contacts with
            // parent 0.
            if (recId != 0)
                crits.Add(new Comparison("parent_id", Comparison.EqualsTo, recId));

            return crits.ToArray();
        }
    }
}
