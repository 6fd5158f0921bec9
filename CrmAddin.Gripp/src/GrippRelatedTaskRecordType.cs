/*
 * Describes tasks as related records that can be listed only for a company. Only Fields is
 * supplied, so every value goes through the base GetFieldValue. The id becomes "task:<id>", the
 * icon falls back to the "Task" image, and the title from "content" passes through the base "(no
 * name)" default.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using CrmAddin.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Gripp
{
    /// <summary>
    /// Tasks filter only by company and use the base field handling; they are sorted by their start
    /// date.
    /// </summary>
    internal class GrippRelatedTaskRecordType : GrippRelatedRecordType
    {
        internal override Dictionary<string, string> LinkFields => new Dictionary<string, string>
        {
            {"company", "company"},
            {"contact", null},
            {"employee", null},
        };

        public GrippRelatedTaskRecordType(GrippAddin addin) : base(addin, "task", "Task", RelatedDataKind.Child)
        {
        }

        protected override CrmRelatedRecordFieldDescriptor[] Fields
        {
            get
            {
                // The description is returned as stored, without the HTML-to-text step the invoice
                // types apply.
                return new[]{
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, nameof(Id), "id"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", "Task"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Start", "startdate"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Content", "content"),
                    new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Description", "description"),
                };
            }
        }
    }
}
