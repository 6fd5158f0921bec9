/*
 * Declares two related-record types, tickets and projects, both of the Child relation kind. Each
 * lists field descriptors that map labels to JSON properties and passes a filtered query template
 * to ConnectWiseRelatedDataType, which builds the Id and Icon values itself.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ConnectWise
{
    /// <summary>
    /// Tickets come from the service path, and their title is read from summary rather than name.
    /// </summary>
    class ConnectWiseRelatedTicketsRecordType : ConnectWiseRelatedDataType
    {
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Ticket Name", "summary"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "dateStart")
        };

        internal ConnectWiseRelatedTicketsRecordType(ConnectWiseAddin addin) 
            : base(addin, ConnectWiseSettings.ServiceUrlPath + "/tickets?conditions=:contactType/id=:id", "Ticket", RelatedDataKind.Child){;}
    }

    /// <summary>
    /// Projects come from the project path and add a Description field read from description; the
    /// name passed is the plural Projects.
    /// </summary>
    class ConnectWiseRelatedProjectsRecordType : ConnectWiseRelatedDataType
    {
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new[]
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Project Name", "name"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Ticket Name", "description"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Date", "dateStart")
        };

        internal ConnectWiseRelatedProjectsRecordType(ConnectWiseAddin addin)
            : base(addin, ConnectWiseSettings.ProjectUrlPath + "/projects?conditions=:contactType/id=:id", "Projects", RelatedDataKind.Child){;}
    }
}
