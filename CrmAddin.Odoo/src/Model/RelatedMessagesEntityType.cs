/*
 * Builds the search domain for mail.message records. A non-empty email address short-circuits to a
 * single case-insensitive sender match. Otherwise the domain can hold the active filter, an
 * inclusive date window and a link to one record through the model and res_id fields.
 */
using System;
using System.Collections.Generic;

using IXRIRIX.Common.CrmAddin;

using CrmAddin.Odoo.JsonRpc;

namespace CrmAddin.Odoo.Model
{
    internal class RelatedMessagesEntityType : OdooRelatedEntityType<RelatedMessage>
    {
        public override string SingularName => "Message";
        public override string ApiResource => "mail.message";
        public override string[] AllFieldNames => new[] { "date", "author_avatar", "email_from", "body", "subject", "message_type" };

        internal override Criterion[] GetCriteria(bool activeOnly, DateTime from, DateTime to, string emailAddress, string model, long recId)
        {
            List<Criterion> crits = new List<Criterion>();

            // This entry is kept only when no email address is given, because the email branch
            // returns a fresh array.
            if (activeOnly)
                crits.Add(new Comparison("active", Comparison.EqualsTo, "true"));

            // For example, "smith@" finds messages whose email_from contains it, in any case,
            // whatever the dates or record link are.
            if (!string.IsNullOrEmpty(emailAddress))
                return new Criterion[] { new Comparison("email_from", Comparison.ILike, emailAddress) };

            // The window is inclusive and needs both bounds. One missing bound means no date
            // filter.
            if (from > DateTime.MinValue && to > DateTime.MinValue)
                crits.AddRange(new Comparison[] { 
                    new Comparison("date", ">=", from), 
                    new Comparison("date", "<=", to) });

            // The model name must be non-empty for this to apply, and both model and res_id are
            // compared.
            if (!string.IsNullOrEmpty(model) && recId != 0)
                crits.AddRange(new Comparison[] {
                    new Comparison("model", Comparison.EqualsTo, model),
                    new Comparison("res_id", Comparison.EqualsTo, recId) });

            // The entries form an implicit AND, so a message must pass every filter that was
            // added.
            return crits.ToArray();
        }
    }
}
