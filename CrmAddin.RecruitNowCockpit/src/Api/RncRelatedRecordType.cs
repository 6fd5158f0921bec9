/*
 * Describes one kind of related record through a fixed set of three fields: id, name and icon. The
 * icon is not read from JSON; it is the addin image looked up by this type's Name. PopPath is
 * stored as given.
 */
using IXRIRIX.Common.CrmAddin;

using Newtonsoft.Json.Linq;

namespace CrmAddin.RecruitNowCockpit.Api
{
    /// <summary>
    ///     The type of related record the RecruitNow cockpit HoneyComb server
    /// </summary>
    internal class RncRelatedRecordType : CrmRelatedRecordType
    {
        internal RncRelatedRecordType(RecruitNowCockpitAddin addin, string id, string name,
            RelatedDataKind relationKind, string popPath)
            : base(addin, id, name, relationKind)
        {
            PopPath = popPath;
        }

        internal string PopPath { get; }

        /// <summary>
        /// A new descriptor array is built on every read. The Icon descriptor's third argument is
        /// the type Name rather than a JSON property.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields
        {
            get => new[]
            {
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Name", "name"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Icon", Name)
            };
        }

        public override object GetFieldValue(CrmRelatedRecordFieldDescriptor descriptor, JObject json)
        {
            // Icon fields bypass the JSON and return the addin image for this type's Name; all
            // other fields use the base lookup.
            if (descriptor.WellKnownName == RelatedFieldWellKnownName.Icon)
                return RecruitNowCockpitAddin.GetImage(Name);

            return base.GetFieldValue(descriptor, json);
        }
    }
}
