/*
 * Describes ConnectWise activities as related records: four field descriptors map display labels
 * onto JSON properties, and the constructor supplies a sales-path query template, the name
 * Activity and the Activity relation kind.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ConnectWise
{
    class ConnectWiseRelatedActivityRecordType : ConnectWiseRelatedDataType
    {
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
            {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Activity Name", "name"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "dateStart"),
            };

        /// <summary>
        /// The template keeps the :contactType and :id tokens as literal text in the string passed
        /// to the base.
        /// </summary>
        internal ConnectWiseRelatedActivityRecordType(ConnectWiseAddin addin)
            : base(addin, ConnectWiseSettings.SalesUrlPath + "/activities?conditions=:contactType/id=:id", "Activity", RelatedDataKind.Activity){;}
    }
}
